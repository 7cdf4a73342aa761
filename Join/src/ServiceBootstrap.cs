/*
 * Reads the port, a configuration directory and a lock count from a file, creates one working
 * directory per lock, opens a TCP remoting channel on that port and publishes a series of service
 * objects under fixed names, starting background threads on some before publishing. The port and
 * directory are passed on to several of the services. The process then waits for console input,
 * after which it leaves the ring by marking itself in the node set and broadcasting that set, then
 * exits.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using ARCSystem;
using PortMapper;
using ObjectServer;
using FTSService;
using JoinNamespace;
using CodeMotionServer;
using HPFServer;
using NamingService;
using NodeSetNameSpace;
using LeaveMessageDefinition;
using BroadcastService;

namespace Join
{
	public class ServiceBootstrap
	{
		static public void Main()
		{
			int port;
			string configDir;
			int numLocks;

			// configARC is opened relative to the working directory and must hold, in order, the
			// port, the configuration directory and the lock count, one per line.
			StreamReader reader = File.OpenText("configARC");					
			string field = reader.ReadLine();
			port = System.Convert.ToInt32(field);
			field = reader.ReadLine();
			configDir = field;
			field = reader.ReadLine();
			numLocks = System.Convert.ToInt32(field);
			reader.Close();

			// configDir is joined without a separator, so it needs a trailing one: "/data/" gives
			// "/data/LocalObjects", but "/data" gives "/dataLocalObjects".
			if (!Directory.Exists(configDir + "LocalObjects"))
				Directory.CreateDirectory(configDir + "LocalObjects");
			
			int i;
			// Creates Lock0 through Lock(numLocks-1); with numLocks 3 that is Lock0, Lock1 and
			// Lock2, and zero creates none.
			for(i = 0; i < numLocks; i++)
			{
				if (!Directory.Exists(configDir + "Lock" + i))
					Directory.CreateDirectory(configDir + "Lock" + i);
			}

			BinaryServerFormatterSinkProvider serverprovider = new BinaryServerFormatterSinkProvider();
			serverprovider.TypeFilterLevel = TypeFilterLevel.Full;
			Hashtable properties = new Hashtable();
			properties["port"] = port;  
			// The channel is registered before any Marshal call, so every published object is
			// served on this port.
			TcpChannel channel = new TcpChannel(properties, null, serverprovider);
			ChannelServices.RegisterChannel(channel);			
			
			//Marshal the shared object
			ARCSystemClass arcSystem = new ARCSystemClass(port);

			arcSystem.BufferThreadStart();
			RemotingServices.Marshal(arcSystem, "ARCSystemClass");
			Console.Write("ARCSystem started");

			PortFinder pfSystem = new PortFinder();
			RemotingServices.Marshal(pfSystem, "PortFinder");
			Console.WriteLine("portmapper started");
			
			ObjectServerClass osSystem = new ObjectServerClass();
			RemotingServices.Marshal(osSystem, "ObjectServerClass");
			Console.WriteLine("objectServer started");

			// Remoting creates the Broadcaster on the first call, not here, and shares one
			// instance among all callers.
			RemotingConfiguration.RegisterWellKnownServiceType(Type.GetType("BroadcastService.Broadcaster, BroadcastService"), "Broadcaster", WellKnownObjectMode.Singleton);
			Console.WriteLine("broadcaster started");

			FTSServiceClass fts = new FTSServiceClass(port);
			fts.start_thread();
			RemotingServices.Marshal(fts, "FTSServiceClass");

			JoinClass join = new JoinClass(port, configDir);
			RemotingServices.Marshal(join, "JoinClass");
			// JoinClass is published before boot runs.
			join.boot();
			Console.WriteLine("joined");

			CodeMotionServerClass cmSystem = new CodeMotionServerClass(configDir);
			RemotingServices.Marshal(cmSystem, "CodeMotionServerClass");
			Console.WriteLine("code motion server started");
				
			HPFServerClass hpfSystem = new HPFServerClass(port, numLocks);
			hpfSystem.start_thread();
			RemotingServices.Marshal(hpfSystem, "HPFServerClass");
			Console.WriteLine("HPFServer started");

			NameServerClass nsSystem = new NameServerClass();
			nsSystem.startThreads();
			RemotingServices.Marshal(nsSystem, "NameServerClass");
			Console.Write("NamingService started");

			// Blocks until a line is entered.
			System.Console.ReadLine();

			// Leave: no more locks, finish the objects running here, then unlink this node from the ring
			// (versions raised as on a failure) and send the set to the hosts.
			hpfSystem.doNotgiveLocks();
			setOfNodes nodes = fts.Leaving();
			elementNode me = nodes.GetElement(fts.returnLocalnodeId());
			// A live status of -1, a raised version and linking the back neighbour to the front
			// one take this node out of the ring in the set that is sent.
			me.LiveStatus = -1;
			nodes.IncrementVersionOfElement(me.Id);
			nodes.link(me.BackNodeId, me.FrontNodeId);
			LeaveMessage message = new LeaveMessage();
			message.NodeSet = nodes;
			message.SenderId = me.Id;
			message.SenderIp = me.IpAddr;
			new LeaveBroadcast(port, configDir).Broadcast(message);
			Console.WriteLine("left");
			// Exit ends the process, including the background threads started above.
			Environment.Exit(0);
		}
	}
}
