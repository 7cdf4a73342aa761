using System.Runtime.CompilerServices;

namespace NamingService
{
	/// <summary>
	/// Summary description for RequestRegistry.
	/// </summary>
	public class RequestRegistry
	{
		private System.Collections.Hashtable reqregistry = new System.Collections.Hashtable();

		[MethodImpl(MethodImplOptions.Synchronized)]	// requests come by remote calls while a worker reads them
		public void Add(string id, ReqRegistryEntry newrequest)
		{	//add a ReqRegistryEntry into our appropriate data structure to be stored
			if(reqregistry.ContainsKey(id))
			{
				//if already a request then add another.
				System.Collections.ArrayList reqlist = (System.Collections.ArrayList)reqregistry[id];
				reqlist.Add(newrequest);
			}
			else
			{
				System.Collections.ArrayList reqlist = new System.Collections.ArrayList();
				reqlist.Add(newrequest);
				reqregistry.Add(id, reqlist);
			}
		}// end of RequestRegistry.Add()

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void remove(string id, object obj)
		{//remove a particular request
			if(reqregistry.ContainsKey(id))
			{
				System.Collections.ArrayList reqlist = (System.Collections.ArrayList)reqregistry[id];
				reqlist.Remove(obj);
			}
		}//end  of RequestRegistry.remove()

		public System.Collections.ArrayList this[string id]
		{
			// a copy, which the caller may walk while requests are added and removed
			[MethodImpl(MethodImplOptions.Synchronized)]
			get
			{
				System.Collections.ArrayList reqlist = (System.Collections.ArrayList)reqregistry[id];
				return reqlist == null ? null : (System.Collections.ArrayList)reqlist.Clone();
			}
			set
			{
				reqregistry[id] = value;
			}
		}//en of RequestRegistry.indexer()
	}//end of class RequestRegistry

}//end of  namespace NamingService
