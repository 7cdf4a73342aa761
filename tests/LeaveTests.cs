using Example;
using HPFServer;
using NodeSetNameSpace;
using Xunit;

public class LeaveTests
{
	[Fact]
	public void NodeThatEndsFinishesItsWorkAndLeavesARingOfTwo()
	{
		using(Cluster cluster = new Cluster())
		{
			Node[] nodes = cluster.Nodes;
			Container container = ExampleTests.NewContainer(new int[] { 2, 3 }, 3000);
			container.push(ExampleTests.LoadValue(nodes[0], nodes[2].Ip));
			nodes[2].WaitFor("above Trigger", 10);
			nodes[2].Enter();
			container.sync();
			Assert.Equal(nodes[2].Ip + " ", ((Real)container.getRealObj()).Where);
			nodes[2].WaitFor("left", 10);
			Assert.True(nodes[2].Output.IndexOf("above returning") < nodes[2].Output.IndexOf("left"));
			Assert.Null(ExampleTests.LoadValue(nodes[0], nodes[2].Ip));
			for(int n = 0; n < 2; n++)
			{
				setOfNodes set = cluster.NodeSet(n);
				Assert.Equal(2, set.Size);
				Assert.NotEqual(1, set.GetElement(2).LiveStatus);
				Assert.Equal(1 - n, set.GetElement(n).FrontNodeId);
				Assert.Equal(nodes[1 - n].Ip, set.GetElement(n).FrontNodeIp);
				Assert.Equal(1 - n, set.GetElement(n).BackNodeId);
			}
			UserInterface_HPFVector.IUser vector = nodes[0].Service<UserInterface_HPFServer.IUser>("HPFServerClass").getHPFVector(2);
			Assert.Equal(1, vector.SizeOfHPFVector());
			Assert.Equal(nodes[1].Ip, ((HPFValue)vector.getHPFValue(0)).getIpAddr());
		}
	}
}
