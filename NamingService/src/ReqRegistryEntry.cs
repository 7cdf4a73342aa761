namespace NamingService
{
	/// <summary>
	/// Summary description for RequestEntry.
	/// </summary>
	public class ReqRegistryEntry
	{
		private string classname;
		private object obj;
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
		/// <summary>
		/// Takes any object or null; nothing ties it to ClassName.
		/// </summary>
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
	}
}//end of namespace NamingService
