using System;
using System.Threading;
using PartialClassNamespace;
using SerializationNamespace;
using TriggerInterface;
using UserInterface_HPFValue;

namespace Example
{
	/// <summary>
	/// The object that is pushed: Trigger sums the numbers it carries on the node where it runs.
	/// </summary>
	[Serializable]
	public class Real : PReal, ITrigger
	{
		public int[] Numbers = new int[0];
		public long Sum;
		public int Runs;
		public string Where = "";	// the addresses of the nodes where Trigger ran
		public int DelayMs;		// how long Trigger works, so that a retraction or a connect finds it running
		public bool RemoteAccess;	// publish FrontEndReal while Trigger runs
		public bool Retracted;	// set by OnRetract
		public IUser NextHop;		// a load value to go on to after this run
		public string SaveAs;		// a file to save this object in after this run, deactivating it

		public void Trigger()
		{
			if(RemoteAccess)
				RegisterForRemoteAccess();
			Thread.Sleep(DelayMs);
			foreach(int n in Numbers)
				Sum += n;
			Runs++;
			Where += Program.MyAddress() + " ";
			if(RemoteAccess)
				UnRegisterForRemoteAccess();
			if(NextHop != null)
			{
				IUser hop = NextHop;
				NextHop = null;
				push(hop);
			}
			if(SaveAs != null)
			{
				string file = SaveAs;
				SaveAs = null;
				Serializer.SerializeAndDeactivate(file, this);
			}
		}

		public void OnRetract()
		{
			Retracted = true;
		}
	}
}
