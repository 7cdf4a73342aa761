/*
 * Drives one node's name server through its user-program and ARC-object faces, with Requester as
 * the remote callback that each request registers. The first fact covers a request made before or
 * after a registration, a duplicate registration, an unregistration, a request arriving while
 * others are being told, and a requester that has disconnected. The remaining facts test Registry,
 * RequestRegistry and the two thread buffers directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Threading;
using NamingService;
using NameServerInterface_UserProgram;
using Xunit;

public class NamingTests
{
	class Requester : MarshalByRefObject, INameServer
	{
		public readonly List<string> Told = new List<string>();
		public int DelayMs;

		public void ObjectArrivalIntimation(string classname)
		{
			Thread.Sleep(DelayMs);
			// Callbacks arrive on remoting threads, so additions to Told are serialised.
			lock(Told)
				Told.Add(classname);
		}

		public void WaitUntilTold(string classname)
		{
			// Waits up to about 10 seconds, in 100 ms steps.
			for(int i = 0; i < 100 && !Told.Contains(classname); i++)
				Thread.Sleep(100);
			Assert.Contains(classname, Told);
		}
	}

	[Fact]
	public void RequesterIsToldOfARegistrationBeforeOrAfterItsRequest()
	{
		using(Node node = new Node(0))
		{
			UserProgramInterface_NamingService.IUserProgram user = node.Service<UserProgramInterface_NamingService.IUserProgram>("NameServerClass");
			ARCObjectInterface_NamingService.IARCObject arc = node.Service<ARCObjectInterface_NamingService.IARCObject>("NameServerClass");
			Requester early = new Requester(), late = new Requester(), afterUnRegister = new Requester();
			user.RegisterRequest("Adder", early);
			arc.Register("Adder", "first");
			early.WaitUntilTold("Adder");
			user.Register("Counter", "counter");
			user.RegisterRequest("Counter", late);
			late.WaitUntilTold("Counter");
			arc.Register("Counter", "second");
			// The name is already taken by the user program's registration, so the second
			// registration only logs an error.
			node.WaitFor("error: registry already contains proxy of classname Counter", 5);
			arc.UnRegister("Counter");
			user.RegisterRequest("Counter", afterUnRegister);
			Thread.Sleep(1000);
			// After UnRegister, a new request for the name is not told within a second.
			Assert.Empty(afterUnRegister.Told);
			// A request made while the requesters of a class are being told of it is told too, and
			// so are those still waiting their turn.
			Requester slow = new Requester(), waiting = new Requester(), during = new Requester();
			// Slow's 2-second callback keeps the name server busy telling the Divider requesters
			// while the next request arrives.
			slow.DelayMs = 2000;
			user.RegisterRequest("Divider", slow);
			user.RegisterRequest("Divider", waiting);
			arc.Register("Divider", "third");
			Thread.Sleep(1000);
			user.RegisterRequest("Divider", during);
			during.WaitUntilTold("Divider");
			waiting.WaitUntilTold("Divider");
			// A requester that has gone is passed over.
			Requester gone = new Requester(), after = new Requester();
			user.RegisterRequest("Subtracter", gone);
			// Disconnect makes the callback to gone fail; the next requester must still be told.
			RemotingServices.Disconnect(gone);
			user.RegisterRequest("Subtracter", after);
			arc.Register("Subtracter", "fourth");
			after.WaitUntilTold("Subtracter");
		}
	}

	[Fact]
	public void RegistryKeepsTheFirstEntryOfANameUntilRemoved()
	{
		Registry registry = new Registry();
		RegistryEntry first = new RegistryEntry();
		registry.Add("Adder", first);
		registry.Add("Adder", new RegistryEntry());
		// A second Add under the same name leaves the first entry in place.
		Assert.Same(first, registry["Adder"]);
		registry.remove("Adder");
		Assert.False(registry.ContainsKey("Adder"));
	}

	[Fact]
	public void RequestRegistryKeepsEveryRequestOfANameInOrder()
	{
		RequestRegistry requests = new RequestRegistry();
		ReqRegistryEntry first = new ReqRegistryEntry(), second = new ReqRegistryEntry();
		requests.Add("Adder", first);
		requests.Add("Adder", second);
		Assert.Equal(new object[] { first, second }, requests["Adder"].ToArray());
		requests.remove("Adder", first);
		Assert.Equal(new object[] { second }, requests["Adder"].ToArray());
		// A name with no requests answers null, not an empty list.
		Assert.Null(requests["Counter"]);
	}

	[Fact]
	public void ThreadBuffersHandOutEntriesInTheOrderWritten()
	{
		regThreadBuffer registrations = new regThreadBuffer();
		reqThreadBuffer requests = new reqThreadBuffer();
		RegistryEntry[] entries = { new RegistryEntry(), new RegistryEntry(), new RegistryEntry() };
		ReqRegistryEntry[] reqs = { new ReqRegistryEntry(), new ReqRegistryEntry(), new ReqRegistryEntry() };
		for(int i = 0; i < 3; i++)
		{
			registrations.write(entries[i]);
			requests.write(reqs[i]);
		}
		for(int i = 0; i < 3; i++)
		{
			Assert.Same(entries[i], registrations.read().registryEntry);
			Assert.Same(reqs[i], requests.read().RequestEntry);
		}
		Assert.True(registrations.isEmpty() && requests.isEmpty());
		// Reading an empty buffer answers null.
		Assert.Null(registrations.read());
		Assert.Null(requests.read());
	}
}
