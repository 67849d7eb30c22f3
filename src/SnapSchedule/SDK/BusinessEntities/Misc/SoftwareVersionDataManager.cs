using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using System.Data;
using System.Data.Common;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
	/// <summary>
	/// This is a data manager class for the SoftwareVersion object.
	/// </summary>
	internal class SoftwareVersionDataManager : BaseDataManager
	{
		/// <summary>
		/// Read the last item in the history.
		/// </summary>
		/// <returns>A new <see cref="SoftwareVersionHistory"/> object.</returns>
		public SoftwareVersionHistory ReadLastSoftwareVersionHistory()
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				int maxID = 0;
				// CONVERT gives ReadInt an int column. MAX over an empty table yields NULL, not a
				// row count.
				string sql =
                    "SELECT CONVERT(int, MAX(ID)) AS ID" +
					" FROM SoftwareVersionHistory ";
				CommandWrapper cmd = Sql.CreateCommand(sql, connection);
				DataTable table =
					Sql.GetSingleTable(
					Sql.ExecuteDataSet(cmd));
				if (ArgumentValidation.CheckNull(
					table, "table") &&
					table.Rows.Count == 1)
				{
					maxID = Sql.ReadInt(
						table.Rows[0],
						Schema.SoftwareVersionHistory.ID);
				}

				// If no row was read, maxID stays 0 and ID 0 is passed to Read.
				SoftwareVersionHistory entity =
					SoftwareVersionHistoryPersistence.Instance.Read(
					connection, maxID);
				entity.IsDirty = false;

				return entity;
			}
		}
	}
}
