using System;
using System.Collections;
namespace NodeSetNameSpace
{

	//Class to represent an Element. 
	//Stores attributes of an element. 
	[Serializable]
	public class elementNode
	{
		private int id;
		public int Id { get { return id; } set { id = value; } }

		private string ipaddr;
		public string IpAddr { get { return ipaddr; } set { ipaddr = value; } }

		private int livestatus;		
		public int LiveStatus { get { return livestatus; } set { livestatus = value; } }

		//Initially this should be zero. Can be incremented using functions in the class.
		private int version;		
		public int Version { get { return version; } set { version = value; } }

		private int backnodeId;		
		public int BackNodeId { get { return backnodeId; } set { backnodeId = value; } }

		private string backnodeIp;		
		public string BackNodeIp { get { return backnodeIp; } set { backnodeIp = value; } }

		private int frontnodeId;		
		public int FrontNodeId { get { return frontnodeId; } set { frontnodeId = value; } }

		private string frontnodeIp;		
		public string FrontNodeIp { get { return frontnodeIp; } set { frontnodeIp = value; } }

		//Initially this should be zero. 1 means link is on, 0 means link is off.
		private int forwardlinkStatus;	
		public int ForwardLinkStatus { get { return forwardlinkStatus; } set { forwardlinkStatus = value; } }

		//copies the elementNode attributes of the current node with the passed node.
		public void Copy(elementNode elem)
		{
			this.BackNodeId = elem.BackNodeId;
			this.BackNodeIp = elem.BackNodeIp;
			this.ForwardLinkStatus = elem.ForwardLinkStatus;
			this.FrontNodeId = elem.FrontNodeId;
			this.FrontNodeIp = elem.FrontNodeIp;
			this.Id = elem.Id;
			this.IpAddr = elem.IpAddr;
			this.LiveStatus = elem.LiveStatus;
			this.Version = elem.Version;
		}
	}
	
	//Class to represent a node set
	//Stores a hash map of elements, version of the nodeset and nodeset size.
	[Serializable]
	public class setOfNodes
	{
		private int size = 0;

		public int Size { 
			// Size counts only members whose LiveStatus is 1, not every stored member.
			get  { 
				// Parse the Hashtable and compute the no. of live nodes
				int count = 0;
				IDictionaryEnumerator enumerator = Nodeset.GetEnumerator();
				while(enumerator.MoveNext())
				{	
					int key = (int)enumerator.Key;
					elementNode node = (elementNode)Nodeset[key];
					if(node.LiveStatus == 1)
						count += 1;
				}
				return count;
			}
			set { size = value; } 
		} 
		
		private Hashtable Nodeset = new Hashtable();
		private int version_of_Nodeset = 0;
		public int VersionOfNodeSet { get { return version_of_Nodeset; } set { version_of_Nodeset = value; } } 
		
		public void add(elementNode elem)
		{
			// Adding an id that already exists replaces the stored element instead of throwing.
			if( Nodeset.Contains( elem.Id ))
				Nodeset[elem.Id] = elem;
			else
				Nodeset.Add(elem.Id, elem);
			size++;
		}
		public int getLiveStatusOf(int nodeid)
		{
			// -1 means the id is unknown, as distinct from a real live status.
			if(Nodeset.ContainsKey(nodeid) == true)
				return ((elementNode)Nodeset[nodeid]).LiveStatus;
			else return -1;
		}
		public void setLiveStatusOf(int nodeid, int status)
		{
			// An unknown id is ignored.
			if (Nodeset.ContainsKey(nodeid) == true)
				((elementNode)Nodeset[nodeid]).LiveStatus = status;
		}
		public elementNode GetElement(int id)
		{
			return (elementNode) Nodeset[id];
		}
		public void IncrementVersionOfElement(int machineid)
		{
			elementNode elem = GetElement(machineid);
			elem.Version += 1;
		}
		public void setFrontNodeId(int localnodeid, int newfrontnodeid)
		{
			elementNode localnode = GetElement(localnodeid);
			localnode.FrontNodeId = newfrontnodeid;
		}
		public void setFrontNodeIp(int id, string ip)
		{
			elementNode node = GetElement(id);
			node.FrontNodeIp = ip;
		}
		public void setBackNodeId(int currentnodeId, int BackNodeId)
		{
			elementNode currentnode = GetElement(currentnodeId);
			currentnode.BackNodeId = BackNodeId;
		}
		public void setBackNodeIp(int Id, string ip)
		{
			elementNode node = GetElement(Id);
			node.BackNodeIp = ip;
		}
		//links frontnodeid in front of backnodeid, raising the versions of both and of the set
		public void link(int backnodeid, int frontnodeid)
		{
			setFrontNodeId(backnodeid, frontnodeid);
			setFrontNodeIp(backnodeid, GetElement(frontnodeid).IpAddr);
			IncrementVersionOfElement(backnodeid);
			setBackNodeId(frontnodeid, backnodeid);
			setBackNodeIp(frontnodeid, GetElement(backnodeid).IpAddr);
			IncrementVersionOfElement(frontnodeid);
			VersionOfNodeSet = VersionOfNodeSet+1;
		}
		public ArrayList update_hashtable(Hashtable ht)
		{
			IDictionaryEnumerator en = ht.GetEnumerator();
			ArrayList wentdown = new ArrayList();
			while (  en.MoveNext() ) 
			{
				int key = (int) en.Key;
				elementNode known , elem = (elementNode) en.Value;
				known = (elementNode)Nodeset[key];
				// Only a strictly newer version replaces the stored member; an equal or older
				// version is ignored, so resending the same update changes nothing. A member not
				// known here yet (its join has not reached this node) is taken as it is.
				if( known == null || known.Version < elem.Version ) 			//if version known to the node is less than that in the update request message
				{
					if( known == null )
						Nodeset[key] = known = new elementNode();
					// An address is reported only on the change from live (1) to any other status,
					// so a member already down is not reported again.
					if( known.LiveStatus == 1 && elem.LiveStatus != 1 )	//node went down: report its address
						wentdown.Add(elem.IpAddr);
						
					known.Copy(elem);
				}
			}
			return wentdown;
		}
		public Hashtable return_hashtable()
		{
			// This returns the table itself, so changes made by the caller change this set.
			return Nodeset;
		}
		/// <summary>
		/// The member to watch is two steps forward, the front node's front node. In a ring of two,
		/// that member is the caller itself (same address), so null is returned. Null is also
		/// returned when that member is not live.
		/// </summary>
		public elementNode whom_shud_i_monitor(int myid)
		{
			elementNode mynode = (elementNode) Nodeset[myid];
			elementNode frontnode = (elementNode) Nodeset[mynode.FrontNodeId];
			elementNode tobeMonitored = (elementNode) Nodeset[frontnode.FrontNodeId];
			if(tobeMonitored.IpAddr != mynode.IpAddr)
			{
				if(tobeMonitored.LiveStatus == 1)
					return tobeMonitored;
				else return null;

			}
			else return null;
		}
		private int presentMaxId = -1;
		public bool amITheLeader(int id)											//function which determines whether current node is the leader
		{
			elementNode presNode;
			bool run = false;
			// The scan starts at the highest id handed out and walks down to 0. The leader is the
			// highest-numbered live member. With ids 0 to 3, where 3 is down and 2 is live, id 2
			// gets true and id 1 gets false because 2 is still live.
			int i = presentMaxId;
			while ( run == false )
			{
				presNode = (elementNode) Nodeset[i];
				if( id < i && presNode.LiveStatus == 1 )
					return false;
				// Once the scan drops below the caller's id, no live member at or below it was
				// found first, so the caller is not the leader.
				if (id > i)
					return false;
				if( id == i )
				{
					if ( presNode.LiveStatus == 1)
					{
						Console.WriteLine("id = {0}, index while checking for the leader = {1}", id, i);
						return true;
					}
				}
				if ( i>0 )
					i = i - 1;
				else run = true;
			}
			return false;
		}

		public int generateNewId()												//function to generate a InstanceId for the new node that is joining
		{
			// Ids start at 0 because presentMaxId starts at -1, and each call hands out the next
			// id.
			presentMaxId = presentMaxId + 1;
			return presentMaxId;
		}

		public bool isNodeLive(string ip)											//returns whether node with the specified IP address is alive
		{
			IDictionaryEnumerator enumerator = Nodeset.GetEnumerator();
			while(enumerator.MoveNext())
			{	
				int key = (int)enumerator.Key;
				elementNode node = (elementNode)Nodeset[key];
				// The first member with a matching address decides the result, even if it is down.
				if(node.IpAddr == ip)
				{
					if(node.LiveStatus == 1)
						return true;
					return false;
				}
			}
			return false;
		}
	}
}
