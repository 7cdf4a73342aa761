using ObjIdDefinition;

namespace ObjectInfoInterface
{
	/// <summary>
	/// What a message reads and writes in the object it carries (PReal implements it).
	/// </summary>
	public interface IObjectInfo
	{
		ObjID ObjId { get; set; }
		int PushNo { get; set; }
		object HPFValue { get; set; }
		string OriginatorIP { get; set; }
	}
}
