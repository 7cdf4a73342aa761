/*
 * Keeps a list of object IDs without duplicates, in which a repeat add returns -1 with a console
 * note and delete returns 1 whether or not the ID was present.
 */
using System;
using System.Collections;
using ObjIdDefinition;


namespace AutoExecutorNamespace
{
 public class RegisteredObjects
   {
     private ArrayList objectidlist=new ArrayList();

     public bool contains (ObjID id)
     {
       // ArrayList.Contains compares entries with Equals.
       return objectidlist.Contains(id);
     }

     public int add (ObjID id)
     {
       if (objectidlist.Contains(id))
	{
	  Console.WriteLine ("objectidlist contains this id {0}", id.Id);
	  return -1;
	}
      else
	{
	  objectidlist.Add(id);
	  return 1;
	}
     }

     public int delete (ObjID id)
     {
       if (objectidlist.Contains(id))
	 objectidlist.Remove(id);
       return 1;
     }
   }
}
