/*
 * Lets a node join a ring of peers over .NET remoting. boot broadcasts a join request. With no
 * reply, the node builds a node set of itself alone and hands it to the local FTS service. With a
 * reply, it takes its id and node set from that reply, stores them, then broadcasts a join
 * carrying the set. On receiving peers, requestJoin lets only the leader splice the newcomer in,
 * and Join stores the set a join broadcast carries.
 */
using System;
using System.Net;
using PeerInterface_Join;
using NodeSetNameSpace;
using JoinMessageDefinition;
using BroadcastService;
using JoinInterface_FTSService;
using IPeer = PeerInterface_Join.IPeer;
namespace JoinNamespace
{
	public class JoinClass: MarshalByRefObject, IPeer
	{
		IJoin ftsserver;
		IPeer joinserver;
		BroadcastClass Broadcast;
		int localnodeId;
		String HOME_DIR;
		string localnodeIp;
		int port;
		public JoinClass ()
		{
		}
		public JoinClass (int p, string home_dir)
		{
			HOME_DIR = home_dir;
			port = p;
			//Setup Local IP address
			string myhostname = Dns.GetHostName(); 
			IPHostEntry myIpHostEntry = Dns.GetHostByName(myhostname) ;
			IPAddress IpAddr;
			IPAddress[] IpAddrArr = myIpHostEntry.AddressList;
			// Every address overwrites the previous one, so the last in the list wins; an empty
			// list leaves localnodeIp null.
			for(int i=0; i < IpAddrArr.Length; ++i)
			{
				IpAddr = IpAddrArr[i];
				localnodeIp = IpAddr.ToString();
			}
			// Activator.GetObject only builds proxies to services on this host's port; a missing
			// service surfaces on the first call, not here.
			string url = "tcp://localhost:" + port + "/FTSServiceClass";
			ftsserver = (IJoin)Activator.GetObject(typeof(IJoin), url);
			url = "tcp://localhost:" + port + "/JoinClass";
			joinserver = (IPeer)Activator.GetObject(typeof(IPeer), url);	
			
		}
		public bool eachresultjoin()
		{
			return false;
		}
		public bool eachresultjoinrequest(JoinMessage reply)
		{
			if(reply == null)
				return false;
			return true;
		}
		public void boot()
		{
			Broadcast = new JoinRequestBroadcast (port,HOME_DIR);
			JoinMessage message = new JoinMessage ();
			message.NodeSet = null;
			message.ReceiverId = -1;
			message.Receiverip = "";
			message.SenderId = -1;
			message.SenderIp = localnodeIp;
			//it is just a request don't have nodeset
			JoinMessage reply = (JoinMessage)Broadcast.Broadcast (message);
			if(reply == null){
				//no alive replyers, i am the default first reached node in the chord structure
				System.Console.WriteLine("didn't get any reply");
				//update my own nodeset
				NodeSetNameSpace.setOfNodes n = new setOfNodes();
				n.VersionOfNodeSet = -1;
				NodeSetNameSpace.elementNode e = new elementNode ();
				int idValue = n.generateNewId();
				e.BackNodeId = idValue;
				e.BackNodeIp = localnodeIp;
				// Front and back both point at this node, forming a ring of one.
				e.ForwardLinkStatus = 1;
				e.FrontNodeId = idValue;
				e.FrontNodeIp = localnodeIp;
				e.Id = idValue;
				localnodeId = idValue;
				e.IpAddr = localnodeIp;
				e.LiveStatus = 1;
				e.Version = 1;
				n.add (e);
				n.VersionOfNodeSet ++;
				//broadcasting no success so being the leader (default first node)
				ftsserver.setNodeset (localnodeId, n);
			}
			else{
				// The leader's reply carries the id it assigned to this node in ReceiverId.
				localnodeId = reply.ReceiverId;
				System.Console.WriteLine("got a reply. myId = {0} from machine = {1} nodesetsize = {2}", reply.ReceiverId, reply.SenderIp, reply.NodeSet.Size);
				ftsserver.setNodeset(localnodeId,reply.NodeSet);
				Broadcast = new JoinBroadcast (port,HOME_DIR);
				JoinMessage m = new JoinMessage();
				m.NodeSet = reply.NodeSet;
				m.ReceiverId = -1;
				m.Receiverip = "";
				m.SenderId = localnodeId;
				m.SenderIp = localnodeIp;
				System.Console.WriteLine("about to broacast join message");
				Broadcast.Broadcast(m);
			}
		}
		public JoinMessage requestJoin(JoinMessage message)
		{
			JoinMessage result = null;
			NodeSetNameSpace.setOfNodes nodes = ftsserver.requestNodeSet_Join();
			// A request from this node's own IP gets a null reply.
			if(localnodeIp != message.SenderIp)
			{
                                if(checkwhetherIamTheLeader(nodes))
				{
					// Splices the newcomer after the leader. Example: with ring L->B, new node N
					// gets back L and front B, B's back becomes N, then L's front becomes N. With
					// a ring of one, L's front is L itself, so L's back also becomes N.
					NodeSetNameSpace.elementNode target_node = nodes.GetElement(localnodeId);
					NodeSetNameSpace.elementNode new_node = new elementNode();
					int new_id = nodes.generateNewId();
					new_node.Id =  new_id;
					new_node.LiveStatus = 1; //joining machine will be in alive status
					new_node.IpAddr = message.SenderIp;
				
					new_node.BackNodeId = localnodeId;
					new_node.BackNodeIp = localnodeIp;	
					new_node.ForwardLinkStatus = 1;
					new_node.FrontNodeId = target_node.FrontNodeId;
					new_node.FrontNodeIp = target_node.FrontNodeIp;
					// Must run before target_node.FrontNodeId is overwritten at 125, since it uses
					// the old front.
					nodes.GetElement(target_node.FrontNodeId).BackNodeId = new_node.Id;
					nodes.GetElement(target_node.FrontNodeId).BackNodeIp = message.SenderIp;
					target_node.FrontNodeId = new_node.Id;
					target_node.FrontNodeIp = message.SenderIp;
					nodes.add(new_node);
					// The updated set is stored locally before the reply returns it to the joining
					// node.
					ftsserver.updateNodeSetWhenLeader(nodes);
					result = new JoinMessage ();
					result.NodeSet = nodes;
					result.ReceiverId = new_node.Id;
					result.Receiverip = message.SenderIp;
					result.SenderId = target_node.Id;
					result.SenderIp = target_node.IpAddr;
				}
				else {
					// Non-leaders reply null, so the broadcaster treats them as not answering.
					result = null;
					return result;
				}
			}
			return result;
		}
		public JoinMessage Join(JoinMessage message)
		{
			NodeSetNameSpace.setOfNodes n = message.NodeSet;
			ftsserver.updateNodeSetWhenJoin(n);
			// The returned message is empty; only the node-set update matters.
			return new JoinMessage();
		}
		public bool checkwhetherIamTheLeader(NodeSetNameSpace.setOfNodes nodes)
		{
			System.Console.WriteLine("checking for leadership");
			bool result = nodes.amITheLeader(localnodeId);
			if(result) System.Console.WriteLine("i am the leader");
			return result;
		}
		/// <summary>
		/// A null lease keeps this remoted object alive indefinitely rather than letting it expire.
		/// </summary>
		public override Object InitializeLifetimeService()
		{
			return null;
		}
	}
}
