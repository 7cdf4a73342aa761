/*
 * Runs one node of a distributed object system over .NET remoting. An application pushes a message
 * carrying an object and its placement value. The node records the message by object id and push
 * number, queues it, and a background reader sends the object's code and then the message to the
 * ARCSystemClass on the chosen machine. On the receiving side, SendMessage dispatches by message
 * type to the local executor, or back into the originator's tables. Returned objects leave the
 * info table, go to the object server, and the registered ARC object is notified with their push
 * number. Two tables kept side by side, the object info table and the machine-to-objects map, let
 * a failure notice find which objects lived on a dead machine so they can be resent or run
 * locally.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.CompilerServices;
using PeerInterface_ARCSystem;
using SerializerInterface_ARCSystem;
using ProxyObjInterface_ARCSystem;
using ThreadExecutorInterface_ARCSystem;
using ARCObjectInterface_ARCSystem;
using AutoExecutorInterface_ARCSystem;
using FTSServiceInterface_ARCSystem;
using ThreadExecutorNamespace;
using AutoExecutorNamespace;
using LinkListNameSpace;
using MessageDefinition;
using ObjIdDefinition;
using CodeMotion;
using ARCSysAndFTSService;
using CodeMotionServer;
using TriggerInterface;

namespace ARCSystem
{
	/// <summary>
	/// The node's remoting endpoint. The same instance serves local callers pushing objects and
	/// remote nodes sending messages to it, so its tables are shared by both paths and by the
	/// buffer reader thread.
	/// </summary>
	public class ARCSystemClass : MarshalByRefObject,IARCObject,IAutoExecute,IFTSService,IPeer,IProxyObj,IThreadExecutor,ISerializer
	{
		private ARCSystemInterface_AutoExecutor.IARCSystem autoexecutor;
		/// <summary>
		/// The constructor builds proxies to services on this machine at the node's own port;
		/// Activator.GetObject does not contact a service until a method is called on the proxy.
		/// </summary>
		private ARCSystemInterface_ObjectServer.IARCSystem objectserver = null;
		private ARCSystemInterface_HPFServer.IARCSystem hpfserver = null;
		private ARCSystemInterface_FTSService.IARCSystem ftsserver = null;
		private ThreadExecutor executor;
		/// <summary>
		/// Reused by BufferReader, WhichPort and MessageforNextHop for whichever remote node they
		/// contact; no method reads a value left in it by another.
		/// </summary>
		private IPeer arcsys = null;
		/// <summary>
		/// Maps each object id to the ARC object that registered it; async_inform notifies that
		/// object when the object comes back.
		/// </summary>
		private RegistryStructure Registry =  new RegistryStructure();
		/// <summary>
		/// Holds, per object id, the messages still out on other machines, one per push number;
		/// entries leave when the object returns.
		/// </summary>
		private ObjectInfoStructure ObjectInfoTable = new ObjectInfoStructure();
        /// <summary>
        /// Maps a machine's IP to the ids of objects sent there; failure handling reads it to find
        /// what was lost.
        /// </summary>
        private MachinevsObject machVsobj = new MachinevsObject();
		/// <summary>
		/// Queue between the push paths, which write and then pulse lockObject, and the
		/// BufferReader thread, which waits on lockObject while the queue is empty.
		/// </summary>
		private LinkList PushBuffer = new LinkList();
		/// <summary>
		/// Advanced by 10 per getObjID call, so ids run 10, 20, 30 and so on.
		/// </summary>
		private int present_objid = 0;
		private int port;
		/// <summary>
		/// Last push number handed out by INC_pushReturnValue.
		/// </summary>
		private int push_return = 0;
        private object lockObject = new object();
        /// <summary>
        /// Port numbers recorded per object id on this node; remote nodes read them through
        /// returnPortNo.
        /// </summary>
        private ObjIdvsPort IDvsPort = new ObjIdvsPort();
        /// <summary>
        /// Sent as the originator address in outgoing messages, so returns and hop notices can be
        /// addressed back to this node.
        /// </summary>
        private string myIp;

		/// <summary>
		/// Leaves every proxy and both executors null, so only the port constructor yields a
		/// working node.
		/// </summary>
		public ARCSystemClass()
		{

		}

		public ARCSystemClass(int p)
		{
			port =p;
			// Every local service is expected at the same port as this node, under a fixed object
			// name.
			String objectserverobj = "tcp://localhost:" +port + "/ObjectServerClass";
			objectserver = (ARCSystemInterface_ObjectServer.IARCSystem)Activator.GetObject(typeof (ARCSystemInterface_ObjectServer.IARCSystem),objectserverobj);
			String hpfserverobj = "tcp://localhost:" +port + "/HPFServerClass";
			hpfserver = (ARCSystemInterface_HPFServer.IARCSystem)Activator.GetObject(typeof (ARCSystemInterface_HPFServer.IARCSystem),hpfserverobj);
			String ftsserverobj = "tcp://localhost:"+port + "/FTSServiceClass";
			ftsserver = (ARCSystemInterface_FTSService.IARCSystem)Activator.GetObject(typeof (ARCSystemInterface_FTSService.IARCSystem),ftsserverobj);
            String hostname = Dns.GetHostName();
            IPHostEntry host_entry = Dns.GetHostByName(hostname);
            
            // Each address overwrites myIp, so the last address in the host's list is the one
            // used: with addresses A then B, myIp is B.
            foreach(IPAddress addr in host_entry.AddressList )
            {
                myIp = addr.ToString();
            }

			// Both executors are given the node's port as well.
			autoexecutor = new AutoExecutor(port);
			executor = new ThreadExecutor(port);
		}

		/*
		 * returns: ObjectId Object
		 * creats new ObjectId and return it to ARC
		 * Id started from 10
		 */
		public ObjID getObjID()
		{
			ObjID newobjid = new ObjID();
			newobjid.Id = Interlocked.Add(ref present_objid, 10);	// one id a call, also when calls overlap
			return newobjid;
		}

		/*
		 * Params: ObjectId,IARCSystem(ARC Object)
		 * stores the id and the ARC object in Registry table for further use
		 */
		public void Register(ObjID id,ARCSystemInterface_ARCObject.IARCSystem obj)
		{
			// Registering an id a second time throws, because RegistryStructure.Add uses
			// Hashtable.Add, which rejects duplicate keys.
			Registry.Add(id,obj);
		}

		/// <summary>
		/// Sends a new object out. The message is marked type 1, stamped with this node as
		/// originator and a fresh push number, recorded, and queued for BufferReader. The push
		/// number is returned; the caller uses it with Retract, and notify reports it. The caller
		/// must load the HPF value first: its IP picks the target machine and its lock value goes
		/// to the code motion server.
		/// </summary>
		public int push(Message msg)
		{
			msg.load_type(1);
            msg.load_originatorIp(myIp);
			// Push numbers run 10, 20, 30 across all objects on this node, not per object.
			int n = INC_pushReturnValue();
			msg.load_pushNumber(n);
            // A null id is only logged; processing continues.
            ObjID id = msg.extract_objid();
            if (id == null)
            {
                System.Console.WriteLine(msg.extract_originatorIp());
                Console.WriteLine("objid null:ARCSystem push");
            }
            else 
            Console.WriteLine("objid not null:ARCSystem push");

			// Recorded before queueing, so the table already knows the push by the time the remote
			// node can return it.
			ObjectInfoTable.Add(msg);
            ARCSystemInterface_HPFValue.IARCSystem hpfval = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
            CodeMotionServerClass codemotion;
            string codemotionaddr = "tcp://localhost:"+ port + "/CodeMotionServerClass";
            codemotion = (CodeMotionServerClass) Activator.GetObject(typeof(CodeMotionServerClass),codemotionaddr);
            // The local code motion server gets the object's lock value before BufferReader asks
            // that server for the object's code.
            codemotion.setLockValue(id,hpfval.getLockValue());
			
            Console.WriteLine("putting message into buffer");
			PushBuffer.write(msg);
            // The write comes before the pulse, so a BufferReader woken from its wait finds the
            // message. The pulse is issued under the lock, as Monitor requires.
            Monitor.Enter(lockObject);
            Monitor.Pulse(lockObject);
            Monitor.Exit(lockObject);

            ARCSystemInterface_HPFValue.IARCSystem hpfval2 = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
            string ip = hpfval2.getIpAddr();
            // FailureNotification uses this entry to find the object if that machine fails.
            machVsobj.add(ip, id);
			return n;
		}

        /// <summary>
        /// Sends an already pushed message again with a fresh HPF value from the HPF server, which
        /// may name another machine. Add replaces the stored message with the same push number, so
        /// the table keeps one entry per push. The method always returns 1.
        /// </summary>
        public int resend(Message msg)
        {
            ARCSystemInterface_HPFValue.IARCSystem hpfval = (ARCSystemInterface_HPFValue.IARCSystem)hpfserver.GetHPFValue();
            msg.load_HpfValue(hpfval);
            ObjID id = msg.extract_objid();
            ObjectInfoTable.Add(msg);

            CodeMotionServerClass codemotion;
            string codemotionaddr = "tcp://localhost:" + port + "/CodeMotionServerClass";
            codemotion = (CodeMotionServerClass)Activator.GetObject(typeof(CodeMotionServerClass), codemotionaddr);
            codemotion.setLockValue(id, hpfval.getLockValue());

            Console.WriteLine("resending to {0}",hpfval.getIpAddr());
            PushBuffer.write(msg);
            Monitor.Enter(lockObject);
            Monitor.Pulse(lockObject);
            Monitor.Exit(lockObject);

            // Entries for the object under other machines stay. FailureNotification's trim keeps
            // only messages whose current HPF IP is the failed machine.
            string ip = hpfval.getIpAddr();
            machVsobj.add(ip, id);
            return 1;
        }

		/*
		 * Params: MessageObject
		 * This method handles the retract request
		 * it looks up the pushed message and puts it into the buffer as a retract request
		 */
		public void Retract(Message mesg)
		{
			// Only the id and push number of the incoming message are used. The stored message is
			// the one re-queued, so it goes to the machine in its stored HPF value.
			ObjID id = mesg.extract_objid();
			int pushno = mesg.extract_pushNumber();

			Message msg = ObjectInfoTable.returnMessage(id,pushno);
            if (msg == null)
            {
                Console.WriteLine("error: message not found ; inside retract arcsystem");
                return;
            }
            // Type 3 makes the receiving SendMessage route the message to RetractRequest. The
            // stored message object itself is retyped, so the table entry now reads type 3 as
            // well.
            msg.load_type(3);
			PushBuffer.write(msg);
            Monitor.Enter(lockObject);
            Monitor.Pulse(lockObject);
            Monitor.Exit(lockObject);
		}

		public void Hop(Message msg)
		{
            Console.WriteLine("entered into arcsdys.Hop method");
            // Type 4 routes the message to HopRequest on the machine that runs the object.
            msg.load_type(4);

            msg.load_originatorIp(myIp);
            // Its load value names the next node, so the request goes straight to where the object runs.
            Console.WriteLine("sending nextHop message to the running object");
            // WhichMachine looks up the stored message, so the id and push number must belong to a
            // push recorded on this node.
            IPeer running = (IPeer)Activator.GetObject(typeof(IPeer), "tcp://" + WhichMachine(msg.extract_objid(), msg.extract_pushNumber()) + ":" + port + "/ARCSystemClass");
            running.SendMessage(msg);
		}
		
		/// <summary>
		/// Runs on the originator when a type 5 notice arrives from MessageforNextHop. It records
		/// the object's new machine and replaces the stored message with the one carrying the new
		/// HPF value, so later WhichMachine, Retract and failure handling use the new location.
		/// </summary>
		private void HopIntimation(Message msg)
		{
            ObjID id = msg.extract_objid();
            ARCSystemInterface_HPFValue.IARCSystem hpfVal;
            hpfVal = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
            String ip = hpfVal.getIpAddr();
            machVsobj.add(ip, id);

			// Remove and then Add put the new message at the end of the object's list; Add alone
			// would also replace the entry with the same push number.
			ObjectInfoTable.Remove(msg);
			ObjectInfoTable.Add(msg);
		}

		/*
		 * increments the value of push_return
		 * each push gets new return value
		 */
		public int INC_pushReturnValue()
		{
            // Starting from 0, the first call returns 10 and the second 20.
            push_return+=10;
			return push_return;
		}

		/*
		 * creates the BufferThread and starts the thread
		 * BufferThread continuously reads the next message from Buffer and process it
		 */
		public void BufferThreadStart()
		{
            // Must be called before queued messages can leave the node. The thread loops forever,
            // and nothing in this class stops it.
            Thread server_thread = new Thread(new ThreadStart(this.BufferReader));
            server_thread.Start(); 
		}

		/*
		 * params: MessageObject
		 * It handsover the message to executorservive get storage in executorsrvice
		 */
		public int newObject(Message msg) 
		{
            // Receiving side of a type 1 message: the executor stores it, and the method always
            // returns 1.
            Console.WriteLine("storing in executor: inside arcsystem.newObject");
            executor.StoreNewMessage(msg);
            Console.WriteLine("stored the message in executor");
			return 1;
		}


		/*
		 * Params: MessageObject
		 * This method handles the return request
		 * handsover the message to async_inform
		 */
		public int returnObject(Message msg)
		{
			// Type 2 on the originator means the object has come back from the machine that ran
			// it.
			async_inform(msg);
			return 1;
		}

		/*
		 * params: MessageObject
		 * This method handles the retract request
		 * It handsover the request to executorservice
		 */
		 
		public void RetractRequest(Message msg)
		{
            // Runs on the machine holding the object; the executor performs the graceful
            // retraction.
            Console.WriteLine("reuqesting executor for graceful retraction");
			executor.RetractGraceful(msg);
            Console.WriteLine("retract request complete inside arcsystem");
		}

		public void HopRequest(Message msg)
		{
			// Type 4 on the running machine. MessageforNextHop is the method here that then queues
			// the object for its next machine and notifies the originator.
			Console.WriteLine("entered into hopRequest");
			executor.NextHopRequest(msg);
		}

		/*
		 * param: MessageObject
		 * updates the message in the object info table when the object is known
		 * and hands the message over to async_inform
		 */
		public int returnAutoExecute(Message msg)
		{
            // Add first overwrites the stored message of the same push number with the returned
            // one, then async_inform removes that entry, so the table ends without it. The
            // returned message is what goes to the object server. id.Id is read before any check,
            // so the message must carry an id.
            Console.WriteLine("entered into returnObject method: arcsystem");
            ObjID id = msg.extract_objid();
            Console.WriteLine("{0}",id.Id);
            if (ObjectInfoTable.ContainsKey(id))
                ObjectInfoTable.Add(msg);
            else 
                Console.WriteLine("key not found in object info table.inside arcsystem");

			async_inform(msg);
			return 1;
		}

		/// <summary>
		/// Finishes a returned object: it drops the table entry, stores the message on the local
		/// object server, then notifies the registered ARC object with the push number. Storing
		/// comes before notify, so the object is at the object server when the application hears of
		/// it. A missing table or registry entry only logs; with no registered object the message
		/// is still stored, but nobody is notified.
		/// </summary>
		public void async_inform(Message msg)
		{
            ARCSystemInterface_ARCObject.IARCSystem arcobj = null;
            ObjID id = msg.extract_objid();
            Console.WriteLine("{0}", id.Id);
			if(ObjectInfoTable.ContainsKey(id))
			{
				ObjectInfoTable.Remove(msg);
			}
			else
                Console.WriteLine("key not found in object info table.inside arcsystem");
			
			if(Registry.ContainsKey(id))
                arcobj = (ARCSystemInterface_ARCObject.IARCSystem)Registry[id];
            else
                Console.WriteLine("key not found in Registry table:inside arcsystem");

            // Only a log line; nothing waits for input.
            Console.WriteLine("press enter to store object into object server");
            objectserver.store_object(msg);
            if (arcobj != null)
                arcobj.notify(msg.extract_pushNumber());
		}
        /// <summary>
        /// Builds one forMarking per object id recorded for the IP, each with needResend false. An
        /// unknown IP gives an empty list, and an id recorded twice gives two entries.
        /// </summary>
        public ArrayList getObjectsOnFailedNode(string ip)
        {
            Console.WriteLine("getObjectsOnFailedNode ip ={0}", ip);
            forMarking fm;
            ArrayList objids = null;
            ArrayList forMarkinglist = new ArrayList();
            objids = machVsobj.objectsOnMachine(ip);
            // Walks the list held inside machVsobj itself, not a copy.
            IEnumerator objIdEnum = objids.GetEnumerator();
            while (objIdEnum.MoveNext())
            {
                fm = new forMarking();
                fm.ObjId = (ObjID)objIdEnum.Current;
                fm.needResend = false;
                forMarkinglist.Add(fm);
            }
            Console.WriteLine("returning no of objects = {0}",forMarkinglist.Count);
            return forMarkinglist;
        }
        /*
         * marks the objects on the failed machine for resend or autoexecute through the FTS service
         * collects their messages from the object info table, trims them to the failed machine
         * and hands both lists over to a tocheckmarkednodes thread
         */
        public void FailureNotification(string ip)
        {
            // Example: ids 10 and 20 are recorded on the failed IP, giving two forMarking entries.
            // If the FTS service sets needResend on 10 only, the messages of 10 go to the resend
            // list and those of 20 to the autoexec list.
            forMarking fm;
            ArrayList objids = null;
            ArrayList forMarkinglist = new ArrayList();
            objids = machVsobj.objectsOnMachine(ip);
            IEnumerator objIdEnum = objids.GetEnumerator();
            while (objIdEnum.MoveNext())
            {
                fm = new forMarking();
                fm.ObjId = (ObjID)objIdEnum.Current;
                fm.needResend = false;
                forMarkinglist.Add(fm);
            }
            Console.WriteLine("returning no of objects = {0}", forMarkinglist.Count);
            // The FTS service decides per object, and the list it returns, not forMarkinglist,
            // drives the split below.
            ArrayList retList = ftsserver.markNodes(forMarkinglist);
            ArrayList resend = new ArrayList();
            ArrayList autoexec = new ArrayList();
            //read all the messages from obj info for the objids
            IEnumerator marking = retList.GetEnumerator();
            Console.WriteLine("above enumerator arcsystem.handlefailure {0}",retList.Count);
            while (marking.MoveNext())
            {
                fm = (forMarking)marking.Current;
                
                if (fm.needResend == true)
                {
                    
                    ObjID id = fm.ObjId;
                    Console.WriteLine("adding to resend list {0}", id.Id);
                    // Takes every message stored for the id, including pushes that went to other
                    // machines; trim removes those below.
                    ArrayList msgs = ObjectInfoTable[id];
                    if (msgs == null)
                        Console.WriteLine("empty messages for id = {0}", id.Id);
                    else
                    {
                        IEnumerator msgsEnum = msgs.GetEnumerator();
                        Console.WriteLine("number of messages of id = {0}", msgs.Count);
                        while (msgsEnum.MoveNext())
                        {
                            Message msg = (Message)msgsEnum.Current;
                            resend.Add(msg);

                        }
                    }
                }
                else
                {

                    ObjID id = fm.ObjId;
                    Console.WriteLine("adding to autoexec list {0}", id.Id);
                    ArrayList msgs = ObjectInfoTable[id];
                    if (msgs == null)
                        Console.WriteLine("empty messages for id = {0}", id.Id);
                    else
                    {
                        IEnumerator msgsEnum = msgs.GetEnumerator();
                        Console.WriteLine("number of messages of id = {0}", msgs.Count);
                        while (msgsEnum.MoveNext())
                        {
                            Message msg = (Message)msgsEnum.Current;
                            autoexec.Add(msg);
                        }
                    }
                }
            }

            Console.WriteLine("before trim: messagelist count = {0}, autoexeclist count = {1}", resend.Count, autoexec.Count);
            // Example: object 10 with push 10 on the failed machine and push 20 on another machine
            // keeps only push 10.
            resend = trim(resend, ip);
            autoexec = trim(autoexec, ip);
            Console.WriteLine("after trim: messagelist count = {0}, autoexeclist count = {1}", resend.Count, autoexec.Count);
            tocheckmarkednodes ch = new tocheckmarkednodes();
            ch.setmessagelist(resend);
            ch.setautoexeclist(autoexec);
            // The lists are processed on a separate thread, so this method returns without waiting
            // for recovery to finish.
            Thread ch_thread = new Thread(new ThreadStart(ch.ThreadRoutine));
            ch_thread.Start();

        }

        /// <summary>
        /// Keeps, in their order, the messages whose current HPF IP equals ip. String == compares
        /// text, so both IPs must be written the same way. Every message in the list must carry an
        /// HPF value.
        /// </summary>
        public ArrayList trim(ArrayList list, string ip)
        {
            IEnumerator listEnum = list.GetEnumerator();
            ArrayList retlist = new ArrayList();

            ARCSystemInterface_HPFValue.IARCSystem hpfval  = null;

            while (listEnum.MoveNext())
            {
                Message msg = (Message)listEnum.Current;
                hpfval = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
                if (ip == hpfval.getIpAddr())
                    retlist.Add(msg);
            }
            return retlist;
        }
        /// <summary>
        /// Polls every 100 ms and only ever returns true; the caller is held until the executor
        /// reports no pending work.
        /// </summary>
        public bool completePendingWork()
        {
            // Waits until the objects running on this node have been returned.
            while (executor.hasPendingWork())
                Thread.Sleep(100);
            return true;
        }
		/*
		 * param: MessageObject
		 */
        public void AutoExecute(Message msg)
        {
        }

		/*
		 * reads the next buffer element and processes it
		 * moves the object's code to the target machine
		 * sends the message to SendMessage of remote peer for further processing
		 */
		public void BufferReader()
		{
            // Reads PushBuffer for the node; push, resend, Retract, MessageforNextHop and
            // SendResendMessage all feed it.
            Console.WriteLine("buffer reader entering: ARCSystemClass");
			while(true)
			{
				// The unlocked check lets the loop read at once while messages are queued; the
				// lock is taken only to wait.
				if(PushBuffer.isEmpty())
				{
                    Monitor.Enter(lockObject);
                    if(PushBuffer.isEmpty())	// checked again under the lock, so that a pulse that came meanwhile is not missed
                        Monitor.Wait(lockObject);
                    Monitor.Exit(lockObject);
				}
				Console.WriteLine("about to read a message from buffer");
				Message msg = PushBuffer.read();
                ObjID id = msg.extract_objid();
                string codemotionaddr = "tcp://localhost:" + port + "/CodeMotionServerClass";
                CodeMotionServerClass codemotion  = (CodeMotionServerClass) Activator.GetObject(typeof(CodeMotionServerClass), codemotionaddr);
                
                // Code is fetched by object id from this node's code motion server, so every push
                // of an object carries the same code.
                Code code = codemotion.getCode(id);

                ARCSystemInterface_HPFValue.IARCSystem hpfVal;
                hpfVal = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
                String ip = hpfVal.getIpAddr();

                // A node that has died meanwhile fails the send; the object stays recorded on it, so that
                // its recovery finds the object once the failure is detected.
                try
                {
                    string remotecodemotionaddr = "tcp://" + ip + ":" + port + "/CodeMotionServerClass";
                    CodeMotionServerClass remotecodemotion = (CodeMotionServerClass)Activator.GetObject(typeof(CodeMotionServerClass), remotecodemotionaddr);
                    // The code is delivered before the message, so the target node holds the code
                    // by the time SendMessage hands the object to its executor.
                    remotecodemotion.catchfile(id, code);
                    Console.WriteLine("After CodeMotion: {0}--{1}", DateTime.Now.ToString(), DateTime.Now.Millisecond);

                    String arcaddr = "tcp://" + ip + ":" + port + "/ARCSystemClass";
                    arcsys = (IPeer)Activator.GetObject(typeof(IPeer), arcaddr);
                    arcsys.SendMessage(msg);

                    Console.WriteLine("After Object Push: {0}--{1}", DateTime.Now.ToString(), DateTime.Now.Millisecond);
                }
                catch(Exception e)
                {
                    // The message has already left the buffer and is not queued again.
                    Console.WriteLine("error: could not send the message to {0}: {1}", ip, e.Message);
                }
			}
		}

        public void DeactivateRequest(Message mesg)
        {
            // Type 6 is passed to the executor unchanged.
            executor.DeactivateRequest(mesg);
        }

		/*
		 * params: MessageObject
		 * hands the message over to its handler according to the message type
		 */
		public int SendMessage(Message msg)
		{
            // Entry point for remote nodes, dispatching on type: 1 new object, 2 returned object,
            // 3 retract, 4 hop request, 5 hop notice, 6 deactivate. Any other type is ignored, and
            // the result is always 1.
            Console.WriteLine("inside SendMessage : ARCSystem");
            Console.WriteLine("type = {0}", msg.extract_type());
            if (msg.extract_type() == 1)
            {
                Console.WriteLine("{0}--{1}", DateTime.Now.ToString(), DateTime.Now.Millisecond);
                newObject(msg);
            }
            if (msg.extract_type() == 2)
            {
                returnObject(msg);
            }
            if (msg.extract_type() == 3)
            {
                RetractRequest(msg);
            }
            if (msg.extract_type() == 4)
            {
                HopRequest(msg);
            }
            if (msg.extract_type() == 5)
            {
                HopIntimation(msg);
            }
            if (msg.extract_type() == 6)
            {
                DeactivateRequest(msg);
            }

            return 1;
		}

        public string WhichMachine(ObjID id,int pushno)
        {
            // Finds the stored message for the id and push number; returnMessage gives null for a
            // pair not in the table, such as one never pushed here or already returned.
            Message msg= ObjectInfoTable.returnMessage(id, pushno);
            ARCSystemInterface_HPFValue.IARCSystem hpfval = (ARCSystemInterface_HPFValue.IARCSystem)msg.extract_HpfValue();
            return hpfval.getIpAddr();
        }

        public int WhichPort(ObjID id,string ip)
        { 
        // Asks the ARC system on that machine, at this node's port, for the port it holds for the
        // id; -99 means none is recorded there.
        String arcaddr  = "tcp://" + ip + ":" + port + "/ARCSystemClass";
        arcsys = (IPeer)Activator.GetObject(typeof(IPeer), arcaddr);
        return arcsys.returnPortNo(id);
        }


        public int returnPortNo(ObjID id)
        {
            // Returns -99 when the id has no port recorded.
            return IDvsPort.returnPortNo(id);
        }

        public void storePortNo(ObjID id, int portno)
        {
            // A second store for the same id is ignored with a log line, keeping the first port.
            IDvsPort.add(id,portno);
        }

        public void removePortNo(ObjID id)
        {
            IDvsPort.remove(id);
        }

		public override object InitializeLifetimeService()
		{
			// A null lease never expires, so the remoting runtime keeps this object alive as long
			// as the process hosts it.
			return null;
		}

        public void MessageforNextHop(Message mesg)
        {
            // Runs on the machine where the object ran. It sends the message on as a type 1 push
            // through PushBuffer to the machine named by its HPF value, then sends the originator
            // a type 5 copy so the originator's tables follow the move.
            mesg.load_type(1);
            ObjID id = mesg.extract_objid();
            ARCSystemInterface_HPFValue.IARCSystem hpfval = (ARCSystemInterface_HPFValue.IARCSystem)mesg.extract_HpfValue();
            CodeMotionServerClass codemotion;
            string codemotionaddr = "tcp://localhost:" + port + "/CodeMotionServerClass";
            codemotion = (CodeMotionServerClass)Activator.GetObject(typeof(CodeMotionServerClass), codemotionaddr);
            codemotion.setLockValue(id, hpfval.getLockValue());

            Console.WriteLine("putting message into buffer");
            PushBuffer.write(mesg);
            Monitor.Enter(lockObject);
            Monitor.Pulse(lockObject);
            Monitor.Exit(lockObject);

            // A separate message is needed because mesg is still queued for BufferReader; retyping
            // mesg to 5 would change what that thread sends. The copy carries the same object, HPF
            // value, id, originator and push number.
            Message newmsg = new Message();
            newmsg.load_object(mesg.extract_object());
            newmsg.load_HpfValue(mesg.extract_HpfValue());
            newmsg.load_objid(mesg.extract_objid());
            string originatorip = mesg.extract_originatorIp();
            newmsg.load_originatorIp(mesg.extract_originatorIp());
            newmsg.load_pushNumber(mesg.extract_pushNumber());
            newmsg.load_type(5);
            string originatoraddr = "tcp://" + originatorip + ":" + port + "/ARCSystemClass";
            arcsys = (IPeer)Activator.GetObject(typeof(IPeer), originatoraddr);
            // The originator's SendMessage routes type 5 to HopIntimation.
            arcsys.SendMessage(newmsg);
        }

        public void SendResendMessage(ResendMessage resendmsg)
        {
            // Resends a stored object to the machine named by the new HPF value in resendmsg. The
            // loop leaves the last message in the object's list as the one resent, so with several
            // pushes only the last-added one goes out. Add then replaces the entry with the same
            // push number, which is this same message object.
            ArrayList msgs;
            //read all the messages from obj info for the objids

            MessageDefinition.Message msgforresend = null;
            ObjIdDefinition.ObjID id = resendmsg.ObjId;

                    Console.WriteLine("adding to resend list {0}", id.Id);
                    msgs = ObjectInfoTable[id];
                    if (msgs == null)
                        Console.WriteLine("empty messages for id = {0}", id.Id);
                    else
                    {
                        if (msgs.Count != 1)
                            Console.WriteLine("error: Number of messages are not equal to 1 which will not happen in single ARC object only case: inside sendresendmessage, ARCSystem");
                        IEnumerator msgsEnum = msgs.GetEnumerator();
                        Console.WriteLine("number of messages of id = {0}", msgs.Count);
                        while (msgsEnum.MoveNext())
                        {
                            msgforresend = (MessageDefinition.Message) msgsEnum.Current;
                        }
                        // Changes the stored message itself, so the table reflects the new machine
                        // even before Add.
                        msgforresend.load_HpfValue(resendmsg.hpfValue);
                        ARCSystemInterface_HPFValue.IARCSystem hpfval = (ARCSystemInterface_HPFValue.IARCSystem)resendmsg.hpfValue;
                        ObjIdDefinition.ObjID id2 = msgforresend.extract_objid();
                        ObjectInfoTable.Add(msgforresend);

                        string codemotionaddr = "tcp://localhost:" + port + "/CodeMotionServerClass";
                        CodeMotionServerClass codemotion = (CodeMotionServerClass)Activator.GetObject(typeof(CodeMotionServerClass), codemotionaddr);
                        codemotion.setLockValue(id2, hpfval.getLockValue());
                        Console.WriteLine("resending to {0}", hpfval.getIpAddr());
                        PushBuffer.write(msgforresend);
                        Monitor.Enter(lockObject);
                        Monitor.Pulse(lockObject);
                        Monitor.Exit(lockObject);

                        string ip = hpfval.getIpAddr();
                        Console.WriteLine("adding to machvsobject for ip = {0}", ip);
                        // Only the new machine is added; entries for the id under other machines
                        // stay.
                        machVsobj.add(ip, id2);
                    }
        }

        public void AutoExecuteLocally(ObjID objid)
        {
            // Runs a lost object on this node instead of resending it. The last stored message
            // goes to the auto executor, and this node's IP is recorded as the object's machine.
            // The table entry and its HPF value are left unchanged.
            ArrayList msgs;

            Console.WriteLine("adding to resend list {0}",objid.Id);
            msgs = ObjectInfoTable[objid];
            Message msgforresend =null;
            if (msgs == null)
                Console.WriteLine("empty messages for id = {0}", objid.Id);
            else
            {
                if (msgs.Count != 1)
                        Console.WriteLine("error: Number of messages are not equal to 1 which will not happen in single ARC object only case: inside sendresendmessage, ARCSystem");
                IEnumerator msgsEnum = msgs.GetEnumerator();
                Console.WriteLine("number of messages of id = {0}", msgs.Count);
                while (msgsEnum.MoveNext())
                {
                    msgforresend = (Message)msgsEnum.Current;
                }
                autoexecutor.Execute(msgforresend);
                machVsobj.add(myIp, objid);
            }
        }

        public void ReturnARCObjectToApp(ObjID objid)
        {
            // The object goes back unexecuted, the way a returned object goes: object server, notify.
            ArrayList msgs = ObjectInfoTable[objid];
            if (msgs == null)
                Console.WriteLine("empty messages for id = {0}", objid.Id);
            else
                foreach (Message msg in new ArrayList(msgs))
                    async_inform(msg);
        }
    }

    /// <summary>
    /// Map from machine IP to the object ids sent there. Adding the same id for the same IP twice
    /// stores it twice, and removeObjectfrom takes out one occurrence per call, as ArrayList.Remove
    /// drops only the first match.
    /// </summary>
    public class MachinevsObject
    {
        /// <summary>
        /// Synchronized locks the instance, so two concurrent adds for a new IP cannot both create
        /// a list for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void add(string ip, ObjID id)
        {
            if (ObjectsonMachine.Contains(ip))
            {
                Console.WriteLine("inside if add:MachineVsObject.cs");
                ArrayList objectlist = (ArrayList)ObjectsonMachine[ip];
                objectlist.Add(id);
            }
            else
            {
                Console.WriteLine("inside else add:MachineVsObject.cs");
                ArrayList objectlist = new ArrayList();
                objectlist.Add(id);
                ObjectsonMachine.Add(ip,objectlist);
            }
        }
        public ArrayList objectsOnMachine(string ip)
        {
            if (ObjectsonMachine.Contains(ip))
            {
                Console.WriteLine("inside if objectOnMachine:MachineVsObject.cs");
                // Returns the stored list itself, so callers see later adds to it.
                return (ArrayList)ObjectsonMachine[ip];
            }
            else
            {
                Console.WriteLine("inside else objectOnMachine:MachineVsObject.cs");
                return new ArrayList();
            }
        }
        public int removeObjectfrom(string ip, ObjID id)
        {
            if (ObjectsonMachine.Contains(ip))
            {
                ArrayList objectlist = (ArrayList)ObjectsonMachine[ip];
                objectlist.Remove(id);
                return 1;
            }
            else
            {
                Console.WriteLine("no entry for machine but request for deleting an object: inside machinvsobject");
                // -1 means the IP was never recorded; 1 is returned even when the id was not in
                // the list.
                return -1;
            }
        }

        Hashtable ObjectsonMachine = new Hashtable();
    }

	/// <summary>
	/// Plain holder of an HPF value, a remote flag, a trigger object and a push number; its
	/// properties read and write the fields with no checks.
	/// </summary>
	public class ObjectInfoClass
	{
		private ARCSystemInterface_HPFValue.IARCSystem machineAddress;
		private bool isRemote;
		private ITrigger obj;
        private int pushNumber;

		public ARCSystemInterface_HPFValue.IARCSystem MachineAddress
		{
			get
			{
				return machineAddress;
			}
			set
			{
				machineAddress = value;
			}
		}

		public bool IsRemote
		{
			get
			{
				return isRemote;
			}
			set
			{
				isRemote = value;
			}
		}

		public ITrigger Obj
		{
			get
			{
				return obj;
			}
			set
			{
				obj = value;
			}
		}
        public int PushNumber
        {
            get
            {
                return pushNumber;
            }
            set
            {
                 pushNumber = value;
            }
        }
	}

	/// <summary>
	/// Table from object id to that object's messages, at most one per push number, since Add
	/// replaces a message with a matching number. Keys are ObjID objects, so lookups rely on
	/// ObjID's own equality and hash code.
	/// </summary>
	public class ObjectInfoStructure
	{
        Hashtable objectinfotable = new Hashtable();
		[MethodImpl(MethodImplOptions.Synchronized)]	// pushes and returns of several objects come at once
		public void Add(Message msg)
		{
			ObjID id = msg.extract_objid();
			ArrayList messagelist = null;
            IEnumerator msgEnum = null;
            Message remmsg = null;
			bool found = false;
			if(objectinfotable.ContainsKey(id))
			{
				messagelist = (ArrayList)objectinfotable[id];
                msgEnum = messagelist.GetEnumerator();
		
               // Stops at the first message with the same push number and leaves it in remmsg.
               while (msgEnum.MoveNext() && !found)
                {
                    remmsg  = (Message) msgEnum.Current;
                    if (remmsg.extract_pushNumber() == msg.extract_pushNumber())
                    {
                        found = true;
                    }
                }
		
                if (!found)
                    messagelist.Add(msg);
                else
                {
                    // Example: with id 10 holding pushes 10 and 20, adding a new message for push
                    // 10 leaves pushes 20 and 10, in that order.
                    messagelist.Remove(remmsg);
                    messagelist.Add(msg);
                }
			}
			else
			{
				messagelist  = new ArrayList();
				messagelist.Add(msg);
				objectinfotable.Add(id,messagelist);
			}
		}

		public bool ContainsKey(ObjID id)
		{
			return objectinfotable.ContainsKey(id);
		}

		/// <summary>
		/// Returns the list itself, or null for an unknown id. An id whose last message was removed
		/// has no key left, so it also gives null rather than an empty list. Assigning through the
		/// indexer does nothing.
		/// </summary>
		public ArrayList this[ObjID id]
		{
			get
			{
                ArrayList msgs = null;
                Console.WriteLine("returning arraylist objectinfotable indexer objid {0}", id.Id);
				if(objectinfotable.ContainsKey(id))
				    msgs = (ArrayList)objectinfotable[id];
				return msgs;
			}
			set
			{
			}
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Remove(Message msg)
		{
			bool found = false;
            ObjID id = msg.extract_objid();
            ArrayList messagelist = null;
			IEnumerator enume = null;
			Message remmsg = null;
            if (objectinfotable.ContainsKey(id))
            {
                messagelist = (ArrayList) objectinfotable[id];
                enume = messagelist.GetEnumerator();

                while (enume.MoveNext() && !found)
                {
                    remmsg = (Message) enume.Current;
                    if (remmsg.extract_pushNumber() == msg.extract_pushNumber())
                    {
                        found = true;
                    }
                }

                if (!found)
                    Console.WriteLine("error: objid exists but message doesn't exist");
                else
                {
                    messagelist.Remove(remmsg);
                    Console.WriteLine("message has been deleted successfully:ObjectInfoStructure:ARCSystem");
                    // Dropping the emptied list keeps ContainsKey false for objects with nothing
                    // outstanding.
                    if (messagelist.Count == 0)
                    {
                        objectinfotable.Remove(id);
                    }
                }
            }
            else
            {
                Console.WriteLine("error: objid doesn't exist");
            }
		}

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message returnMessage(ObjID id,int pushnum)
        {
            // Gives null when the id is unknown, since the Hashtable indexer returns null for a
            // missing key, and also when no stored message has that push number.
            bool found = false;
            Message remmsg = null;
            IEnumerator enume = null;
            int pnum;
            ArrayList messagelist = (ArrayList)objectinfotable[id];
            if (messagelist == null)
                return null;
            enume = messagelist.GetEnumerator();
            while (enume.MoveNext() && !found)
            {
                remmsg = (Message)enume.Current;
                pnum = remmsg.extract_pushNumber();
                if (pnum == pushnum)
                    found = true;
            }
            if (found)
                return remmsg;
            else
                return null;
        }
	}

    /// <summary>
    /// Per-object port map where -99 marks an id with no port recorded.
    /// </summary>
    public class ObjIdvsPort
    {
        Hashtable objvsport = new Hashtable();
        public void add(ObjID id,int port)
        {
            // The first port stored for an id is kept.
            if (objvsport.ContainsKey(id))
                Console.WriteLine("error: objvsport already contains objid: inside add");
            else
            {
                objvsport.Add(id, port);
            }
        }
        public int returnPortNo(ObjID id)
        {
            if(objvsport.ContainsKey(id))
             return (int)objvsport[id];
            else
                return -99;
        }
        public void remove(ObjID id)
        {
            if(objvsport.ContainsKey(id))
                objvsport.Remove(id);
            else
                Console.WriteLine("error: id not found : inside remove objvsPort");
        }
    }

	/// <summary>
	/// Add throws on an id already registered, since Hashtable.Add rejects duplicate keys. The
	/// indexer returns null for an unknown id, and its setter adds or replaces an entry without
	/// that check.
	/// </summary>
	public class RegistryStructure
	{
		Hashtable registry = new Hashtable();

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Add(ObjID id,ARCSystemInterface_ARCObject.IARCSystem arcobj)
		{
			registry.Add(id,arcobj);
		}

		public bool ContainsKey(ObjID id)
		{
			return registry.ContainsKey(id);
		}

		public object this[ObjID id]
		{
			get
			{
				return registry[id];
			}
			set
			{
				registry[id] = value;
			}
		}
	}
}
