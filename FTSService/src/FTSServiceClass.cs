using System;
using PeerInterface_FTSService;
using JoinInterface_FTSService;
using LeaveInterface_FTSService;
using UserInterface_FTSService;
using FailureMessageDefiniton;
using LeaveMessageDefinition;
using ObjIdDefinition;
using ARCSysAndFTSService;
using ARCObjectInterface_FTSService;
using HPFServerInterface_FTSService;
using NodeSetNameSpace;

using System.Threading;

namespace FTSService
{
	public class FTSServiceClass : MarshalByRefObject,IPeer,IUser,IJoin,ILeave,IARCObject,IHPFServer,ARCSystemInterface_FTSService.IARCSystem
	{	
		private FTSServiceInterface_ARCSystem.IFTSService arcsys;

		private int port;
		private string myIp;

		private thisnodeinfo localnodeinfo = new thisnodeinfo();
		
		// node set considers each node as an element
		// it is implemented as hashtable
		// given the id, objects of class elementNode are the values
		// elementNode implements the element of the node-set
		private setOfNodes nodeset = new setOfNodes();
		
		// registry containing object ids registered for auto execution
		// and registry containing object ids asked for resends
		internal Registry registry = new Registry();
		internal AutoExecutionRegistry autoExecutionRegistry = new AutoExecutionRegistry();

		private Mutex mutex = new Mutex();

		private Mutex doLiveCheck = new Mutex(true);
		
		private Object Lock = new Object();

		private bool waitingForPulse = true;
	
		public FTSServiceClass()
		{
		}	
		
		public FTSServiceClass(int p)
		{
		
	   		port = p;
			string _connect_tcp = "tcp://localhost:"+port+"/ARCSystemClass";
			arcsys = (FTSServiceInterface_ARCSystem.IFTSService)Activator.GetObject(typeof( FTSServiceInterface_ARCSystem.IFTSService), _connect_tcp);
		}

		public int Register(Object obj,int howmany_resends)
		{
			FTSServiceInterface_ARCObject.IFTSService temp = (FTSServiceInterface_ARCObject.IFTSService)obj;
			ObjID objid = temp.getObjId();
			Console.WriteLine("{0}",objid.Id);
			registry.Add(objid,howmany_resends);
			Console.WriteLine("inside Register method: FTSService");
			return 1;
		}
		public void start_thread()
		{
                                Thread newthread = new Thread(new ThreadStart(this.ThreadRoutine));
                                newthread.Start();
		}
        	public void ThreadRoutine()
        	{
			Console.WriteLine("TrheadRoutine entering: FTSServiceClass");
			FailureMessage mesg = new FailureMessage ();
			string connection;

			string failednodeip="";
			while(true)
			{
			if (nodeset.Size > 1) 
			{
			if(localnodeinfo.LiveStatus == 1)
			{
				Thread.Sleep(10000);	// outside the Mutex, so that HandleFailure can take it meanwhile
                        	mutex.WaitOne();	// i want this Mutex to avoid race conditions with methods like updatenode..

				int stat = LiveTest();
				if(stat !=1)
				{
					// update my own state in node set
					failednodeip = localnodeinfo.MonitoringNodeIp;
					nodeset.setLiveStatusOf (localnodeinfo.MonitoringnodeId,-1);
                                        nodeset.IncrementVersionOfElement(localnodeinfo.MonitoringnodeId);
					//find whom to monitor node via fts
                        		elementNode front = nodeset.whom_shud_i_monitor (localnodeinfo.Id);

                        		if (front == null){
						Console.WriteLine("inside if");
						Console.WriteLine("failure detected");
                                                localnodeinfo.MonitoringnodeId = localnodeinfo.Id;
                                                Console.WriteLine("no body to monitor");
						localnodeinfo.MonitoringNodeIp = localnodeinfo.IpAddr;
						nodeset.setFrontNodeId(localnodeinfo.Id,localnodeinfo.Id);
						nodeset.setFrontNodeIp(localnodeinfo.Id,localnodeinfo.IpAddr);
						nodeset.IncrementVersionOfElement(localnodeinfo.Id);
						nodeset.setBackNodeId(localnodeinfo.Id,localnodeinfo.Id);
						nodeset.setBackNodeIp(localnodeinfo.Id,localnodeinfo.IpAddr);
                                                nodeset.VersionOfNodeSet = nodeset.VersionOfNodeSet+1;
						Console.WriteLine("failure detected"+localnodeinfo.MonitoringNodeIp);
                        		}
					else{
						Console.WriteLine("inside else");
						localnodeinfo.MonitoringnodeId = front.Id;
						localnodeinfo.MonitoringNodeIp = front.IpAddr;
						nodeset.link (localnodeinfo.Id,front.Id);
						
						Console.WriteLine("failure detected"+localnodeinfo.MonitoringNodeIp);

						mesg.MessageVersion = nodeset.VersionOfNodeSet;
						mesg.Originator = nodeset.GetElement (localnodeinfo.Id);
						mesg.NodeSet = nodeset.return_hashtable ();
						connection = "tcp://"+localnodeinfo.MonitoringNodeIp+":"+port+"/FTSServiceClass";
						IPeer obj = (IPeer)Activator.GetObject(typeof(IPeer),connection);
						obj.HandleFailure(mesg);
					}
					
					//tell arc
					Console.WriteLine("about to send info to local arcsystem");
					FaultToleranceHandler handle = new FaultToleranceHandler (port,this);
					handle.Ip = failednodeip;
 					Thread newthread = new Thread(new ThreadStart(handle.ImplementFaultTolerance));
					newthread.Start();
					Console.WriteLine("statement after thread start:threadroutine FTSService");
				}
                        	mutex.ReleaseMutex();
			}
			else{ 
				Console.WriteLine("thread returning ");
				return;
			}
			}
			else
			{
				waitingForPulse = true;
				Console.WriteLine("not monitoring any body");
				Monitor.Enter(Lock);
				if(nodeset.Size <= 1)	// checked again under the lock, so that a pulse that came meanwhile is not missed
					Monitor.Wait(Lock);
				Monitor.Exit(Lock);
				Console.WriteLine("unblocked: front node id: {0} ip: {1}",localnodeinfo.MonitoringnodeId,localnodeinfo.MonitoringNodeIp);
				waitingForPulse = false;
			}
			}
        }
		// say hello I am alive
		public int checkforliveness()
		{
			Console.WriteLine("received hello sending hi back");
			return 1;
		}
		public int LiveTest()
		{
			string connect_tcp = "tcp://"+localnodeinfo.MonitoringNodeIp+":"+port+"/FTSServiceClass";
			try
			{
				IPeer obj = (IPeer)Activator.GetObject(typeof(IPeer), connect_tcp);
				int result = obj.checkforliveness();
				if (result == 1) return 1;
			}
			catch
			{
				return -1;
			}
			return -1;
		}
        	
		public int HandleFailure (FailureMessage mesg)
		{
			mutex.WaitOne();
			elementNode errorcreator = (elementNode ) mesg.Originator;
			int version = mesg.MessageVersion;

			if(errorcreator.Id == localnodeinfo.Id)	// received message back which was sent
			{
				if(version <= nodeset.VersionOfNodeSet )
				{
					Console.WriteLine("failure message came back");
				}
				else
				{
					Console.WriteLine("incosistency: received a message which was not sent previously");
					Console.WriteLine("aborting");
					mutex.ReleaseMutex();
					return -1;	// inconsistency, aborting
				}
			}
			else
			{
				// update my node set to create its new node set
				nodeset.VersionOfNodeSet+=1;
				System.Collections.ArrayList arr_ofchangednodes = nodeset.update_hashtable ((System.Collections.Hashtable) mesg.NodeSet);
				 if(arr_ofchangednodes.Count>1) Console.WriteLine("warning: found more than one node failure in one message inside handlefailure ftsservice");
							Console.WriteLine("updated my hash table");
				 classtosendfailuremesg classtorun = new classtosendfailuremesg (port);
				 classtorun.setFailureMessage (mesg,localnodeinfo.MonitoringNodeIp);
				 Thread newthread = new Thread (new ThreadStart(classtorun.ThreadRoutine_tosendfailuremesg));
				 newthread.Start();

                        	//give arc object the failure info, so it can take local decisions
				// get a list of failed nodes. since it is a failure message we know the arraylist has atleast on element, if it gets more than one, arc should get all the failed nodes and implement fault tolerance by take actions for ALL
				Console.WriteLine("about to send info to local arcsystem");
				string ip="";
				if (arr_ofchangednodes.Count == 1)
				{
					System.Collections.IEnumerator enumer = arr_ofchangednodes.GetEnumerator ();
					enumer.MoveNext();
					ip = (string) enumer.Current;
				}
				else
					Console.WriteLine("error: inside handlefailure ftsservice");
				FaultToleranceHandler handle = new FaultToleranceHandler (port,this);
				handle.Ip = ip;
 				Thread newthread_moreover = new Thread(new ThreadStart(handle.ImplementFaultTolerance));
				newthread_moreover.Start();
			}
                        mutex.ReleaseMutex();
			return 1;

		}
		// marks all nodes on the failed node (its ip) as true or false for resend 
		// decrements resend count if resend = true
		public System.Collections.ArrayList markNodes (System.Collections.ArrayList objects)
		{
			foreach (ARCSysAndFTSService.forMarking objmarked in objects)
			{
				ObjID checkobj = objmarked.ObjId;
				if (registry.Contains(checkobj))
				{
					int howmanytimesresend = registry.HowManytimesResend (checkobj);
					if (howmanytimesresend > 1)	// resend message
					{
						registry.decrementTimesResend (checkobj);
						Console.WriteLine("needs to resend this id {0}",objmarked.ObjId.Id);
						objmarked.needResend = true;
					}
				}
			}
			Console.WriteLine("no of objects {0}",objects.Count);
			return objects;
		}
		public setOfNodes getNodeSet()
		{
			return nodeset;
		}
		public setOfNodes requestNodeSet_Join	()
		{
			return nodeset;
		}
		public void updateNodeSetWhenLeader(setOfNodes nodes)
		{
   			nodeset = nodes;
			elementNode localnode = nodeset.GetElement (localnodeinfo.Id);
			localnodeinfo.LiveStatus = localnode.LiveStatus;
			localnodeinfo.MonitoringnodeId = localnode.FrontNodeId;
			localnodeinfo.MonitoringNodeIp = localnode.FrontNodeIp;

			if(waitingForPulse == true)
                        	if(nodeset.Size > 1)
                        	{
                                	Monitor.Enter(Lock);
                                 	Monitor.Pulse(Lock);
                                 	Monitor.Exit(Lock);
				}
		}
		public void updateNodeSetWhenJoin(setOfNodes nodes)
		{
			Console.WriteLine("updated nodeset inside updateNodesetWhenJoin");
			nodeset = nodes;
			if(waitingForPulse == true)
				if(nodeset.Size > 1)
				{
                                	Monitor.Enter(Lock);
                                	Monitor.Pulse(Lock);
                                	Monitor.Exit(Lock);
				}
		}

		public void setNodeset (int myId, setOfNodes nodes)
		{
			localnodeinfo.Id = myId;
   			nodeset = nodes;
			elementNode localnode = nodeset.GetElement (myId);
			localnodeinfo.LiveStatus = localnode.LiveStatus;
			localnodeinfo.MonitoringnodeId = localnode.FrontNodeId;
			localnodeinfo.MonitoringNodeIp = localnode.FrontNodeIp;

			if(waitingForPulse == true)
			{
				Console.WriteLine("node set size = {0}",nodeset.Size);
				if(nodeset.Size > 1)
				{
                                	Monitor.Enter(Lock);
                                	Monitor.Pulse(Lock);
                                	Monitor.Exit(Lock);
				}
			}
		}
		public void LeaveBroadcast (LeaveMessage mesg)
		{
			Console.WriteLine("updating my nodeset inside leavebroadcast");
			nodeset = mesg.NodeSet;
			elementNode mynode = nodeset.GetElement (localnodeinfo.Id);
			localnodeinfo.LiveStatus = mynode.LiveStatus;
			localnodeinfo.MonitoringnodeId = mynode.FrontNodeId;
			localnodeinfo.MonitoringNodeIp = mynode.FrontNodeIp;

		}

        	public setOfNodes Leaving ()	
		// does 2 parts: 1> complete arc pending work
        	//		 2> return nodeset for broadcast
        	{
			// here we call complete pending work of FTS, and that will in turn call completepending work of ARC
                	if (arcsys.completePendingWork())	// 1> complete arc pending work
				return nodeset;			// 2> return nodeset for broadcast
			else
				return null;
        	}
		public int returnLocalnodeId()
		{
			return localnodeinfo.Id;
		}
		public bool isNodeLive(string ip)
		{
			return (nodeset.isNodeLive(ip));
		}
		
		public int registerForAutoExecution(ObjID objid)
		{
			int result;
			if(!((result = autoExecutionRegistry.add(objid)) == 1))		// register objid for atuo Execution
			{
				Console.WriteLine("error in registering object id for autoexecution");
				return result;
			}
			else
				return result;
		}
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
