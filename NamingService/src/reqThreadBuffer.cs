using System.Runtime.CompilerServices;

namespace NamingService
{
	/// <summary>
	/// Summary description for reqThreadBuffer.
	/// </summary>
	public class reqThreadBuffer
	{
		private reqThreadBufferNode startnode;
		public int total;     // Number of entries in the buffer

		public reqThreadBuffer()  
		{//Constructor, makes buffer empty
			makeEmpty();
		}//end of reqThreadBuffer.reqThreadBuffer()

		[MethodImpl(MethodImplOptions.Synchronized)]	// written by remote calls and read by a worker at once
		public void write(ReqRegistryEntry newRequest) 
		{//stores a request in buffer. Given entry in reqRegistry, creates a node and stores a reference of it in node.

			reqThreadBufferNode node;

			if(isEmpty())
			{
				node = new reqThreadBufferNode(newRequest);
				total++;
				startnode = node;
			}
			else
			{
				reqThreadBufferNode curnode;
				curnode = startnode;
				while(curnode.next != null) 
					curnode = curnode.next; // goto last node
				node = new reqThreadBufferNode(newRequest);
				curnode.next = node;
				total++;
			}

		} //end of reqThreadBuffer.write()

		[MethodImpl(MethodImplOptions.Synchronized)]
		public reqThreadBufferNode read(){
			// Returns the registry entry from the node and removes node from the buffer.
			if(isEmpty())
				return null;
			else
			{
				reqThreadBufferNode curnode = startnode;
				startnode = startnode.next;
				total--;
				return curnode;
			}
		}//end of reqThreadBuffer.read()

		public bool isEmpty() 
		{//returns whether the buffer is empty. If startnode = null, buffer is empty.

			if(startnode == null)
				return true;
			else 
				return false;
		}//end of reqThreadBuffer.isEmpty()

		public void makeEmpty()
		{//Makes the buffer empty by setting start node as zero
			startnode = null;
			total = 0; // 0 nodes in the buffer
		}//end of reqThreadBuffer.makeEmpty()

	}//end of class reqThreadBuffer

}//end of namespace NamingService
