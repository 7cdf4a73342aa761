/*
 * Gives out one shared ThreadsPool, whose constructor starts its reading thread, so only the first
 * call's port takes effect.
 */
namespace ThreadExecutorNamespace{
	#region REFERENCES

	#endregion
	public class Factory_ThreadPool {

		private Factory_ThreadPool() {}

		public static ThreadsPool New(int p)
		{
			if (pool == null) {

				pool = new ThreadsPool(p);
				return pool;
			}
			else
				return pool;
		}

		private static ThreadsPool pool = null;

	} // class closing

}
