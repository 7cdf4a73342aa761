/*
 * Carries a set of nodes together with the address and numeric id of a sender and of a receiver;
 * every property reads or writes its backing field directly, with no validation, so null strings,
 * a null node set and any integer id pass through unchanged.
 */
using NodeSetNameSpace;
using System;

namespace JoinMessageDefinition
{
    /// <summary>
    /// Formatters that honour this attribute also need every field type, including setOfNodes, to
    /// be serializable before an instance can be written out.
    /// </summary>
    [Serializable]
    public class JoinMessage
    {
        /// <summary>
        /// Stays at its default until NodeSet is assigned; nothing here sets an initial value.
        /// </summary>
        private setOfNodes nodeset;
        private string senderip;
        private int senderid;

        /// <summary>
        /// Receiver address and id, held in the same shape as the sender pair above.
        /// </summary>
        private string receiverip;
        private int receiverid;

        public setOfNodes NodeSet
        {
            get
            {
                return nodeset;
            }
            set
            {
                nodeset = value;
            }
        }
        public string SenderIp
        {
            get
            {
                return senderip;
            }
            set
            {
                senderip = value;
            }
        }
        public int SenderId
        {
            get
            {
                return senderid;
            }
            set
            {
                senderid = value;
            }
        }
        public string Receiverip
        {
            get
            {
                return receiverip;
            }
            set
            {
                receiverip = value;
            }
        }
        public int ReceiverId
        {
            get
            {
                return receiverid;
            }
            set
            {
                receiverid = value;
            }
        }
    }
}
