using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using ARCSystemInterface_ObjectServer;
using ARCObjectInterface_ObjectServer;
using MessageDefinition;
using ObjIdDefinition;
using TriggerInterface;


namespace ObjectServer {
	// This class needs to store and retrieve the objects (having additional help).
	// We will use a hashtable logically mapped as:
	// key = object address (ObjID)
	// value = ArrayList of Message objects
	// Given the key, the arraylist contains each version of the message (push number
	// from object)

	//ObjectServer class inherits from MarshalByRefObject. This class needs to be instantiated
	// as a SingleCall SAO. We will serialize the objid and extract-store into the hashtable.
	// We will use a different method to retrieve objects in order to make this class
	// implement multiple remote interfaces (IARCObject and IARCSystem).
	
	public class ObjectServerClass: MarshalByRefObject, IARCObject, IARCSystem {	 
		private ObjectTable objectTable = new ObjectTable();

		public int store_object(Message msg) {
			Console.WriteLine("storing object");
			objectTable.Add(msg);
			// Always reports success; Add returns nothing to check.
			return 1;
		} // of store_object

		public TriggerInterface.ITrigger load_object(ObjIdDefinition.ObjID objid, int pushnumber) {
			TriggerInterface.ITrigger t = objectTable.getObject(objid, pushnumber);
			// Null means the ObjID is unknown, the push number is absent, or that version was
			// already loaded.
			if (t == null) Console.WriteLine("error: object table returned null : object server");
			return t;
		} // of load_object

		/// <summary>
		/// A null lease never expires, so the remoting runtime does not reclaim this object.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		} // of InitializeLifetimeService
	} // of ObjectServerClass class

	// Here, we maintain the object hash table.
	// objecttable is indexed by obj_id, and storedin an array list because
	// there are multiple versions of the object.

	public class ObjectTable {
		// Here is the hash table to store objects
		private System.Collections.Hashtable objecttable = new System.Collections.Hashtable();

		// Add takes a message and extracts the objectID. This is used as the key for
		// the hash table. An object already maintains a push number, which is
		// also stored in the message. If the objID is similar, but the pushnumber is
		// different, we will replace the object with a later version of it.

		// Future note (defered to shell demonstration): There is an important consistancy
		// issue here. There is no easy way to "LCA" objects. To say to proceed normally
		// if the pushnumber is greater than the top one, but queues otherwise is overconstrained.
		// However, we will leave it as this for this demonstration. The correct way is to
		// create a new version mapping that supports multiple objects concurrently.
		public void Add(Message msg) {
			ObjID id = msg.extract_objid();
			
			bool foundObject = false;

			// Key matching relies on ObjID's Equals and GetHashCode.
			if (objecttable.ContainsKey(id)) {
				// There are already versions of this object. Get the array list
				// and see if the push number is different.
				System.Collections.ArrayList al = (System.Collections.ArrayList)objecttable[id];
				System.Collections.IEnumerator mi = al.GetEnumerator();
				Message m = null;
				// MoveNext runs before the flag check, but m is only reassigned inside the body,
				// so after a match m still holds the matching message.
				while (mi.MoveNext() && (foundObject == false)) {
					m = (Message)mi.Current;
					if (m.extract_pushNumber() == msg.extract_pushNumber()) foundObject = true;
				} // of while
				if (foundObject == false) {
					Console.WriteLine("adding message {0}", msg.extract_objid().Id);
					al.Add(msg);
				} else {
					Console.WriteLine("replacing message {0}", msg.extract_objid().Id);
					// The removal happens after enumeration has finished, so it does not
					// invalidate the enumerator; the replacement goes to the end of the list.
					al.Remove(m);
					al.Add(msg);
				}
			} else { // The objID was not found. Create a new entry.
				System.Collections.ArrayList al = new System.Collections.ArrayList();
				al.Add(msg);
				// Each list holds at most one message per push number, because Add replaces any
				// message with an equal one.
				objecttable.Add(id, al);
			} // if objecttable.containskey
		} // of Add

		// We are updating an array list and removing resolved objects;
		// the push number selects the correct version of the object.
		public ITrigger getObject(ObjID id, int pushnumber) {
			System.Collections.IEnumerator mi = null;
			System.Collections.ArrayList al = null;
			Message m = null;
			ITrigger ret = null;
			bool foundObject = false;
			if (objecttable.ContainsKey(id)) {
				al = (System.Collections.ArrayList)objecttable[id];
				mi = al.GetEnumerator();
				while (mi.MoveNext() && (foundObject == false)) {
					m = (Message)mi.Current;
					if (m.extract_pushNumber() == pushnumber) foundObject = true;
				} // of while (mi...
				if (foundObject == true) {
					ret = (ITrigger)(m.extract_object());
					// Loading consumes the version, so a second load of the same push number
					// returns null unless it was stored again.
					al.Remove(m);
				} else Console.WriteLine("message not found: object server");
			} else {
				Console.WriteLine("object not found : object server");
			} // of if (objecttable...
			return ret;
		} // of getObject
	} // of ObjectTable class
} // of namespace
