/*
 * Starts one node, node 0, for each fact and drives Example's Real through a Container: push,
 * sync, graceful retraction and connect, plus the lock handling of the node's HPF server.
 * NewContainer, EndsWithin and LoadValue are shared with the cluster, failure and leave tests.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CodeMotion;
using Example;
using HPFServer;
using Xunit;

public class ExampleTests
{
	public static Container NewContainer(int[] numbers, int delayMs)
	{
		Real real = new Real();
		real.Numbers = numbers;
		real.DelayMs = delayMs;
		Code code = new Code();
		code.setfilenames(Program.Files);
		return new Container(code, real);
	}

	/// <summary>Runs action on a thread of its own; answers whether it ended within the time given.</summary>
	public static bool EndsWithin(int seconds, Action action)
	{
		// Wait answers false at the timeout while the task may still run, so a hung call fails the
		// fact instead of stalling the whole run.
		return Task.Run(action).Wait(seconds * 1000);
	}

	public static HPFValue LoadValue(Node from, string address)
	{
		return (HPFValue)from.Service<UserInterface_HPFServer.IUser>("HPFServerClass").getHPFValue(address);
	}

	[Fact]
	public void PushedRealRunsInTheLockFolderAndSyncReturnsItsResult()
	{
		using(Node node = new Node(0))
		{
			Container container = NewContainer(new int[] { 3, 5, 7 }, 500);
			// A load value for the node's own address keeps the push on this node.
			HPFValue hpf = LoadValue(node, node.Ip);
			Assert.True(container.push(hpf) > 0);
			container.sync();
			Real real = (Real)container.getRealObj();
			Assert.Equal(15, real.Sum);
			Assert.Equal(1, real.Runs);
			Assert.True(File.Exists(Path.Combine(node.Dir, "LocalObjects", "Example.exe")), node.Output);
			Assert.True(File.Exists(Path.Combine(node.Dir, "Lock" + hpf.getLockValue(), "numbers.txt")), node.Output);
			node.WaitFor("storing object", 1);
			// An object whose Trigger fails comes back as it went.
			container = NewContainer(null, 0);
			container.push(LoadValue(node, node.Ip));
			Assert.True(EndsWithin(10, container.sync), node.Output);
			Assert.Equal(0, ((Real)container.getRealObj()).Runs);
		}
	}

	[Fact]
	public void ExampleGivesItsLoadValueBackSoItRunsMoreTimesThanTheNodeHasLocks()
	{
		// Each run of Example.exe releases its load value, so five runs succeed although the node
		// grants only four locks, values 0 to 3, as the lock fact shows.
		using(Node node = new Node(0))
			for(int i = 0; i < 5; i++)
				Assert.Contains("sum 15 after 1 run(s) on " + node.Ip, Node.Run("mono", "Example.exe", AppDomain.CurrentDomain.BaseDirectory));
	}

	[Fact]
	public void GracefulRetractRunsOnRetractAfterTriggerAndBringsTheObjectBack()
	{
		using(Node node = new Node(0))
		{
			Container container = NewContainer(new int[] { 1, 2 }, 3000);
			container.push(LoadValue(node, node.Ip));
			// The pause lands inside the 3-second Trigger; a Sum of 3 shows that Trigger finished
			// before the object came back.
			Thread.Sleep(1000);
			container.GracefulRetract();
			Real real = (Real)container.getRealObj();
			Assert.True(real.Retracted, node.Output);
			Assert.Equal(3, real.Sum);
			// Once the object is back, a retraction has nothing to wait for.
			Assert.True(EndsWithin(10, container.GracefulRetract), node.Output);
		}
	}

	[Fact]
	public void ConnectReachesTheRunningObject()
	{
		using(Node node = new Node(0))
		{
			Container container = NewContainer(new int[] { 4, 2 }, 3000);
			((Real)container.getRealObj()).RemoteAccess = true;
			container.push(LoadValue(node, node.Ip));
			Thread.Sleep(1000);
			container.connect();
			Assert.True(container.isProxyConnected);
			Assert.Equal(new int[] { 4, 2 }, container.Proxy.Numbers());
			container.sync();
			Assert.Equal(6, ((Real)container.getRealObj()).Sum);
		}
	}

	[Fact]
	public void LoadValuesHoldLocksThatAreReleasedUntilTheNodeStopsGranting()
	{
		using(Node node = new Node(0))
		{
			UserInterface_HPFServer.IUser user = node.Service<UserInterface_HPFServer.IUser>("HPFServerClass");
			HPFServerClass server = node.Service<HPFServerClass>("HPFServerClass");
			// Only the node's own address can grant a lock here, so the first value comes from it
			// with lock 0.
			HPFValue first = (HPFValue)user.atMostOneHPFValue(new string[] { "10.213.0.99", node.Ip });
			Assert.Equal(node.Ip, first.getIpAddr());
			Assert.Equal(0, first.getLockValue());
			Assert.True(first.HPF() > 0);
			for(int i = 1; i < 4; i++)
				Assert.Equal(i, LoadValue(node, node.Ip).getLockValue());
			Assert.Null(user.atMostOneHPFValue(new string[] { node.Ip }));
			Assert.Equal(0, user.getHPFVector(2).SizeOfHPFVector());
			// Release answers 1 here, and lock 0 is then handed out again at once.
			Assert.Equal(1, server.Release(first));
			Assert.Equal(0, LoadValue(node, node.Ip).getLockValue());
			server.Release(first);
			server.doNotgiveLocks();
			Assert.Null(user.getHPFValue(node.Ip));
		}
	}
}
