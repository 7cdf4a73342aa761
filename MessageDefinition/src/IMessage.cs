/*
 * Declares a single print operation, which Message implements by writing a console line.
 */
namespace MessageDefinition
{
	public interface IMessage
	{
		void print();
	}
}
