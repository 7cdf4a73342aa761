using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace NamingService
{	
	/// <summary>
	/// Summary description for Registry.
	/// </summary>
	public class Registry
	{
		private Hashtable registry = new Hashtable();

		[MethodImpl(MethodImplOptions.Synchronized)]	// registrations come by concurrent remote calls
		public void Add(string id, RegistryEntry entry)
		{//adds ID and its entry in the registry
			
			// A duplicate id is logged and the first entry is kept.
			if(registry.ContainsKey(id))
				Console.WriteLine("error: registry already contains proxy of classname {0}", id);
			else
				registry.Add(id, entry);
		}//end  of Registry.Add()

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void remove(string id)
		{//removes ID and its entry in the registry
			registry.Remove(id);
		}//end  of Registry.remove()

		/// <summary>
		/// Get returns null for an unknown id. Set replaces an entry without the duplicate check
		/// Add makes.
		/// </summary>
		public RegistryEntry this[string id]
		{
			//given the id , returns the corresponding entry
			get
			{
				return (RegistryEntry)registry[id];
			}
			set
			{
				registry[id] = value;
			}
		}//end  of Registry.indexer()

		public bool ContainsKey(string id)
		{//returns whether registry contains this key
			return registry.ContainsKey(id);
		}//end  of Registry.ContainsKey()

	}//end  of class Registry
}//end of namespace NamingService
