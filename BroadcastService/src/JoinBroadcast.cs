/*
 * Broadcasts a join as message type 2 and, on the receiving host, forwards it to the local
 * JoinClass service; the same port serves both that local service and the remote Broadcaster
 * endpoints.
 */
using System;
using JoinMessageDefinition;
using PeerInterface_Join;

namespace BroadcastService
{
public class JoinBroadcast:BroadcastClass
{
	private int port;
     	private PeerInterface_Join.IPeer JoinPeer=null;
	public JoinBroadcast(){

	}

	public JoinBroadcast(int p,String home_dir):base(home_dir){
		port=p;
		String url="tcp://localhost:"+port+"/JoinClass";
                JoinPeer = (PeerInterface_Join.IPeer)Activator.GetObject(typeof(PeerInterface_Join.IPeer),url);
	
	}
         
	public override BroadcastMessage createMessage(Object param){
		 BroadcastMessage broadcastMessage=new BroadcastMessage();
		 broadcastMessage.Param=param;
		 broadcastMessage.Type=2;
		 broadcastMessage.Port=port;
		 return broadcastMessage;
	}
	
	public Object HandleBroadcast(Object mesg){
		
		JoinMessage message = (JoinMessage)mesg;
		return JoinPeer.Join(message);
	}

	/// <summary>
	/// The reply is ignored; the local JoinClass service's eachresultjoin decides whether Broadcast
	/// stops.
	/// </summary>
	public override bool finished(Object reply){
		
                Console.WriteLine("calling eachresult");
              	return JoinPeer.eachresultjoin();
	
	}

	public override int returnPort(){
      
        return port;
	}

}
}
