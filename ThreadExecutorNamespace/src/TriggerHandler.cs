/*
 * Runs one carried object's Trigger on its own thread, then decides where the object goes. A
 * deactivated handler only drops its table entry. A set retraction flag makes it call OnRetract
 * and then return the object. A set next-hop flag instead removes the entry and hands a rebuilt
 * message to the local ARCSystem service. Otherwise the object goes back to its originator through
 * ForReturning, whose thread removes the entry.
 */
namespace ThreadExecutorNamespace{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
	using System.Threading;
	using TriggerInterface;
	using MessageDefinition;
	using RetractionInterface;
	using ObjectInfoInterface;
	using NextHopInterface;
	using ThreadExecutorInterface_ARCSystem;
	public class TriggerHandler {

		// attributes
		ForReturning forreturning;
		Message mesg = null;
		Thread thread;
		TriggerInterface.ITrigger obj = null;
		int port;
		bool Deactivate = false;

		// proxy for the ARCSystem
		IThreadExecutor arcsys = null;

		public TriggerHandler() {}
		
		public TriggerHandler(int p)
		{
			port = p;
			forreturning = Factory_Return.New(port);
		}

		public void SetMessage(Message msg)
		{
			mesg= msg;
			obj = (TriggerInterface.ITrigger)mesg.extract_object();
		}

		public void Start()
		{
			thread = new Thread(new ThreadStart(ThreadRoutine));
			thread.Start();
		}

		public void ThreadRoutine()
		{
			Console.WriteLine("above Trigger: {0}--{1}",DateTime.Now.ToString(),DateTime.Now.Millisecond);
			try {
				obj.Trigger();
			}
			catch(Exception e) {	// the object goes back as it is
				Console.WriteLine("error: Trigger failed: {0}", e);
			}

			// Deactivate is checked only here, after Trigger returns, so a later deactivate()
			// changes nothing for this run.
			if(!Deactivate) {
				IRetract iretract = (IRetract) obj;
				// check if the object has a state retraction or nexthop
				if(iretract.isRetractionSet()) {
					iretract.resetRetraction();
					obj.OnRetract();
				}
				else {
					INextHop inexthop = (INextHop) obj;
					if(inexthop.isNextHopSet()) {										
						inexthop.resetNextHop();
						// the object leaves this node
						Factory_ThreadPool.New(port).RemoveHandler(mesg);

						// The fresh message carries the object's own HPF value, id, originator and
						// push number onward, read through IObjectInfo.
						mesg = new Message();
						IObjectInfo iobjinfo = (IObjectInfo) obj;
						mesg.load_object(obj);
						mesg.load_HpfValue(iobjinfo.HPFValue);
						mesg.load_objid(iobjinfo.ObjId);
						mesg.load_originatorIp(iobjinfo.OriginatorIP);
						mesg.load_pushNumber(iobjinfo.PushNo);

						String arcsystemurl = "tcp://localhost:"+port+"/ARCSystemClass";
						arcsys = (IThreadExecutor)Activator.GetObject(typeof(IThreadExecutor),arcsystemurl);						
						arcsys.MessageforNextHop(mesg);
						return;
					} // if
				} // else
				
				mesg.load_object(obj);
				// Type 2 is set here and set again by ForReturning before it sends.
				mesg.load_type(2);						
				forreturning.StoreMessage(mesg);
			} // if
			else
				Factory_ThreadPool.New(port).RemoveHandler(mesg);
		} // ThreadRoutine

		public void Retract()
		{
			// A finished thread is left alone, because its flag would never be read.
			if(thread == null || thread.IsAlive) {	// not started yet, or running
				IRetract iretract = (IRetract) obj;
				iretract.setRetraction();
			} // if
		}

		public void deactivate()
		{
			Deactivate = true;
		}
		
		public void NextHop(Message msg)
		{
			if(thread == null || thread.IsAlive) {	// not started yet, or running
				PushRequestInterface.IPushRequest ipush = (PushRequestInterface.IPushRequest) obj;
				ipush.push((UserInterface_HPFValue.IUser) msg.extract_HpfValue());
			} // if
		}
	}
}
