namespace NamingService
{
	/// <summary>
	/// Summary description for reqThreadBufferNode.
	/// </summary>
	public class reqThreadBufferNode
	{		
		private ReqRegistryEntry request = null;  //A reference to registry entry
		/// <summary>
		/// Null marks the tail. A new node always starts unlinked, so whoever holds the buffer sets
		/// next to chain it.
		/// </summary>
		public reqThreadBufferNode next;   //A reference to the next node in the buffer

		/// <summary>
		/// The entry may be null, and RequestEntry can replace it later without touching the link.
		/// </summary>
		public reqThreadBufferNode(ReqRegistryEntry entry)
		{// Initialises the buffer node with the registry entry
			request = entry;
			next = null;
		}//end of reqThreadBuffer.reqThreadBuffer()

		public ReqRegistryEntry RequestEntry
		{
			get
			{
				return request;
			}//end of reqThreadBuffer.registryentry.get()
			set
			{
				request = value;
			}//end of reqThreadBuffer.registryentry.set()
		}//end of reqThreadBuffer.RequestEntry()


	}//end of class reqThreadBufferNode

}//end of namespace NamingService
