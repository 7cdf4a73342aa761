/*
 * Replays stored messages through a remoting proxy on the local machine: each message in the
 * message list is resent, then each auto-exec message is checked. Both setters must run before
 * ThreadRoutine, which enumerates the lists directly.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using MessageDefinition;


namespace ARCSystem
{
	/// <summary>
	/// Summary description for tocheckmarkednodes.
	/// </summary>
	public class tocheckmarkednodes
	{
		private int port=8099;
		private ArrayList autoexeclist;
		private ArrayList messagelist;
		IMarkNodes arcsys;

		public void setautoexeclist(ArrayList objs)
		{
			autoexeclist=objs;
		}

		public void setmessagelist(ArrayList mesgs)
		{
			messagelist=mesgs;
		}

		public void  ThreadRoutine()
		{
			Message msg=null;
			// activate the url for naming and connection
			string url="tcp://localhost:"+port+"/ARCSystemClass";
			// The proxy is made without contacting the server, so a missing server fails only at
			// the first call below.
			arcsys=(IMarkNodes)	Activator.GetObject(typeof(IMarkNodes),url);
			
			
			IEnumerator enummsg=messagelist.GetEnumerator();
			while (enummsg.MoveNext())
			{
				msg=(Message)enummsg.Current;
				arcsys.resend(msg);
				
			}

			IEnumerator enumexeclist=autoexeclist.GetEnumerator();

			while(enumexeclist.MoveNext())
			{
				msg=(Message)enumexeclist.Current;
				
				arcsys.checkforAutoExec(msg);
			}
		}
	}
}
