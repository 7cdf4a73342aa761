using System;
using CodeMotion;
using ObjIdDefinition ;

namespace CodeMotionServer
{
	public class CodeMotionServerClass : MarshalByRefObject
	{

		private string HostDir;
		
		private CodeInfoTable codeInfoTable=new CodeInfoTable();

		public CodeMotionServerClass()
		{

		}

		public CodeMotionServerClass(String HD )
		{
			HostDir=HD ;
		}
		

		public void catchfile( ObjID id , Code code )
		{
			codeInfoTable.AddCode(id, code); 
			     // add the id,code to the CodeHashtable
			code.setHostDir(HostDir);
			     // set the Hostdidr of this code to the Host dir on server
			code.unpack();
			     // mark it unpacked.
			code.Copy();
			     // physically copy it to the host dir.
			
		}

		public void LocalCopy( ObjID id , Code code )
		{
			codeInfoTable.AddCode(id, code); 
			     // add the id,code to the CodeHashtable
			code.unpack();
			     // mark it unpacked.
			code.Copy();
			     // physically copy it to the host dir.
			
		}
		
	
		public Code getCode(ObjID id)
		{
			return codeInfoTable.getCode(id);
			
		}

		public void setLockValue( ObjID id ,int lockvalue )
		{
		
			codeInfoTable.getCode(id).setLockValue( lockvalue );
		}
		
		//this is to allow server to live forever.
		//Invoked to obtain an ISponsor interface reference for the object. 
		public override Object InitializeLifetimeService()
		{
			return null;
		}
        }
}
