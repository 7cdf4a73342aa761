using System;
using System.Threading;
namespace PortMapper
{
    public class PortFinder : MarshalByRefObject
    {    private int port = 9100;
        private int sendproperport()
        {
            // Hands out the current value first: 9100, then 9101, one port a call also when calls overlap.
            return Interlocked.Increment(ref port) - 1;
        }

        public int getPortNumber()
        {
            return sendproperport();
        }

        /// <summary>
        /// Returning null gives an infinite lease, so the counter survives as long as the host.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
