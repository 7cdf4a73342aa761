using System;
using System.Collections;
using System.Net.Sockets; // needed for sockets
using System.Threading;

using UserProgramInterface_NamingService;
using NameServerInterface_UserProgram;
using ARCObjectInterface_NamingService;

namespace NamingService
{
	/// <summary>
	/// Summary description for NameServerClass. 
	/// Executes only on the computer which is running the Name Server program.
	/// </summary>

	public class NameServerClass : MarshalByRefObject, IARCObject, IUserProgram
	{//Implement IARCObject since this is a remote object 
		 //Implement  IUserProgram since it requires Register() and RegisterRequest interface calls	
		private Registry registry = new Registry(); // Create an instance of Registry and store objects in it.
		private regThreadBuffer regBuffer = new regThreadBuffer(); // Buffer to put requests in for multiple access.
		private object registerLock = new object(); //An Object to be used as a lock on the register_buffer	
		private RequestRegistry reqregistry = new RequestRegistry(); // Create an instance of RequestRegistry and store requests in it
		private reqThreadBuffer reqBuffer = new reqThreadBuffer(); //Buffer to put requests in for multiple access.
		private Object requestLock = new Object(); //An Object to be used as a lock on the request_buffer


		public void Register(string classname, Object obj)
		{//used by ARC software programmer

			RegistryEntry entry= new RegistryEntry(); // Put the request into our data structure

			entry.ClassName = classname;
			entry.Obj = obj;
			registry.Add(classname, entry);

			//since we have shared data structures have to write code to
			//make sure that the access to them is secured and free of rave conditions.

			regBuffer.write(entry); //writing request to the queue for ThreadToHandle_Register threads to handle

			Monitor.Enter(registerLock); //A mutex to protect access to the data structure
			Monitor.Pulse(registerLock); // lets the waiting thread to execute
			Monitor.Exit(registerLock); //releases the locked mutex

		}//end of NameServer.Register()

		public void UnRegister(string classname)
		{//Called by ARC software programmer
			
			if(registry.ContainsKey(classname))
				registry.remove(classname);
			Console.WriteLine("unregister successful");
		}//end of NameServer.Unregister()

		public void RegisterRequest(string classname, Object obj)
		{//Requested by a user
			
			//This is a request put in by a User Program.Multiple threads may access the data structure. Hence need to lock. 
			ReqRegistryEntry entry = new ReqRegistryEntry();

			entry.ClassName = classname;
			entry.Obj = obj;
			reqregistry.Add(classname, entry);
			 
			//Writing to the queue for the ThreadToHandle_Requests threads to handle requests.
			reqBuffer.write(entry);

			//A mutex to protect access to the data structure
			Monitor.Enter(requestLock); //if locked, the thread waits until the lock releases, here releases are by Monitor.Pulse(requestLock)
			Monitor.Pulse(requestLock); // lets the waiting thread to execute
			Monitor.Exit(requestLock); //releases the locked mutex

		}// end of NameServerClass.RegisterRequest()

		public void ThreadToHandle_Requests()
		{//Interface call by User Program

			Console.WriteLine("ThreadToHandle_Requests entering: NameServerClass");
		
			RegistryEntry regentry =null;
		
			while(true)
			{
				//Wait if request buffer is empty, else proceed
				if(reqBuffer.isEmpty())
				{
					Monitor.Enter(requestLock);
					if(reqBuffer.isEmpty())	// checked again under the lock, so that a pulse that came meanwhile is not missed
						Monitor.Wait(requestLock);
					Monitor.Exit(requestLock);
				}

				Console.WriteLine("about to read a message from reqBuffer");

				reqThreadBufferNode reqnode = reqBuffer.read();
				ReqRegistryEntry req = reqnode.RequestEntry;

				if(registry.ContainsKey(req.ClassName))
				{
					//If have the requested object.Intimatea requsting proxy object about arrival
					INameServer reqproxy=(INameServer)req.Obj;
					regentry = registry[req.ClassName];
					//Calling THE interface call of NameServer(Proxy) to process the message.
					try { reqproxy.ObjectArrivalIntimation(req.ClassName); }
					catch(Exception e) { Console.WriteLine("error: requester not reached: {0}", e.Message); }	//a requester that has gone is passed over
					reqregistry.remove(req.ClassName, req);	// served

					Console.WriteLine("sent Intimation");

				}//end of if
			}//end of while

		}//end of NameServerClass.ThreadToHandle_Requests()

		public void startThreads()
		{//Starts the threads

			Thread regthread = new Thread(new ThreadStart(ThreadToHandle_Register));
			regthread.Start();

			Thread reqthread = new Thread(new ThreadStart(ThreadToHandle_Requests));
			reqthread.Start();

			Console.WriteLine("2 threads have been started");

		}//end of NameServerClass.startThreads()

		public void ThreadToHandle_Register()
		{//Interface call by User Program
		 //Implement only this to send intimation as soon as an object arrives
			

			Console.WriteLine("ThreadToHandle_Register entering: NameServerClass");
			//Strict contract between Server side & Client side code is responsible for writing out the code to implement this interface.
			RegistryEntry regentry=null;
			ArrayList reqlist=null;


			while(true)
			{
				//wait if buffer is empty else proceed further
				if(regBuffer.isEmpty())
				{
					Monitor.Enter(registerLock);
					if(regBuffer.isEmpty())	// checked again under the lock, so that a pulse that came meanwhile is not missed
						Monitor.Wait(registerLock);
					Monitor.Exit(registerLock);
				}

				
				Console.WriteLine("about to read a message from reqBuffer");

				regThreadBufferNode regnode = regBuffer.read(); 

				String cname = regnode.registryEntry.ClassName;

				Console.WriteLine(cname);//test
				//we need to wake up the proper ThreadToHandle_Register threads to process this message
				//all the client-side proxy objects that have asked for this remote object are waiting
				//for this new remote object to be registered

				//now check if we have this requested object
				if(registry.ContainsKey(cname))
				{//Intimate the respective proxy objects

					regentry = registry[cname];
					//if we have the requested object we need to check the Reqregistry and see how many requests do we have for this object
					//if we have a request for exactly this object we intimate the object asking for this object about its arrival
				    reqlist = reqregistry[regentry.ClassName];
					if(reqlist!=null)
					{
						IEnumerator reqlistenum = reqlist.GetEnumerator();
						ReqRegistryEntry reqregentry =null;
						INameServer reqproxy = null;
						while(reqlistenum.MoveNext())
						{
							reqregentry = (ReqRegistryEntry)reqlistenum.Current;
							//now extract the  proxy object making this request from request registry and send intimation to this object.
							reqproxy=(INameServer)reqregentry.Obj;
							try { reqproxy.ObjectArrivalIntimation(reqregentry.ClassName); }
							catch(Exception e) { Console.WriteLine("error: requester not reached: {0}", e.Message); }	//a requester that has gone is passed over
							reqregistry.remove(reqregentry.ClassName, reqregentry);	// served
							Console.WriteLine("sent Intimation");
						}//end of while
					}//end of if

				}//end of if
			}//while
		}//end of NameServerClass.ThreadToHandle_Register()

		public override object InitializeLifetimeService()
		{// Used to keep a MarshalByRefObject alive indefinetly
			return null;
		}//end of NameServerClass.InitializeLifetimeService()


	}//end of class NameServerClass

}//end of namespace NamingService
