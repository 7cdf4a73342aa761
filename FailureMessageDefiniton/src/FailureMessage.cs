/*
 * Holds a serializable failure message with an originator object, a node set object and an integer
 * version, each exposed through a plain get/set property.
 */
using System;
namespace FailureMessageDefiniton
{
    [Serializable()]
    public class FailureMessage
    {
        private Object originator;
        /// <summary>
        /// Backed by the Nodeset field declared at the end of the class.
        /// </summary>
        public Object NodeSet
        {
            get { return Nodeset; }
            set { Nodeset = value; }
        }
        public Object Originator
        {
            get { return originator; }
            set { originator = value; }
        }
        /// <summary>
        /// Starts at zero until a caller sets MessageVersion.
        /// </summary>
        private int Messageversion = 0;
        public int MessageVersion {
            get{return Messageversion;}
            set{Messageversion = value;}
        }
        private Object Nodeset;
    }
}
