/*
 * Unit tests of lock granting, a bounded value vector, an object table, message equality and a
 * packing check, each object built directly. NewMessage wraps a Real holding a given sum with an
 * object id and push number, so tests can tell versions apart by Sum. OutputOf captures console
 * output here and in SerializationTests.
 */
using System;
using System.Collections;
using System.IO;
using CodeMotion;
using Example;
using HPFServer;
using MessageDefinition;
using ObjectServer;
using ObjIdDefinition;
using Xunit;

public class RuleTests
{
	static Message NewMessage(int id, int pushNo, int sum)
	{
		Real real = new Real();
		real.Sum = sum;
		Message msg = new Message();
		msg.load_object(real);
		ObjID objid = new ObjID();
		objid.Id = id;
		msg.load_objid(objid);
		msg.load_pushNumber(pushNo);
		return msg;
	}

	[Fact]
	public void LocksAreGrantedLowestFirstUntilNoneIsFreeAndReleasedSlotsAreReused()
	{
		// With two slots, grants go 0 then 1, then -1 once none is free; releasing slot 0 makes it
		// the next grant.
		LockGranter granter = new LockGranter(2);
		Assert.Equal(0, granter.GrantLock());
		Assert.Equal(1, granter.GrantLock());
		Assert.False(granter.isLockAvailable());
		Assert.Equal(-1, granter.GrantLock());
		granter.ReleaseLock(0);
		Assert.True(granter.isLockAvailable());
		Assert.Equal(0, granter.GrantLock());
	}

	[Fact]
	public void HPFVectorKeepsAndReportsAtMostItsSize()
	{
		HPFVector vector = new HPFVector(1);
		HPFValue first = new HPFValue();
		vector.addHPFValue(first);
		vector.addHPFValue(new HPFValue());
		Assert.Same(first, vector.getHPFValue(0));
		Assert.Equal(1, vector.SizeOfHPFVector());
	}

	[Fact]
	public void ObjectTableKeepsOneVersionPerPushNumberAndHandsItOutOnce()
	{
		ObjectTable table = new ObjectTable();
		// Two adds share id 10 and push 20, and the second (Sum 2) is expected to be kept; a
		// second getObject for the same pair answers null.
		table.Add(NewMessage(10, 20, 1));
		table.Add(NewMessage(10, 20, 2));
		table.Add(NewMessage(10, 30, 3));
		ObjID id = new ObjID();
		id.Id = 10;
		Assert.Equal(2, ((Real)table.getObject(id, 20)).Sum);
		Assert.Null(table.getObject(id, 20));
		Assert.Equal(3, ((Real)table.getObject(id, 30)).Sum);
	}

	[Fact]
	public void MessagesAreEqualByObjectIdAndPushNumberAlone()
	{
		Message message = NewMessage(10, 20, 1);
		Message other = NewMessage(10, 20, 2);
		other.load_type(3);
		Assert.True(message.Equals(other));
		Assert.Equal(message.GetHashCode(), other.GetHashCode());
		Assert.False(message.Equals(NewMessage(10, 30, 1)));
		Assert.False(message.Equals(NewMessage(20, 20, 1)));
		Assert.False(message.Equals("not a message"));
		// A message without an object id equals no other message, yet it still finds itself as a
		// Hashtable key.
		Message unnamed = new Message();
		unnamed.load_object(new Real());
		Assert.False(message.Equals(unnamed));
		Assert.False(unnamed.Equals(message));
		Assert.True(new Hashtable { { unnamed, 1 } }.ContainsKey(unnamed));
	}

	/// <summary>Runs action; answers what it wrote to the console.</summary>
	public static string OutputOf(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Restoring the old writer in finally sends console output back to it even when action
			// throws.
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void PackNamesAFileThatDoesNotExist()
	{
		Code code = new Code();
		code.setfilenames(new string[] { "Example.exe", "missing.dll", "Example.pdb", "numbers.txt" });
		Assert.Contains("missing.dll does not exist!", OutputOf(code.pack));
	}
}
