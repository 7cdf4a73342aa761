using System;
using RealObjInterface_Proxy;

namespace Example
{
	/// <summary>
	/// Published as "Example.Real" on the node where a Real runs (PReal.RegisterForRemoteAccess).
	/// </summary>
	public class FrontEndReal : MarshalByRefObject, IReal
	{
		Real real;

		public void setRealObj(object obj)
		{
			real = (Real)obj;
		}

		public int[] Numbers()
		{
			return real.Numbers;
		}
	}
}
