/*
 * Broadcasts a leave as message type 3; on the receiving host the message is passed to the local
 * FTSServiceClass service's LeaveBroadcast.
 */
using System;

using LeaveMessageDefinition;
using LeaveInterface_FTSService;

namespace BroadcastService
{
public class LeaveBroadcast:BroadcastClass
{
        private int port;
      	private ILeave ftsservice=null;

	
	//constructor
	public LeaveBroadcast(){

	}

	public LeaveBroadcast(int p,String home_dir):base(home_dir){
		port=p;
		String url="tcp://localhost:"+port+"/FTSServiceClass";
      		ftsservice=(ILeave)Activator.GetObject(typeof(ILeave),url);    
	}



	public override BroadcastMessage createMessage(Object param){
		 
                BroadcastMessage broadcastMessage=new BroadcastMessage();
		 broadcastMessage.Param=param;
		 broadcastMessage.Type=3;
		 broadcastMessage.Port=port;
		 return broadcastMessage;
		
	}
	
	public  Object HandleBroadcast(Object mesg){
		
		LeaveMessage message = (LeaveMessage)mesg;
		ftsservice.LeaveBroadcast(message);
		// Returns a non-null placeholder rather than any result from the service.
		return new Object();
	}

	//dont need
	public override bool finished(Object reply){
		// Always false, so Broadcast sends the leave to every host in the list.
		return false;
	}

	
	public override int returnPort(){
        return port;
	}

}
}
