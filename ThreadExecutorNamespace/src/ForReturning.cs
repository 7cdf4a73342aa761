namespace ThreadExecutorNamespace{

	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
	using System.Threading;
	using LinkListNameSpace;
	using MessageDefinition;
	using PeerInterface_ARCSystem;

	public class ForReturning {

		// attributes
		LinkList OutBuffer = new LinkList();
		object OutLock = new object();
		ThreadsPool pool;
		int port;

		// proxy for the peer object
		IPeer arcsys = null;

		public ForReturning() {}

		public ForReturning(int p)
		{
			port = p;
			pool = Factory_ThreadPool.New(port);
			Thread th2 = new Thread(new ThreadStart(OutBufferThreadRoutine));
			th2.Start();
		}

		public void OutBufferThreadRoutine()
		{			
			while(true) {
				try {
					// check out buffer
					
					Message msg;
					if(OutBuffer.isEmpty()) {
						Monitor.Enter(OutLock);
						if(OutBuffer.isEmpty())	// checked again under the lock, so that a pulse that came meanwhile is not missed
							Monitor.Wait(OutLock);
						Monitor.Exit(OutLock);
					} // if

					Console.WriteLine("about to read a message from buffer");
					msg = OutBuffer.read();
					// remove the handler from the list
					pool.RemoveHandler(msg);
					
					String IP = msg.extract_originatorIp();
					String serviceurl = "tcp://"+IP+":"+port+"/ARCSystemClass";
					arcsys = (IPeer)Activator.GetObject(typeof(IPeer),serviceurl);

					msg.load_type(2);
					Console.WriteLine("above returning: {0}--{1}",DateTime.Now.ToString(),DateTime.Now.Millisecond);
					arcsys.SendMessage(msg);
				
				} // try
				catch(Exception e) {
					Console.WriteLine("error: could not return the object to its originator: {0}", e.Message);
				} // catch
			} // while
		
		} // OutBufferThreadRoutine

		public void StoreMessage(Message msg)
		{
			OutBuffer.write(msg);
			Monitor.Enter(OutLock);
			Monitor.Pulse(OutLock);
			Monitor.Exit(OutLock);
		} // StoreMessage

	} // class closing
}
