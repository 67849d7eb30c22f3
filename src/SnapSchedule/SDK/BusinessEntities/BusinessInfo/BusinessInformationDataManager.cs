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
    public class BusinessInformationDataManager : BaseDataManager
    {
        #region Constructor

        internal BusinessInformationDataManager()
        {
            // No real reason to allow public instantiation or inheritance
        }

        #endregion

        #region Interface Methods

        public BusinessInformation ReadBusinessInformation()
        {
            BusinessInformation businessInformation = new BusinessInformation();
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sql = "SELECT ID FROM BusinessInformation";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                System.Data.DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                // With several rows, the first row returned is used.
                if (table.Rows.Count > 1)
                {
                    // 5.0.4 - Previously generated a warning in this context, but sometimes the mobile device's
                    // grabbed the connection that has pending transacations before the other connection did the
                    // "full commit" and got booted.  Anyway, we'll just worry about cleaning up the extra.
                    businessInformation = BusinessInformationPersistence.Instance.Read(connection, Sql.ReadInt(table.Rows[0], Schema.BusinessInformation.ID));
                }
                else if (table.Rows.Count == 0)
                {
                    // 5.0.1 - No need to sweat about multiple records in the table since it's a singleton
                    // and we've already performed validation on that aspect anyway.
                    SaveBusinessInformation(businessInformation);
                }
                else
                {
                    businessInformation = BusinessInformationPersistence.Instance.Read(connection, Sql.ReadInt(table.Rows[0], Schema.BusinessInformation.ID));
                }

                // 5.0.3 - EventLog looks reading these up this uses dictionaries now
                // A clone of the cached entity already carries days, so they are replaced, not added to.
                businessInformation.NonWorkingDays.Clear();
                businessInformation.NonWorkingDays.AddRange(NonWorkingDayPersistence.Instance.ReadAll(connection));
                businessInformation.OvertimePayPolicy = OvertimePayPolicyPersistence.Instance.Read(connection, businessInformation.OvertimePayPolicy.ID);
            }
            return businessInformation;
        }

        public bool SaveBusinessInformation(BusinessInformation businessInformation)
        {
            bool success = true;

            ArgumentValidation.CheckNull(businessInformation, "businessInformation");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // On a normal save the policy is written before the business record. On
                    // deletion that order is reversed below.
                    if (!businessInformation.MarkedForDeletion)
                    {
                        success &= OvertimePayPolicyPersistence.Instance.Save(connection, businessInformation.OvertimePayPolicy);
                        success &= BusinessInformationPersistence.Instance.Save(connection, businessInformation);
                    }

                    // 5.0.3 - EventLog looks saving these up this is done slightly differently than others
                    foreach (NonWorkingDay nonWorkingDay in businessInformation.NonWorkingDays)
                    {
                        // A deleted business record marks all its days for deletion. A day already
                        // marked stays marked.
                        nonWorkingDay.MarkedForDeletion |= businessInformation.MarkedForDeletion;
                        // Set after the business record is saved, so that a newly created record's
                        // ID reaches its days.
                        nonWorkingDay.BusinessInformationID = businessInformation.ID;
                        success &= NonWorkingDayPersistence.Instance.Save(connection, nonWorkingDay);
                    }

                    // Days are deleted before the record they point to, and the policy after it.
                    if(businessInformation.MarkedForDeletion)
                    {
                        success &= BusinessInformationPersistence.Instance.Save(connection, businessInformation);
                        success &= OvertimePayPolicyPersistence.Instance.Save(connection, businessInformation.OvertimePayPolicy);
                    }
                }
                if (success) { transaction.Complete(); }
            }
            return success;
        }

        #endregion
    }
}
