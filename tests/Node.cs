using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A node started from a copy of Join's output folder, in the test run's namespace or in one of its own
/// (scripts/netns.sh, on the bridge, 10.213.0.N); its output goes to out.txt in that folder.
/// </summary>
public class Node : IDisposable
{
	public static readonly string NodeDir = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("Join", "bin"));
	static readonly string NetNs = Path.Combine(NodeDir, "..", "..", "..", "..", "scripts", "netns.sh");
	public static readonly string MyAddress = Example.Program.MyAddress();
	public readonly string Dir;
	public readonly string Ip;
	readonly string ns;
	readonly Process process;

	static Node()
	{
		Example.Program.RegisterChannel();
	}

	/// <summary>Runs a program to its end, in folder dir if given; answers its output.</summary>
	public static string Run(string file, string args, string dir = "")
	{
		Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir });
		string output = p.StandardOutput.ReadToEnd().Trim();
		p.WaitForExit();
		return output;
	}

	/// <summary>n = 0: in the test run's own namespace; else in namespace arcN at 10.213.0.(n+1).</summary>
	public Node(int n, params string[] hosts)
	{
		Dir = Path.Combine(Path.GetTempPath(), "arcnode" + n + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Dir);
		foreach(string file in Directory.GetFiles(NodeDir))
			File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
		File.WriteAllLines(Path.Combine(Dir, "hosts"), hosts);
		string start = "bash -c 'exec mono Join.exe > out.txt 2>&1'";
		Ip = MyAddress;
		if(n > 0)
		{
			ns = "arc" + n;
			Ip = AddNamespace(n);
			start = "netns exec " + ns + " " + start;
		}
		ProcessStartInfo info = new ProcessStartInfo(n > 0 ? "ip" : "bash", n > 0 ? start : start.Substring(5)) { UseShellExecute = false, RedirectStandardInput = true, WorkingDirectory = Dir };
		info.EnvironmentVariables["MONO_IOMAP"] = "all";
		process = Process.Start(info);
		try
		{
			WaitFor("NamingService started", 60);
		}
		catch
		{
			Dispose();
			throw;
		}
	}

	/// <summary>Makes namespace arcN at 10.213.0.(n+1) afresh; answers that address.</summary>
	public static string AddNamespace(int n)
	{
		Run("bash", NetNs + " del arc" + n);
		return Run("bash", NetNs + " add arc" + n + " " + (n + 1));
	}

	public string Output
	{
		get { return File.Exists(Path.Combine(Dir, "out.txt")) ? File.ReadAllText(Path.Combine(Dir, "out.txt")) : ""; }
	}

	/// <summary>Waits until the node's output holds text, failing with that output after the timeout.</summary>
	public void WaitFor(string text, int seconds)
	{
		for(int i = 0; i < seconds * 10 && !Output.Contains(text); i++)
			Thread.Sleep(100);
		Assert.True(Output.Contains(text), "node " + Ip + " did not print '" + text + "':\n" + Output);
	}

	public T Service<T>(string name)
	{
		return (T)Activator.GetObject(typeof(T), "tcp://" + (ns == null ? "localhost" : Ip) + ":9123/" + name);
	}

	public void Enter()
	{
		process.StandardInput.WriteLine();
	}

	public bool Exits(int seconds)
	{
		return process.WaitForExit(seconds * 1000);
	}

	public void Kill()
	{
		if(!process.HasExited)
			process.Kill();
		process.WaitForExit();
	}

	public void Dispose()
	{
		Kill();
		if(ns != null)
			Run("bash", NetNs + " del " + ns);
		Directory.Delete(Dir, true);
	}
}
