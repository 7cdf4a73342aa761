/*
 * Records object IDs registered for auto execution in a list without duplicates; add returns -1
 * for an ID already present, and delete returns 1 even when nothing was removed.
 */
using System;
using System.Collections;
using ObjIdDefinition;

namespace FTSService 
{
	
	public class AutoExecutionRegistry
	{
		/// <summary>
		/// ArrayList lookups use ObjID.Equals, so two IDs match only as that method defines
		/// equality.
		/// </summary>
		private ArrayList objectidlist = new ArrayList();
	
		public bool contains (ObjID id)
		{
			return objectidlist.Contains (id);
		}

		public int add(ObjID id)
		{
			if(objectidlist.Contains(id)) 
			{
				Console.WriteLine("objectidlist contains this id {0}",id.Id);
				return -1;
			}
			else
				objectidlist.Add(id);
			return 1;
		}

		public int delete(ObjID id)
		{
			if(objectidlist.Contains(id)) objectidlist.Remove(id);
			return 1;
		}
	}
}
