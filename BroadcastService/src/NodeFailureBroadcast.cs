/*
 * Sends an empty message of type 0, which receivers map to a null reply; finished is always true,
 * so only the first answering host is reached.
 */
using System;

namespace BroadcastService
{
public class NodeFailureBroadcast : BroadcastClass
{
        private int port;
	
	public NodeFailureBroadcast(){

	}

	public NodeFailureBroadcast(int p,String home_dir):base(home_dir){
		port=p;	
	}

	public override  BroadcastMessage createMessage(Object param){
		
                return new BroadcastMessage();
		
	}

	public override bool finished(Object reply){
	
		return true;
	}

	
	public override int returnPort(){
        return port;
	}

}
}
