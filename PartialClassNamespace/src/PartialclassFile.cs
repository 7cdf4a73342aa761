/*
 * Base types for moving an object between machines over .NET Remoting. PReal is the serializable
 * payload: it holds a push number, originator address, object id and value, flags for next hop and
 * retraction, and can publish a front-end proxy for itself. PContainer is the local holder. Its
 * constructor gets an id from the ARC system service, hands a packed copy of the code to the code
 * motion server and registers itself. push sends the real object away and marks the container
 * remote; sync and GracefulRetract block on lockObject until notify loads the object back, clears
 * isremote and pulses. connect attaches a remote IReal proxy through the subclass's setProxyObj.
 */
using System;
using TriggerInterface;
using CodeMotion;
using ObjIdDefinition;
using RealObjInterface_Proxy;
using PushRequestInterface;
using PushCommandInterface;
using UserInterface_HPFValue;
using System.Runtime.Remoting;
using ObjectInfoInterface;
using RetractionInterface;
using NextHopInterface;
using SyncInterface;
using RealUtilInterface;
using FTSServiceInterface_ARCObject;
using ARCSystemInterface_ARCObject;
using System.Threading;
using CodeMotionServer;
using MessageDefinition;


namespace PartialClassNamespace{

	[Serializable]
	public class PReal: IPushRequest, IRealUtil, INextHop, IRetract, IObjectInfo{
		int pushno;
		String Originatorip;
		ObjID objid= null;
		Object hpfv= null;
		bool retraction= false;
		bool nextHop= false;
		/// <summary>
		/// The front-end proxy is not carried along when the object is serialized, so it belongs to
		/// the process that created it.
		/// </summary>
		[NonSerialized]
		Object proxy = new Object();
		bool proxyconnected= false;
	
		public PReal(){
		}
	
		public ObjID ObjId{
			set{
				objid = value;
			}

			get{
				return objid;
			}
		}

		public int PushNo{
			set{
				pushno = value;
			}
			get{
				return pushno;
			}
		}

		public Object HPFValue{
			set{
				hpfv = value;
			}
			get{
				return hpfv;
			}
		}
		
		public String OriginatorIP{
			set{
				Originatorip = value;
			}
			get{
				return Originatorip;
			}
		}
		
		/// <summary>
		/// Stores the new value and raises nextHop, which the holder can read through isNextHopSet
		/// and clear with resetNextHop; it returns 1 in every case.
		/// </summary>
		public int push(IUser hpfval){
			nextHop = true;
			hpfv = hpfval;
			if(hpfval == null) 
				Console.WriteLine("Null push inside realobj.push");
			else
				Console.WriteLine("new hpfval = {0}", hpfval.HPF());
			return 1;
		}
		
		public bool isNextHopSet(){
			return nextHop;
		}
		
		public void resetNextHop(){
			nextHop = false;
		}

		public bool isRetractionSet(){
			return retraction;
		}
		
		public void setRetraction(){
			retraction = true;
		}
		
		public void resetRetraction(){
			retraction = false;
		}

		/// <summary>
		/// Cutting five characters turns a type named "Shop.Real" into "Shop": assembly "Shop" is
		/// loaded, "Shop.FrontEndReal" is created, pointed back at this object and marshalled under
		/// the URI "Shop.Real". A full name shorter than five characters makes Remove throw.
		/// </summary>
		public void RegisterForRemoteAccess(){
			
			Type t = this.GetType();
			string name = t.FullName;
			//remove Real at the end
			name = name.Remove(name.Length-5, 5);
			Console.WriteLine(name);
			System.Reflection.Assembly dll= System.Reflection.Assembly.Load(name);
			proxy= dll.CreateInstance(name+".FrontEndReal");
			((IReal)proxy).setRealObj(this);
			RemotingServices.Marshal((MarshalByRefObject)proxy, name+".Real");
			proxyconnected= true;
			Console.WriteLine("returning register");
		}
		
		/// <summary>
		/// After this, Proxy returns null until RegisterForRemoteAccess runs again.
		/// </summary>
		public void UnRegisterForRemoteAccess(){
			RemotingServices.Disconnect((MarshalByRefObject)proxy);
			proxyconnected= false;
			proxy = null;
		}
		
		/// <summary>
		/// Yields the proxy only while it is marshalled, so callers get null before registration
		/// and after unregistration.
		/// </summary>
		public Object Proxy{
			get{
				if(proxyconnected)
					return proxy;
				else
					return null;
			}
		}
		
	}
	
	[Serializable]
	public abstract class PContainer: MarshalByRefObject, IPushCommand, ISync, IARCSystem, IFTSService {
		private int pushnumber= -1;
		private ObjID objid= null;
		
		Mutex syncmutex = new Mutex();
		
		CodeMotion.Code code;
		
		bool isremote= false;
		bool ProxyConnected= false;
		/// <summary>
		/// Set by sync and GracefulRetract so that notify pulses lockObject only when a caller may
		/// be waiting.
		/// </summary>
		bool waitingForpulse= false;
		Object lockObject = new Object();

		/// <summary>
		/// Every service URL below points at localhost on this port; only connect swaps in the
		/// address of another machine.
		/// </summary>
		int port = 9123;
		String HostDir = "c:\\final\\compile";

		/// <summary>
		/// The order matters: the id must exist before the code copy is stored under it, and
		/// Register, which gives the ARC system this container to call back, comes last.
		/// </summary>
		public PContainer(CodeMotion.Code cd){
			String tcpchannel;
			
			tcpchannel = "tcp://localhost:"+port+"/ARCSystemClass";
			ARCObjectInterface_ARCSystem.IARCObject handle = 
				(ARCObjectInterface_ARCSystem.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ARCSystem.IARCObject), 
						tcpchannel
						);
			if(handle ==  null)
				Console.WriteLine("Server disconnected!");			
			objid= handle.getObjID();

			code= cd;
			
			code.setHostDir(HostDir+"\\LocalObjects");

			code.setLockValue(-1);
			code.pack();
			

			tcpchannel= "tcp://localhost:"+port+"/CodeMotionServerClass";

			CodeMotionServerClass server= (CodeMotionServerClass)Activator.GetObject(
						typeof(CodeMotionServerClass), 
						tcpchannel
						);
			server.LocalCopy(objid, code);

			handle.Register(objid, this);
		}

		public ObjID getObjId(){
			return objid;
		}

		//IPush Interface implementation
		public int push(IUser hpfv){
			// The real object is fetched before the try, so a failure there is not caught here.
			ITrigger t = (ITrigger)getRealObj();
			// Stays -1 if the push throws, and that -1 then becomes the stored push number.
			int pno= -1;
			try{
				String tcpchannel;

				tcpchannel = "tcp://localhost:"+port+"/ARCSystemClass";
				ARCObjectInterface_ARCSystem.IARCObject handle = 
				(ARCObjectInterface_ARCSystem.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ARCSystem.IARCObject), 
						tcpchannel
						);

				Message msg= new Message();

				msg.load_object(t);
				// Without an id nothing is sent, isremote stays false and pushnumber keeps its old
				// value.
				if(objid == null){
				Console.WriteLine("returning immediately: push pcontainer");
					return 1;
                                }

  

Console.WriteLine("not returning immediately: push pcontainer");

				msg.load_objid(objid);
				msg.load_HpfValue(hpfv);
				Console.WriteLine(msg.extract_objid().Id);

				isremote= true;	// before the push: the object may be back before push returns

				pno= handle.push(msg);
			}
			catch(Exception xp){
				// A failed push leaves the container local, so a later sync returns at once.
				isremote= false;
				Console.WriteLine("an exception has occured");
				Console.WriteLine(xp);
			}

			// GracefulRetract, nextHop and connect send this number, and notify compares against
			// it.
			pushnumber= pno;
			return pno;
		}
		
		//ISync Implementation
		public void sync(){
			// Returns at once while the object is local; otherwise it waits on lockObject until
			// notify pulses it.
			if(isremote){
				waitingForpulse= true;
				Monitor.Enter(lockObject);
				if(isremote)	// checked again under the lock, which notify takes too
					Monitor.Wait(lockObject);
				Monitor.Exit(lockObject);
			}
		}
		
		/// <summary>
		/// Asks the ARC system to retract the push with the current number, then waits like sync
		/// for notify to bring the object back.
		/// </summary>
		public void GracefulRetract(){
			String tcpchannel;
			
			tcpchannel = "tcp://localhost:"+port+"/ARCSystemClass";
			ARCObjectInterface_ARCSystem.IARCObject handle = 
				(ARCObjectInterface_ARCSystem.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ARCSystem.IARCObject), 
						tcpchannel
						);

			Message msg= new Message();
			
			ITrigger o = (ITrigger)getRealObj();

			msg.load_object(o);
			msg.load_objid(this.objid);
			msg.load_pushNumber(this.pushnumber);
			
			handle.Retract(msg);
			
			waitingForpulse= true;
			
			Monitor.Enter(lockObject);
			if(isremote)	// the object may be back already
				Monitor.Wait(lockObject);
			Monitor.Exit(lockObject);
			
			isremote= false;
		}
		
		//IFTSService Implementation
		public void AutoExecutionON(){
			String tcpchannel;
			tcpchannel = "tcp://localhost:"+port+"/FTSServiceClass";
			ARCObjectInterface_FTSService.IARCObject handle = 
				(ARCObjectInterface_FTSService.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_FTSService.IARCObject), 
						tcpchannel
						);
			handle.registerForAutoExecution(this.objid);
		}
		
		/// <summary>
		/// A mismatched push number is only logged; the object is still loaded under the number
		/// that was passed in.
		/// </summary>
		public void notify(int pushno){
			//reading the object from the server
			if(pushno != this.pushnumber)
				Console.WriteLine("push numbers did not match: inside setRealObj myinterface");
				
			try{
			String tcpchannel;
			tcpchannel = "tcp://localhost:"+port+"/ObjectServerClass";
			ARCObjectInterface_ObjectServer.IARCObject handle = 
				(ARCObjectInterface_ObjectServer.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ObjectServer.IARCObject), 
						tcpchannel
						);					
		
			ITrigger o= handle.load_object(this.objid, pushno);
			// The subclass decides how the returned object replaces its real object.
			setRealObj(o, pushno);
			}
			catch(Exception e){
				Console.WriteLine("inside notify: {0}", e);
			}
			// a waiting sync or retraction ends, also when the object could not be loaded
			Monitor.Enter(lockObject);
			isremote= false;
			if(waitingForpulse){
				Monitor.Pulse(lockObject);
			}
			Monitor.Exit(lockObject);
		}
		
		public void setObjId(ObjID id)
		{}
		//end of IFTSService Implementation			
		
		
		public abstract void setRealObj(ITrigger o, int pushnum);

		public abstract Object getRealObj();

		public abstract void setProxyObj(Object obj);

		public abstract int returnPushNumber();
		
		/// <summary>
		/// Asks the ARC system which machine holds the object for the given push number.
		/// </summary>
		public string connectIp(int pushno){
			String tcpchannel  = "tcp://localhost:"+port+"/ARCSystemClass";
			ARCObjectInterface_ARCSystem.IARCObject handle = 
				(ARCObjectInterface_ARCSystem.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ARCSystem.IARCObject), 
						tcpchannel
						);
			
			return handle.WhichMachine(this.objid, pushno);
		}
		
		public bool isRemote{
			
			get{
				return isremote;
			} 

		}


		/// <summary>
		/// Forwards the real object with the current push number and a new value to the ARC
		/// system's Hop; isremote is not changed.
		/// </summary>
		public void nextHop(IUser hpfv){

			String tcpchannel;
			tcpchannel = "tcp://localhost:"+port+"/ARCSystemClass";
			ARCObjectInterface_ARCSystem.IARCObject handle = 
				(ARCObjectInterface_ARCSystem.IARCObject)Activator.GetObject(
						typeof(ARCObjectInterface_ARCSystem.IARCObject), 
						tcpchannel
						);
			
			Message msg= new Message();

			msg.load_object(getRealObj());
			msg.load_objid(this.objid);
			
			msg.load_pushNumber(this.pushnumber);
			msg.load_HpfValue(hpfv);
			handle.Hop(msg);

		}

		public bool isProxyConnected{
				get{
					return ProxyConnected;
				}
		}
		
		public int connect(){
			try{	
			Type t = this.GetType();
			string proxy = t.FullName;

			//remove container from the end
			proxy = proxy.Remove(proxy.Length-10, 10);
			Console.WriteLine(proxy);
			
			string ip = connectIp(this.pushnumber);

			string tcpchannel = "tcp://"+ip+":"+port+"/"+proxy+".Real";
			IReal realhandle = (IReal)Activator.GetObject(typeof(IReal), tcpchannel);
			Console.WriteLine("{0}", tcpchannel);
			this.setProxyObj(realhandle);

			this.ProxyConnected= true;
			}
			catch(Exception e){
				Console.WriteLine("exception occured while connecting to proxy {0}", e);
				return -1;
			}
			return 1;
		}
		
		/// <summary>
		/// A null lease means the remoting lifetime service never expires this container.
		/// </summary>
		public override Object InitializeLifetimeService(){
			return null;
		}
	}
}
