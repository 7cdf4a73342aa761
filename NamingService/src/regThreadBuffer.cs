using System.Runtime.CompilerServices;

namespace NamingService
{
	/// <summary>
	/// Summary description for regThreadBuffer.
	/// </summary>
	public class regThreadBuffer
	{
		private regThreadBufferNode startnode;
		public int total;     // Number of entries in the buffer

		public regThreadBuffer()  
		{//Constructor, makes buffer empty
			makeEmpty();
		}//end of regThreadBuffer.regThreadBuffer()

		[MethodImpl(MethodImplOptions.Synchronized)]	// written by remote calls and read by a worker at once
		public void write(RegistryEntry newRegistryEntry) 
		{//Stores a request in buffer. Given entry in registry, creates a node and stores a reference of it in node.

			regThreadBufferNode node;

			if(isEmpty())
			{
				node = new regThreadBufferNode(newRegistryEntry);
				total++;
				startnode = node;
			}
			else
			{
				regThreadBufferNode curnode;
				curnode = startnode;
				while(curnode.next != null) 
					curnode = curnode.next; // goto last node
				node = new regThreadBufferNode(newRegistryEntry);
				curnode.next = node;
				total++;
			}

		} //end of regThreadBuffer.write()

		[MethodImpl(MethodImplOptions.Synchronized)]
		public regThreadBufferNode read(){
			// Returns the registry entry from the node and removes node from the buffer.
			if(isEmpty())
				return null;
			else
			{
				regThreadBufferNode curnode = startnode;
				startnode = startnode.next;
				total--;
				return curnode;
			}
		}//end of regThreadBuffer.read()

		public bool isEmpty() 
		{//returns whether the buffer is empty. If startnode = null, buffer is empty.

			if(startnode == null)
				return true;
			else 
				return false;
		}//end of regThreadBuffer.isEmpty()

		public void makeEmpty()
		{//Makes the buffer empty by setting start node as zero
			startnode = null;
			total = 0; // 0 nodes in the buffer
		}//end of regThreadBuffer.makeEmpty()

	}//end of class regThreadBuffer

}//end of namespace NamingService
