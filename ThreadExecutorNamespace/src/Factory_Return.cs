/*
 * Gives out one shared ForReturning, built on the first call's port; later calls return it and
 * ignore their port.
 */
namespace ThreadExecutorNamespace{
	#region REFERENCES
	#endregion

	public class Factory_Return {

		private Factory_Return() {}

		public static ForReturning New(int port)
		{
			if (forreturn == null) {

				forreturn = new ForReturning(port);
				return forreturn;
			}
			else
				return forreturn;
		}
		private static ForReturning forreturn = null;
	} // class closing
}
