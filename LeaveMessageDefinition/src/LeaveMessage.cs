/*
 * Serializable message that carries a node set plus the address and id of the sending and
 * receiving peers, each held in a private field behind a get/set property with no checks.
 */
using NodeSetNameSpace;
using System;

    namespace LeaveMessageDefinition
    {
        /// <summary>
        /// It is the Message to notify peers about to leave 
        /// </summary>
        [Serializable]
        public class LeaveMessage
        {

            /// <summary>
            /// Stays null until assigned, since nothing here creates it.
            /// </summary>
            private setOfNodes nodeset;
            private string senderip;
           /// <summary>
           /// Ids default to zero when unset, so zero cannot be told apart from an unassigned id.
           /// </summary>
           private int senderid;
            private string receiverip;
            private int receiverid;

            public setOfNodes NodeSet
            {
                get { return nodeset; }
                set { nodeset = value; }
            }
            public string SenderIp
            {
                get { return senderip; }
                set { senderip = value; }
            }
            public int SenderId
            {
                get { return senderid; }
                set { senderid = value; }
            }
            public string Receiverip
            {
                get { return receiverip; }
                set { receiverip = value; }
            }
            public int ReceiverId
            {
                get { return receiverid; }
                set { receiverid = value; }
            }

        }
    }
