/*
 * Maps each running Message to the TriggerHandler executing it, so that later retract, deactivate
 * and next-hop requests for that message reach the same handler. Add and Remove are synchronized
 * on the instance, while the indexer, Count and ContainsKey are not. A duplicate Add keeps the
 * first handler and only logs, and removing an absent key also only logs.
 */
namespace ThreadExecutorNamespace{

	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using MessageDefinition;

	public class HandlerInfoTable {

		private Hashtable handlerinfotable = new Hashtable();

		[MethodImpl(MethodImplOptions.Synchronized)]	// added to by the buffer thread while handlers remove themselves
		public void Add(Message message,TriggerHandler handler)
		{
			if(handlerinfotable.ContainsKey(message)) {
				
				Console.WriteLine("message already exists");
			} // if
			else
				handlerinfotable.Add(message,handler);

		} // Add

		public TriggerHandler this[Message message]
		{
			get	{
				// A message missing from the table yields null, because Hashtable returns null for
				// an unknown key.
				return (TriggerHandler)handlerinfotable[message];
			}
			set	{
				handlerinfotable[message] = value;
			}

		} // this

		public int Count
		{
			get	{
				return handlerinfotable.Count;
			}
		}

		public bool ContainsKey(Message message)
		{
			return handlerinfotable.ContainsKey(message);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Remove(Message message)
		{
			if(handlerinfotable.ContainsKey(message)) {
				handlerinfotable.Remove(message);
			} // if
			else {
				Console.WriteLine("error: key not found inside handlerinfotable");
			}
	
		} // Remove
	} // class closing
}
