using System.Runtime.CompilerServices;
using MessageDefinition;
namespace LinkListNameSpace
{
    //*************************+*************************+*************************
    //*************************LinkList frame*************************
    //*************************+*************************+*************************
    public class LinkList //Whole LinkList Frame
    {
        /// <summary>
        /// Only the head is kept, so write walks the whole chain to find the last node; each append
        /// costs time in proportion to the number of waiting messages.
        /// </summary>
        private LinkListNode startnode; //start node in Linklist
        /// <summary>
        /// Public and changed only by write, read and makeEmpty; outside code that sets it puts it
        /// out of step with the nodes.
        /// </summary>
        public int total; //total LinkList node   
        public LinkList() { makeEmpty(); } //Constructure LinkList
        [MethodImpl(MethodImplOptions.Synchronized)] // remote calls write while a buffer thread reads
        public void write(Message msg) //Create new msg node at end in Linklist
        {
            LinkListNode node, curnode;
            if (isEmpty())
            {
                node = new LinkListNode(msg);
                total++;
                startnode = node;
            }
            else
            {
                curnode = startnode;
                while (curnode.next != null)
                {
                    curnode = curnode.next;
                }
                node = new LinkListNode(msg);
                curnode.next = node;
                total++;
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Message read() //Receive first mesg in Linklist
        {
            // An empty queue gives null rather than throwing, so callers must check for null.
            if (isEmpty()) return null;
            else
            {
                Message out_msg = startnode.mesg;
                // Dropping the head unlinks the old node; once the last node is taken, startnode
                // becomes null and isEmpty turns true.
                startnode = startnode.next;
                total--;
                return out_msg;
            }
        }
        public bool isEmpty() //Check Linklist is empty or not
        {
            return (startnode == null);
        }
        public void makeEmpty() //Empty the Linklist
        {
            // Clearing the head releases the whole chain at once, with no walk over the nodes.
            startnode = null;
            total = 0;
        }
    }      

    //*************************+*************************+*************************
    //*************************LinkListNode frame (each node in one frame)*************************
    //*************************+*************************+*************************
    public class LinkListNode //LinkListNode Frame
    {
        public Message mesg;
        public LinkListNode next;
        public LinkListNode(Message msg) //LinkListNode Constructure LinkListNode(Message msg)
        {
            mesg = msg;
            next = null;
        }
    }
}
