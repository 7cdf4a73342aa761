using System;

using ObjectInfoInterface;
using ObjIdDefinition;

namespace MessageDefinition
{
	/// <summary>
	/// Serializable so a message can cross node boundaries whole; whatever is stored by load_object
	/// must itself be serializable.
	/// </summary>
	[Serializable]
		public class Message: IMessage
	{
		/// <summary>
		/// Every accessor except extract_object casts this to IObjectInfo, so load_object must come
		/// first with such an object or they throw.
		/// </summary>
		private object arcobj=null;
		/// <summary>
		/// Stays -1 until load_type is called.
		/// </summary>
		private int typeOfmessage=-1;

		// method that accesses the originator ip of the object info type
		public string extract_originatorIp()
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			return objInfo.OriginatorIP;
		}

		// method that loads the originator ip of the object info type
		public void load_originatorIp(string ip)
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			objInfo.OriginatorIP=ip;
		}

		// method that accesses the hpf value of the object info type
		public object extract_HpfValue()
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			return objInfo.HPFValue;
		}

		// method that loads the hpf value of the object info type
		public void load_HpfValue(object hpf)
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			objInfo.HPFValue=hpf;
		}

		// method that loads the arc object 
		public int load_object( object o )
		{
			arcobj = o;
			return 1;
		}

		// method that extracts the arc object
		public object extract_object( )
		{
			return arcobj;
		}

		// method that loads the objid		
		public int load_objid(ObjID id)
		{
			// The identifier is written into the wrapped object, so every holder of that object
			// sees it.
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			objInfo.ObjId=id; 
			return 1;
		}

		// method that extracts the objid
		public ObjID extract_objid()
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			if(objInfo.ObjId==null)
				Console.WriteLine("returning null: extract objid message");
			else
				Console.WriteLine("not returning null: extract objid message");
			return objInfo.ObjId;
		}

		// method that extracts the push number 
		public int extract_pushNumber()
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			return objInfo.PushNo; 
		}

		// method that extracts the message type 
		public int extract_type()
		{
			return typeOfmessage;
		}

		// method that loads the type of  message 
		public void load_type(int t)
		{	
			typeOfmessage=t;
		}

		// method that loads the push number into the message		 	
		public void load_pushNumber(int n )
		{
			IObjectInfo objInfo=(IObjectInfo)arcobj;
			objInfo.PushNo=n; 
		}

		public void print()
		{
			Console.WriteLine("method in the message class");
		}

		// overriding the equals and the hashcode 
		public override bool Equals(Object o)
		{
			// A non-Message or null argument is simply unequal rather than an error.
			Message m1=o as Message; 
			if(m1==null)
				return false;
			ObjID objId1=extract_objid();
			int pushno1 = extract_pushNumber(); 
			ObjID objId2 =  m1.extract_objid();
			int pushno2 = m1.extract_pushNumber();
			
			// Only the Id and the push count are compared; sender, value and message type are
			// ignored. Two messages with no Id yet compare by push count alone.
			if(!Object.Equals(objId1, objId2) || pushno1 != pushno2)
				return false;
			else
				return true; 
		}

		/// <summary>
		/// Uses the Id alone (0 while there is none), which stays consistent with Equals since equal
		/// messages share an Id.
		/// </summary>
		public override int GetHashCode()
		{
			ObjID o=null;
			o=extract_objid();
			return o == null ? 0 : o.Id ;
		}
	}

}
