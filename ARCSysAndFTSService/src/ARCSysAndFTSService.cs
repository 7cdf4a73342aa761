/*
 * Two serializable data holders each carry an ObjIdDefinition.ObjID, one paired with a resend flag
 * and the other with a value of any type.
 */
using System;

namespace ARCSysAndFTSService
{
    [Serializable]
    public class forMarking
    {
        /// <summary>
        /// Defaults to false, so a new instance does not ask for a resend until needResend is set.
        /// </summary>
        private bool resend = false;
        private ObjIdDefinition.ObjID objid;

        public bool needResend { get { return resend; } set { resend = value; } }
        public ObjIdDefinition.ObjID ObjId { get { return objid; } set { objid = value; } }
    }


    [Serializable]
    public class ResendMessage
    {
        private ObjIdDefinition.ObjID objid;
        /// <summary>
        /// Typed as object, so serializing an instance also needs whatever value it holds to be
        /// serializable.
        /// </summary>
        private object hpfvalue;

        public ObjIdDefinition.ObjID ObjId { get { return objid; } set { objid = value; } }
        public object hpfValue { get { return hpfvalue; } set { hpfvalue = value;} }    
    }
}
