/*
 * Keeps at most one Code per ObjID in a hashtable and hands it back on lookup.
 */
using System;
using ObjIdDefinition;
using CodeMotion;

//This class is the table for CodeInfo
namespace CodeMotionServer
{
	public class CodeInfoTable
	{
		private System.Collections.Hashtable codeinfotable = new System.Collections.Hashtable();
		
		public void AddCode( ObjID id , Code cd )
		{
			// A repeated id only prints a message, so the first Code stays stored.
			if (codeinfotable.ContainsKey(id))
				Console.WriteLine("code already exists for this id");
			else
				codeinfotable.Add( id , cd );
		}

		public Code getCode(ObjID id )
		{
			if(codeinfotable.ContainsKey(id))
				return (Code)(codeinfotable[id]) ;
			
			// Unknown ids yield null rather than throwing.
			return null;
		}
	}
}
