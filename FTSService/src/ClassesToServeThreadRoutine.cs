using System;
using FailureMessageDefiniton;
using PeerInterface_FTSService;
using ObjIdDefinition;

namespace FTSService
{
	public class classtosendfailuremesg
	{
		FailureMessage mesg;
		private string MonitoringNodeIp;
		private int port;
		public classtosendfailuremesg ()
		{}
		public classtosendfailuremesg (int p)
		{
			port = p;
		}

		public void setFailureMessage(FailureMessage fm,string Ip)
		{
			mesg = fm;
			MonitoringNodeIp = Ip;
		}
		public void ThreadRoutine_tosendfailuremesg()
		{
			string connection = "tcp://"+MonitoringNodeIp+":"+port+"/FTSServiceClass";
			IPeer obj = (IPeer)Activator.GetObject(typeof(IPeer),connection);
			obj.HandleFailure(mesg);	
		}
	}

	public class FaultToleranceHandler 
	{
		private int port;
		private FTSServiceClass ftsserver = null;
		private string ip;
		public string Ip
		{
			get 
			{
				return ip;
			}
			set
			{
				ip = value;
			}
		}
		public FaultToleranceHandler ()
		{
		}

		public FaultToleranceHandler (int Port,FTSServiceClass fts)
		{
			port = Port;
			ftsserver = fts;
		}

		public void ImplementFaultTolerance()
		{
			string _connect_tcp = "tcp://localhost:"+port+"/ARCSystemClass";
			FTSServiceInterface_ARCSystem.IFTSService obj= (FTSServiceInterface_ARCSystem.IFTSService)Activator.GetObject(typeof( FTSServiceInterface_ARCSystem.IFTSService), _connect_tcp);
            		System.Collections.ArrayList marked_arraylist = obj.getObjectsOnFailedNode(ip);
			foreach(ARCSysAndFTSService.forMarking objmarked in marked_arraylist)
			{
				// to find out whether this object id asked for resend to FTS If yes, find out how many times error to test	
				ObjID checkobj = objmarked.ObjId;
				if (ftsserver.registry.Contains(checkobj))
				{
					int howmanytimesresend = ftsserver.registry.HowManytimesResend (checkobj);
						
					if(howmanytimesresend == -1) 
					{
						Console.WriteLine("this time I FTS Server am just ignoring");
						continue;
					}
					if (howmanytimesresend > 1)	// resend message
					{
						ftsserver.registry.decrementTimesResend (checkobj);
						// sends resend message to ARC system
						Console.WriteLine("needs to resend this id {0}",objmarked.ObjId.Id);
						objmarked.needResend = true;
						
						// send value
						string _connect_tcp_hpf = "tcp://localhost:"+port+"/HPFServerClass";
						FTSServiceInterface_HPFServer.IFTSService hpfserver = (FTSServiceInterface_HPFServer.IFTSService)Activator.GetObject(typeof( FTSServiceInterface_HPFServer.IFTSService), _connect_tcp_hpf);
						object hpfValue = hpfserver.GetHPFValue();

						ARCSysAndFTSService.ResendMessage resend_mssg = new ARCSysAndFTSService.ResendMessage();	
						resend_mssg.hpfValue = hpfValue;
						resend_mssg.ObjId = checkobj;

						obj.SendResendMessage(resend_mssg);

					}
					else	// no resend left:)
					{
						if (ftsserver.autoExecutionRegistry.contains(checkobj))	// if at all this objid is registered for autoexecution
						{							//tell arc to execute it locally
							obj.AutoExecuteLocally(checkobj);
						}
						else
						{
							obj.ReturnARCObjectToApp(checkobj);
						}
					}
						
				}
				else	// not found in registry, means not asked for resend to FTS
				{
					if (ftsserver.autoExecutionRegistry.contains(checkobj))	// if at all this objid is registered for autoexecution
					{							//tell arc to execute it locally
						obj.AutoExecuteLocally(checkobj);
					}
					else
					{
						obj.ReturnARCObjectToApp(checkobj);
					}
				}
			}
			Console.WriteLine("no of objects {0}",marked_arraylist.Count);
		}
	}
}	
