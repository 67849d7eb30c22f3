namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	/// <summary>
	/// Its constructor is internal, so only types in this assembly can derive from it.
	/// </summary>
	public class BaseDataManager
	{
		# region Constructors
		/// <summary>
		/// Constructor for BaseDataManager class.
		/// </summary>
		internal BaseDataManager()
		{
		}
		# endregion Constructors
	}
}
