/*
 * Thin front for the shared ThreadsPool. Each public method passes its message or query straight
 * to the pool obtained from Factory_ThreadPool.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using TriggerInterface;
using MessageDefinition;
using LinkListNameSpace;

namespace ThreadExecutorNamespace{
	public class ThreadExecutor {
		
		// attributes
		ThreadsPool threadpool;
		int port;

		public ThreadExecutor() {}

		public ThreadExecutor(int p)
		{
			port = p;
			// If a pool already exists in the process, p is ignored here, and this object shares
			// that pool and its port.
			threadpool = Factory_ThreadPool.New(port);
		}

		public void StoreNewMessage (Message msg)
		{
			threadpool.StoreMessage(msg);
		} // StoreNewMessage
		
		public void RetractGraceful (Message msg)
		{
			threadpool.retractgraceful(msg);
		}

		public void DeactivateRequest (Message msg)
		{
			threadpool.deactivaterequest(msg);
		}

		public bool hasPendingWork ()
		{
			return threadpool.hasPendingWork();
		}

		public void NextHopRequest (Message msg)
		{
			threadpool.nexthoprequest(msg);
		}
	} // class closing
}
