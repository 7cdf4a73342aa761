/*
 * Starts three nodes once in the Cluster fixture and shares them, through IClassFixture, with
 * every fact of ClusterTests. The facts check the ring each node holds, the locked load values a
 * vector collects, and an object pushed from node 0 that runs on node 1 and then hops to node 2.
 * NodeSet reads a node's ring through the IHPFServer face of the FTS service.
 */
using System;
using System.Threading;
using Example;
using HPFServer;
using HPFServerInterface_FTSService;
using NodeSetNameSpace;
using Xunit;

/// <summary>Three nodes: node 0 beside the tests, nodes 1 and 2 in namespaces of their own.</summary>
public class Cluster : IDisposable
{
	public readonly Node[] Nodes = new Node[3];

	public Cluster()
	{
		// When a node fails to start, the nodes already running are stopped before the exception
		// goes on, because no Cluster object then exists for anyone to dispose.
		try
		{
			// Every node gets the same hosts, all three addresses, as the README says. The namespaces are
			// made first, so that node 0's join is refused at once by the nodes not yet started.
			string[] hosts = { Node.MyAddress, Node.AddNamespace(1), Node.AddNamespace(2) };
			for(int n = 0; n < 3; n++)
				Nodes[n] = new Node(n, hosts);
		}
		catch
		{
			Dispose();
			throw;
		}
	}

	public setOfNodes NodeSet(int n)
	{
		return Nodes[n].Service<IHPFServer>("FTSServiceClass").getNodeSet();
	}

	public void Dispose()
	{
		foreach(Node node in Nodes)
			if(node != null)
				node.Dispose();
	}
}

public class ClusterTests : IClassFixture<Cluster>
{
	readonly Cluster cluster;
	readonly Node[] nodes;

	public ClusterTests(Cluster c)
	{
		cluster = c;
		nodes = c.Nodes;
	}

	[Fact]
	public void JoinedNodesShareOneRingAndWatchTheirFrontNodes()
	{
		for(int n = 0; n < 3; n++)
		{
			setOfNodes set = cluster.NodeSet(n);
			Assert.Equal(3, set.Size);
			Assert.Equal(n, nodes[n].Service<IHPFServer>("FTSServiceClass").returnLocalnodeId());
			for(int id = 0; id < 3; id++)
			{
				elementNode node = set.GetElement(id);
				Assert.Equal(nodes[id].Ip, node.IpAddr);
				// Ring order follows the ids: a node's front is id+1 and its back is id+2, modulo
				// 3. For example, node 2's front is node 0 and its back is node 1.
				Assert.Equal((id + 1) % 3, node.FrontNodeId);
				Assert.Equal(nodes[(id + 1) % 3].Ip, node.FrontNodeIp);
				Assert.Equal((id + 2) % 3, node.BackNodeId);
			}
		}
		foreach(Node node in nodes)
			node.WaitFor("received hello sending hi back", 25);
	}

	[Fact]
	public void LoadVectorHoldsALockedValueFromEachOtherNodeUpToItsSize()
	{
		HPFServerClass server = nodes[0].Service<HPFServerClass>("HPFServerClass");
		UserInterface_HPFVector.IUser vector = server.getHPFVector(2);
		Assert.Equal(2, vector.SizeOfHPFVector());
		for(int i = 0; i < 2; i++)
		{
			HPFValue value = (HPFValue)vector.getHPFValue(i);
			Assert.Equal(nodes[i + 1].Ip, value.getIpAddr());
			Assert.True(value.HasLock());
			server.Release(value);
		}
		// Node 2's lock value is read before and after taking a vector of size 1. That vector
		// stops at node 1, so node 2 must hand out the same value both times.
		HPFValue before = ExampleTests.LoadValue(nodes[0], nodes[2].Ip);
		server.Release(before);
		vector = server.getHPFVector(1);
		Assert.Equal(1, vector.SizeOfHPFVector());
		Assert.Equal(nodes[1].Ip, ((HPFValue)vector.getHPFValue(0)).getIpAddr());
		server.Release(vector.getHPFValue(0));
		HPFValue after = ExampleTests.LoadValue(nodes[0], nodes[2].Ip);
		server.Release(after);
		Assert.Equal(before.getLockValue(), after.getLockValue());
	}

	[Fact]
	public void ObjectPushedToAnotherNodeRunsThereAndComesBack()
	{
		Container container = ExampleTests.NewContainer(new int[] { 3, 4 }, 500);
		HPFValue hpf = ExampleTests.LoadValue(nodes[0], nodes[1].Ip);
		container.push(hpf);
		container.sync();
		Real real = (Real)container.getRealObj();
		Assert.Equal(nodes[1].Ip + " ", real.Where);
		Assert.Equal(7, real.Sum);
		// The pushed files land on node 1 in a folder named Lock followed by the lock value of the
		// load value used.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(nodes[1].Dir, "Lock" + hpf.getLockValue(), "Example.exe")));
	}

	[Fact]
	public void ObjectThatPushesItselfGoesOnToTheNextNode()
	{
		Container container = ExampleTests.NewContainer(new int[] { 1, 2 }, 2000);
		((Real)container.getRealObj()).NextHop = ExampleTests.LoadValue(nodes[0], nodes[2].Ip);
		// Trigger on node 1 pushes the object on to its NextHop load value, node 2, so the object
		// runs twice.
		AssertHoppedToNode2(container, container.push(ExampleTests.LoadValue(nodes[0], nodes[1].Ip)));
	}

	[Fact]
	public void ContainerNextHopSendsTheRunningObjectOn()
	{
		Container container = ExampleTests.NewContainer(new int[] { 1, 2 }, 3000);
		int pushno = container.push(ExampleTests.LoadValue(nodes[0], nodes[1].Ip));
		// The pause lets the 3-second Trigger start on node 1 before nextHop sends the object on.
		Thread.Sleep(1000);
		container.nextHop(ExampleTests.LoadValue(nodes[0], nodes[2].Ip));
		AssertHoppedToNode2(container, pushno);
	}

	/// <summary>The originator learns that the object runs on node 2, then gets it back from there.</summary>
	void AssertHoppedToNode2(Container container, int pushno)
	{
		string where = null;
		// Polls connectIp every 100 ms, for up to about 10 seconds, until it names node 2.
		for(int i = 0; i < 100 && where != nodes[2].Ip; i++)
		{
			Thread.Sleep(100);
			where = container.connectIp(pushno);
		}
		Assert.Equal(nodes[2].Ip, where);
		container.sync();
		Real real = (Real)container.getRealObj();
		Assert.Equal(nodes[1].Ip + " " + nodes[2].Ip + " ", real.Where);
		Assert.Equal(2, real.Runs);
		// Each run adds 1 and 2, so two runs make 6.
		Assert.Equal(6, real.Sum);
	}
}
