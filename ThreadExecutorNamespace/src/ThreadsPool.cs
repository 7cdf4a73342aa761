/*
 * Takes incoming messages into InBuffer and, on its own reading thread, wraps each in a
 * TriggerHandler that runs on a separate thread and is recorded in handlertable under its message.
 * The reader blocks on InLock while the buffer is empty, and StoreMessage pulses it. Later
 * requests find the handler by the same message key. Entries are removed by the handler or by
 * ForReturning once the object is deactivated, moves on or is sent back.
 */
namespace ThreadExecutorNamespace{
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using TriggerInterface;
using MessageDefinition;
using LinkListNameSpace;

	public class ThreadsPool {

		// attributes
		LinkList InBuffer = new LinkList();
		object InLock = new object();
		HandlerInfoTable handlertable = new HandlerInfoTable();
		int port;
		bool waitingforpulse = false;

		public ThreadsPool() {}

		public ThreadsPool(int p)
		{
			port = p;
			Thread th1 = new Thread(new ThreadStart(InBufferThreadRoutine));
			th1.Start();
		}

		public void InBufferThreadRoutine()
		{				
			while(true) {
				// check for the message buffer
				TriggerHandler handler;
				Message msg;
				
				if(InBuffer.isEmpty()) {
					Console.WriteLine("waiting for pulse");
					waitingforpulse = true;
					Monitor.Enter(InLock);
					if(InBuffer.isEmpty())	// checked again under the lock, so that a pulse that came meanwhile is not missed
						Monitor.Wait(InLock);
					Monitor.Exit(InLock);
				} // if

				Console.WriteLine("about to read a message from buffer");
				msg = InBuffer.read();
				handler = new TriggerHandler(port);
				handler.SetMessage(msg);
				// The entry is added before Start, so a removal done on the handler's own thread
				// finds it.
				handlertable.Add(msg,handler);
				handler.Start();
			} // while
		}

		public void StoreMessage(Message msg)
		{
			InBuffer.write(msg);
			// No pulse is sent until the reader has waited once. The flag is never reset, so every
			// later store pulses.
			if(waitingforpulse) {
				Console.WriteLine("sending pulse");
				Monitor.Enter(InLock);
				Monitor.Pulse(InLock);
				Monitor.Exit(InLock);
			} // if
		} // StoreMessage

		public void retractgraceful(Message msg)
		{
			TriggerHandler handler = handlertable[msg];
			handler.Retract();
		} // retractgraceful

		public void deactivaterequest(Message msg)
		{
			TriggerHandler handler = handlertable[msg];
			handler.deactivate();
		} // deactivaterequest

		public void nexthoprequest(Message msg)
		{
			TriggerHandler handler = handlertable[msg];
			handler.NextHop(msg);
		} // nexthoprequest

		public bool hasPendingWork()
		{
			// True while unread messages remain or handlers are still listed. For example, an
			// empty buffer with two entries gives true.
			return !InBuffer.isEmpty() || handlertable.Count > 0;
		}

		public void RemoveHandler(Message msg)
		{
			handlertable.Remove(msg);
		}
		
	} // class closing
}
