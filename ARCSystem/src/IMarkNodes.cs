using MessageDefinition;


namespace ARCSystem
{
	/// <summary>
	/// Summary description for IMarkNodes.
	/// </summary>
	public interface IMarkNodes
	{
		/// <summary>
		/// Called once per queued work message, after all resends.
		/// </summary>
		void checkforAutoExec(Message msg);
		/// <summary>
		/// The returned count is ignored by the caller.
		/// </summary>
		int resend(Message msg);
	}
}
