using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using CodeMotion;
using HPFServer;

namespace Example
{
	/// <summary>
	/// Pushes a Real that sums numbers.txt to the local node (port 9123) and prints what came back.
	/// </summary>
	public class Program
	{
		public static readonly string[] Files = { "Example.exe", "Example.pdb", "Example.exe.config", "numbers.txt" };

		/// <summary>
		/// A TCP channel on a free port, through which the node calls the container back.
		/// </summary>
		public static void RegisterChannel()
		{
			BinaryServerFormatterSinkProvider serverprovider = new BinaryServerFormatterSinkProvider();
			serverprovider.TypeFilterLevel = TypeFilterLevel.Full;
			Hashtable properties = new Hashtable();
			properties["port"] = 0;
			ChannelServices.RegisterChannel(new TcpChannel(properties, null, serverprovider), false);
		}

		/// <summary>
		/// This host's address as the node takes it: the last one of its host name.
		/// </summary>
		public static string MyAddress()
		{
			IPAddress[] addresses = Dns.GetHostByName(Dns.GetHostName()).AddressList;
			return addresses[addresses.Length-1].ToString();
		}

		public static void Main()
		{
			RegisterChannel();
			HPFServerClass hpfserver = (HPFServerClass)Activator.GetObject(typeof(HPFServerClass), "tcp://localhost:9123/HPFServerClass");
			UserInterface_HPFValue.IUser hpf = hpfserver.getHPFValue(MyAddress());
			Console.WriteLine("load value {0}", hpf.HPF());

			Real real = new Real();
			real.Numbers = Array.ConvertAll(File.ReadAllLines("numbers.txt"), int.Parse);
			Code code = new Code();
			code.setfilenames(Files);
			Container container = new Container(code, real);
			container.push(hpf);
			container.sync();
			hpfserver.Release(hpf);
			real = (Real)container.getRealObj();
			Console.WriteLine("sum {0} after {1} run(s) on {2}", real.Sum, real.Runs, real.Where);
		}
	}
}
