/*
 * Kills nodes of fresh three-node clusters to check failure handling. The surviving nodes must
 * close the ring, and a pushed object is rerun on a live node, run on its originator, or sent back
 * unexecuted, depending on how it was registered. Recover holds the steps those object facts
 * share, and the last facts test setOfNodes alone on rings built by Ring.
 */
using System;
using Example;
using HPFServer;
using NodeSetNameSpace;
using Xunit;

public class FailureTests
{
	[Fact]
	public void KilledNodeIsMarkedDeadAndTheRingClosesOnEveryLiveNode()
	{
		using(Cluster cluster = new Cluster())
		{
			Node[] nodes = cluster.Nodes;
			nodes[1].Kill();
			nodes[0].WaitFor("failure message came back", 60);
			setOfNodes first = cluster.NodeSet(0);
			foreach(int n in new int[] { 0, 2 })
			{
				setOfNodes set = cluster.NodeSet(n);
				Assert.Equal(-1, set.GetElement(1).LiveStatus);
				Assert.Equal(first.VersionOfNodeSet, set.VersionOfNodeSet);
				Assert.Equal(2, set.GetElement(0).FrontNodeId);
				Assert.Equal(nodes[2].Ip, set.GetElement(0).FrontNodeIp);
				Assert.Equal(0, set.GetElement(2).BackNodeId);
				Assert.Equal(nodes[0].Ip, set.GetElement(2).BackNodeIp);
			}
		}
	}

	/// <summary>Pushes a Real from node 0 to node 1, kills node 1 while it runs, and syncs.</summary>
	static Real Recover(Action<Cluster, Container> register)
	{
		using(Cluster cluster = new Cluster())
		{
			Node[] nodes = cluster.Nodes;
			Container container = ExampleTests.NewContainer(new int[] { 5, 6 }, 5000);
			register(cluster, container);
			container.push(ExampleTests.LoadValue(nodes[0], nodes[1].Ip));
			// Waiting for node 1's Trigger line makes the kill land while the 5-second Trigger is
			// running.
			nodes[1].WaitFor("above Trigger", 10);
			nodes[1].Kill();
			Assert.True(ExampleTests.EndsWithin(60, container.sync), nodes[0].Output + nodes[2].Output);
			return (Real)container.getRealObj();
		}
	}

	[Fact]
	public void ObjectRegisteredForResendsRunsOnALiveNode()
	{
		string node2 = null;
		Real real = Recover((cluster, container) => {
			node2 = cluster.Nodes[2].Ip;
			cluster.Nodes[0].Service<UserInterface_FTSService.IUser>("FTSServiceClass").Register(container, 2);
		});
		Assert.Equal(node2 + " ", real.Where);
		// The sum of 11 is 5 plus 6, from the single run on node 2.
		Assert.Equal(11, real.Sum);
	}

	[Fact]
	public void ObjectWithAutoExecutionRunsOnTheOriginator()
	{
		string node0 = null;
		Real real = Recover((cluster, container) => {
			node0 = cluster.Nodes[0].Ip;
			container.AutoExecutionON();
		});
		Assert.Equal(node0 + " ", real.Where);
		Assert.Equal(1, real.Runs);
	}

	[Fact]
	public void ObjectWithAutoExecutionWhoseTriggerFailsStillGoesBack()
	{
		Real real = Recover((cluster, container) => {
			container.AutoExecutionON();
			((Real)container.getRealObj()).Numbers = null;
		});
		Assert.Equal(0, real.Runs);
	}

	[Fact]
	public void OtherObjectGoesBackToItsApplicationUnexecuted()
	{
		Real real = Recover((cluster, container) => { });
		Assert.Equal(0, real.Runs);
		Assert.Equal(new int[] { 5, 6 }, real.Numbers);
	}

	[Fact]
	public void ObjectPushedToANodeThatHasJustDiedGoesBackOnceTheFailureIsFound()
	{
		using(Cluster cluster = new Cluster())
		{
			Node[] nodes = cluster.Nodes;
			Container container = ExampleTests.NewContainer(new int[] { 5, 6 }, 0);
			HPFValue hpf = ExampleTests.LoadValue(nodes[0], nodes[1].Ip);
			// The load value is taken while node 1 is live and used after it is killed.
			nodes[1].Kill();
			container.push(hpf);
			Assert.True(ExampleTests.EndsWithin(60, container.sync), nodes[0].Output);
			Assert.Equal(0, ((Real)container.getRealObj()).Runs);
		}
	}

	static setOfNodes Ring(int count)
	{
		setOfNodes set = new setOfNodes();
		for(int i = 0; i < count; i++)
		{
			elementNode node = new elementNode();
			node.Id = set.generateNewId();
			node.IpAddr = "10.213.0." + (i + 1);
			node.LiveStatus = 1;
			node.Version = 1;
			// For a count of 3, node 0 gets front 1 and back 2, and node 2 gets front 0 and back
			// 1.
			node.FrontNodeId = (i + 1) % count;
			node.BackNodeId = (i + count - 1) % count;
			set.add(node);
		}
		return set;
	}

	[Fact]
	public void UpdateTakesNewerVersionsAndReportsNodesThatWentDownOnce()
	{
		setOfNodes mine = Ring(3);
		setOfNodes update = Ring(3);
		update.GetElement(1).LiveStatus = -1;
		// Raising element 1's version makes mine take the update, and update_hashtable answers
		// element 1's address as newly down.
		update.IncrementVersionOfElement(1);
		update.GetElement(0).FrontNodeId = 2;
		update.GetElement(0).FrontNodeIp = "10.213.0.3";
		Assert.Equal(new object[] { "10.213.0.2" }, mine.update_hashtable(update.return_hashtable()).ToArray());
		Assert.Equal(-1, mine.GetElement(1).LiveStatus);
		// Element 0's new front is ignored because its version was not raised; once its version is
		// raised below, the new front is taken.
		Assert.Equal(1, mine.GetElement(0).FrontNodeId);
		update.IncrementVersionOfElement(0);
		Assert.Empty(mine.update_hashtable(update.return_hashtable()));
		Assert.Equal(2, mine.GetElement(0).FrontNodeId);
		Assert.Equal("10.213.0.3", mine.GetElement(0).FrontNodeIp);
		update.IncrementVersionOfElement(1);
		// A newer version of an element that is already down is not reported again.
		Assert.Empty(mine.update_hashtable(update.return_hashtable()));
		// A member that joined meanwhile, not yet known here, is taken as it is.
		Assert.Empty(mine.update_hashtable(Ring(4).return_hashtable()));
		Assert.Equal("10.213.0.4", mine.GetElement(3).IpAddr);
		Assert.Equal(1, mine.getLiveStatusOf(3));
	}

	[Fact]
	public void NodeWatchesTheFrontNodesFrontWhileItIsLiveAndAnotherNode()
	{
		setOfNodes set = Ring(3);
		// Node 0 watches its front node's front, and node 1's front is node 2. With node 2 dead,
		// or in a ring of two where that node is node 0 itself, there is no node to watch.
		Assert.Equal(2, set.whom_shud_i_monitor(0).Id);
		set.setLiveStatusOf(2, -1);
		Assert.Null(set.whom_shud_i_monitor(0));
		Assert.Null(Ring(2).whom_shud_i_monitor(0));
	}

	[Fact]
	public void LeaderIsTheLiveNodeWithTheHighestId()
	{
		setOfNodes set = Ring(3);
		// Leadership goes to the highest live id: node 2, then node 1 once node 2 is marked dead.
		Assert.True(set.amITheLeader(2));
		Assert.False(set.amITheLeader(1));
		set.setLiveStatusOf(2, -1);
		Assert.True(set.amITheLeader(1));
		Assert.False(set.amITheLeader(0));
		Assert.False(set.amITheLeader(2));
	}
}
