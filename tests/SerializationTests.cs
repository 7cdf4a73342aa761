/*
 * Round-trips a Real through a temp file, checks that writing into a folder that does not exist
 * answers -1 and prints the exception name, and follows a container's object through being saved
 * on a node and activated again from that file.
 */
using System;
using System.IO;
using Example;
using SerializationNamespace;
using Xunit;

public class SerializationTests
{
	[Fact]
	public void SerializedObjectComesBackWithItsState()
	{
		string file = Path.GetTempFileName();
		Real real = new Real();
		real.Numbers = new int[] { 1, 2 };
		real.Sum = 3;
		Assert.Equal(1, Serializer.Serialize(file, real));
		Real back = (Real)Serializer.deserialize(file);
		// The file is deleted before the asserts, so a failing assert leaves no temp file behind.
		File.Delete(file);
		Assert.Equal(new int[] { 1, 2 }, back.Numbers);
		Assert.Equal(3, back.Sum);
	}

	[Fact]
	public void SerializeToAFileThatCannotBeWrittenAnswersMinusOne()
	{
		int result = 0;
		string output = RuleTests.OutputOf(() => result = Serializer.Serialize(Path.Combine(Path.GetTempPath(), "no-such-folder", "real.bin"), new Real()));
		Assert.Equal(-1, result);
		Assert.Contains("DirectoryNotFoundException", output);
	}

	[Fact]
	public void DeactivatedObjectIsSavedAndRunsAgainWhenActivated()
	{
		using(Node node = new Node(0))
		{
			string file = Path.Combine(node.Dir, "saved.bin");
			Container container = ExampleTests.NewContainer(new int[] { 2, 2 }, 500);
			((Real)container.getRealObj()).SaveAs = file;
			container.push(ExampleTests.LoadValue(node, node.Ip));
			node.WaitFor("type = 6", 10);
			System.Threading.Thread.Sleep(500);
			Assert.DoesNotContain("above returning", node.Output);
			Assert.True(container.isRemote);
			// The saved copy records one run; after activation and sync the object shows two runs
			// and a sum of 8.
			Assert.Equal(1, ((Real)Serializer.deserialize(file)).Runs);
			Serializer.deSerializeAndActivate(file);
			container.sync();
			Real real = (Real)container.getRealObj();
			Assert.Equal(2, real.Runs);
			Assert.Equal(8, real.Sum);
		}
	}
}
