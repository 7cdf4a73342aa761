/*
 * Starts one node and checks, through services it looks up by name, that the node leads a node set
 * of one, hands out ports upward from 9100, and stores, reports and removes a port for an object
 * id.
 */
using HPFServerInterface_FTSService;
using NodeSetNameSpace;
using ObjIdDefinition;
using PeerInterface_ARCSystem;
using PortMapper;
using ProxyObjInterface_ARCSystem;
using Xunit;

public class NodeTests
{
	[Fact]
	public void StartedNodeIsLeaderOfOneNodeSetAndHandsOutPorts()
	{
		using(Node node = new Node(0))
		{
			node.WaitFor("joined", 5);
			IHPFServer fts = node.Service<IHPFServer>("FTSServiceClass");
			setOfNodes set = fts.getNodeSet();
			Assert.Equal(0, fts.returnLocalnodeId());
			Assert.Equal(1, set.Size);
			Assert.Equal(node.Ip, set.GetElement(0).IpAddr);
			Assert.True(set.amITheLeader(0));

			PortFinder ports = node.Service<PortFinder>("PortFinder");
			Assert.Equal(9100, ports.getPortNumber());
			Assert.Equal(9101, ports.getPortNumber());

			IProxyObj arc = node.Service<IProxyObj>("ARCSystemClass");
			ObjID id = new ObjID();
			id.Id = 10;
			Assert.Equal(-99, arc.WhichPort(id, node.Ip));
			arc.storePortNo(id, 9100);
			Assert.Equal(9100, arc.WhichPort(id, node.Ip));
			arc.removePortNo(id);
			// This reads back through the IPeer interface of the same named service, so the
			// removal is checked through a second interface and -99 is expected both before
			// storing and after removing.
			Assert.Equal(-99, node.Service<IPeer>("ARCSystemClass").returnPortNo(id));
		}
	}
}
