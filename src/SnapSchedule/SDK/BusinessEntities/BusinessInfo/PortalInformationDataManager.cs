using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// You should NOT create instances of this class yourself, but rather
    /// access it via code like 
    /// SnapScheduleData.Instance.BusinessInformationdDataManager.*
    /// </summary>
    public class PortalInformationDataManager : BaseDataManager
    {
        #region Constructor

        internal PortalInformationDataManager()
        {
            // No real reason to allow public instantiation or inheritance
        }

        #endregion

        #region Interface Methods

        public PortalInformation ReadPortalInformation()
        {
            PortalInformation portalInformation = new PortalInformation();
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sql = "SELECT ID FROM PortalInformation";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                System.Data.DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                // With several rows, the first row returned is used and the rest are left in
                // place.
                if (table.Rows.Count > 1)
                {
                    // 5.0.4 - Previously generated a warning in this context, but sometimes the mobile device's
                    // grabbed the connection that has pending transacations before the other connection did the
                    // "full commit" and got booted.  Anyway, we'll just worry about cleaning up the extra.
                    portalInformation = PortalInformationPersistence.Instance.Read(connection, Sql.ReadInt(table.Rows[0], Schema.PortalInformation.ID));
                }
                else if (table.Rows.Count == 0)
                {
                    // 5.0.1 - For portal, no need to sweat about multiple records in the table since it's a singleton
                    // and we've already performed validation on that aspect anyway.
                    SavePortalInformation(portalInformation);
                }
                else
                {
                    portalInformation = PortalInformationPersistence.Instance.Read(connection, Sql.ReadInt(table.Rows[0], Schema.PortalInformation.ID));
                }
            }
            return portalInformation;
        }

        public bool SavePortalInformation(PortalInformation portalInformation)
        {
            bool success = true;
            ArgumentValidation.CheckNull(portalInformation, "portalInformation");
            // The transaction is created before the connection and completed only if the save
            // succeeds.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    success &= PortalInformationPersistence.Instance.Save(connection, portalInformation);
                }
                if (success) { transaction.Complete(); }
            }
            return success;
        }

        #endregion
    }
}
