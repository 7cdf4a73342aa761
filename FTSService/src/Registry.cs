using System;
using System.Collections;
using ObjIdDefinition;

namespace FTSService
{	
	// semantics are for now only for resends. 
	public class semantics
	{
		private int resend=1;
		private int timeout = -1;
		public int Resend
		{
			get
			{
				return resend;
			}
			set
			{
				resend = value;
			}
		}
		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				timeout = value;
			}
		}
		
	}
	public class Registry
	{
		// to store which objid, and semantics_with which it wants to get resend feature
		// other than defaults, has to contact FTSService
		private Hashtable registry = new Hashtable();

		// local object to handle each request
		private semantics sem;
		
		public void Add (ObjID objid, int resend_times)
		{
			sem = new semantics();
			sem.Resend = resend_times;
			
			// replace if object already exists, old request overwritten
			if (registry.Contains(objid))
			{
				registry[objid] = sem;
			}
			else
			{
				registry.Add(objid,sem);
			}
		}
		public bool Contains (ObjID id)
		{
			return (registry.Contains(id));
		}
		public int HowManytimesResend (ObjID id)
		{
			return ((semantics) registry[id]).Resend;
		}
		public void decrementTimesResend (ObjID id)
		{
			((semantics) registry[id]).Resend -= 1;
		}
	}
}
