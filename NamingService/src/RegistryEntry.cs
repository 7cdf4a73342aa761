namespace NamingService
{
	/// <summary>
	/// Summary description for RegistryEntry.
	/// </summary>
	public class RegistryEntry
	{
		private string classname;
		/// <summary>
		/// Null until Obj is set; the setter takes any object or null and never checks it against
		/// ClassName.
		/// </summary>
		private object obj = null;
		public string ClassName
		{
			get
			{
				return classname;
			}
			set
			{
				this.classname = value;
			}
		}

		//Can be actual object or proxy
		public object Obj
		{
			get
			{
				return obj;
			}
			set
			{
				this.obj = value;
			}
		}

		public RegistryEntry()
		{}//end  of RegistryEntry.RegistryEntry()
	}//end of class RegistryEntry

}//end of namespace NamingService
