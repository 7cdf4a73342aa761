/*
 * Sends Enter to node 1 while it runs a pushed object. The fact then checks that the object still
 * finishes there, that node 1 leaves and exits, and that nodes 0 and 2 keep a ring of two.
 */
using Example;
using HPFServer;
using NodeSetNameSpace;
using Xunit;

public class LeaveTests
{
	[Fact]
	public void NodeThatEndsFinishesItsWorkLeavesARingOfTwoAndExits()
	{
		using(Cluster cluster = new Cluster())
		{
			Node[] nodes = cluster.Nodes;
			Container container = ExampleTests.NewContainer(new int[] { 2, 3 }, 3000);
			container.push(ExampleTests.LoadValue(nodes[0], nodes[1].Ip));
			nodes[1].WaitFor("above Trigger", 10);
			nodes[1].Enter();
			container.sync();
			Assert.Equal(nodes[1].Ip + " ", ((Real)container.getRealObj()).Where);
			nodes[1].WaitFor("left", 10);
			Assert.True(nodes[1].Output.IndexOf("above returning") < nodes[1].Output.IndexOf("left"));
			Assert.True(nodes[1].Exits(10), nodes[1].Output);
			Assert.Null(ExampleTests.LoadValue(nodes[0], nodes[1].Ip));
			foreach(int n in new int[] { 0, 2 })
			{
				setOfNodes set = cluster.NodeSet(n);
				Assert.Equal(2, set.Size);
				Assert.NotEqual(1, set.GetElement(1).LiveStatus);
				// In a ring of two, 2 - n is the other node, both front and back: node 2 for node
				// 0, and node 0 for node 2.
				Assert.Equal(2 - n, set.GetElement(n).FrontNodeId);
				Assert.Equal(nodes[2 - n].Ip, set.GetElement(n).FrontNodeIp);
				Assert.Equal(2 - n, set.GetElement(n).BackNodeId);
			}
			UserInterface_HPFVector.IUser vector = nodes[0].Service<UserInterface_HPFServer.IUser>("HPFServerClass").getHPFVector(2);
			Assert.Equal(1, vector.SizeOfHPFVector());
			Assert.Equal(nodes[2].Ip, ((HPFValue)vector.getHPFValue(0)).getIpAddr());
		}
	}
}
