using System;
using CodeMotion;
using PartialClassNamespace;
using TriggerInterface;

namespace Example
{
	/// <summary>
	/// Holds the application's Real and gets it back from the node when it returns.
	/// </summary>
	public class Container : PContainer
	{
		Real real;
		int pushNumber = -1;
		object proxy;

		public Container(Code code, Real r) : base(code)
		{
			real = r;
		}

		public override void setRealObj(ITrigger o, int pushnum)
		{
			real = (Real)o;
			pushNumber = pushnum;
		}

		public override Object getRealObj()
		{
			return real;
		}

		public override void setProxyObj(Object obj)
		{
			proxy = obj;
		}

		public override int returnPushNumber()
		{
			return pushNumber;
		}

		public FrontEndReal Proxy
		{
			get { return (FrontEndReal)proxy; }
		}
	}
}
