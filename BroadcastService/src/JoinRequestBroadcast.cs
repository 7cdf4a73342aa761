/*
 * Broadcasts a join request as message type 1; on the receiving host HandleBroadcast forwards it
 * to the local JoinClass service's requestJoin, and that reply goes back to the sender.
 */
using System;
using JoinMessageDefinition;
using PeerInterface_Join;
namespace BroadcastService
{
public class JoinRequestBroadcast: BroadcastClass
{
        private int port;
	private PeerInterface_Join.IPeer JoinPeer=null;
	
	public JoinRequestBroadcast(){

	}

	public JoinRequestBroadcast(int p,String home_dir):base(home_dir){
		port=p;
		String url="tcp://localhost:"+port+"/JoinClass";
                JoinPeer = (PeerInterface_Join.IPeer)Activator.GetObject(typeof(PeerInterface_Join.IPeer),url);
	
	}



	public override BroadcastMessage createMessage(Object param){
		 BroadcastMessage broadcastMessage=new BroadcastMessage();
		 broadcastMessage.Param=param;
		 broadcastMessage.Type=1;
		 broadcastMessage.Port=port;
		 return broadcastMessage;
	}

	public  Object HandleBroadcast(Object mesg){
		
		JoinMessage message = (JoinMessage)mesg;
		return JoinPeer.requestJoin(message);
	}

	/// <summary>
	/// Each reply must be a JoinMessage; the local JoinClass service judges it and decides whether
	/// Broadcast stops asking further hosts.
	/// </summary>
	public override bool finished(Object reply){
		
		JoinMessage mes=(JoinMessage)reply;
		Console.WriteLine("about to call each result:inside joinrequestBroadcast");
              	return JoinPeer.eachresultjoinrequest(mes);
	
	}

	
	public override int returnPort(){
        return port;
	}


}
}
