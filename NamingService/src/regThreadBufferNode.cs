namespace NamingService
{
	/// <summary>
	/// Summary description for regThreadBufferNode.
	/// </summary>
	public class regThreadBufferNode
	{		
		private RegistryEntry registryentry = null; //Reference to registry entry
		/// <summary>
		/// Null marks the last node. Public so the buffer can relink nodes directly without going
		/// through a property.
		/// </summary>
		public regThreadBufferNode next;// Reference to the next node in the buffer

		/// <summary>
		/// The node always starts unlinked; the entry may be null and can be swapped later through
		/// registryEntry.
		/// </summary>
		public regThreadBufferNode(RegistryEntry entry)
		{// Initialises the buffer node with the registry entry
			registryentry = entry;
			next = null;
		}//end of regThreadBuffer.regThreadBuffer()

		public RegistryEntry registryEntry
		{
			get
			{
				return registryentry;
			}//end of regThreadBuffer.registryentry.get()
			set
			{
				registryentry = value;
			}//end of regThreadBuffer.registryentry.set()
		}//end of regThreadBuffer.registryEntry()

	}//end of class regThreadBufferNode

}//end of namespace NamingService
