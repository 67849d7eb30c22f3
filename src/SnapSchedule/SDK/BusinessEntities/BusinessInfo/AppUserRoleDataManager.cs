using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    public partial class AppUserRoleDataManager : BaseDataManager
    {
		# region Constructors
		/// <summary>
		/// The constructor is internal, so only code in this assembly can create a data manager.
		/// </summary>
		internal AppUserRoleDataManager()
		{
		}
		# endregion Constructors

		# region Public Methods
		# region Read
        /// <summary>
        /// Opens a connection for this single read and disposes it afterwards. An unknown ID
        /// returns an empty role, not null.
        /// </summary>
        public AppUserRole ReadAppUserRole(int appUserRoleID)
        {
            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                AppUserRole appUserRole = AppUserRolePersistence.Instance.Read(conn, appUserRoleID);

                return appUserRole;
            }
        }

        public List<AppUserRole> ReadAppUserRoleList()
        {
            using (ConnectionWrapper conn = Sql.GetConnection())
            {
                List<AppUserRole> appUserRoleList = AppUserRolePersistence.Instance.ReadAll(conn);

                return appUserRoleList;
            }
        }
		# endregion Read

		# region Save
		/// <summary>
		/// Saves the AppUserRole.
		/// Important: children are not cascade saved but must be saved independently if changes
		/// have occurred to them since the last save.
		/// </summary>
		/// <param name="appUserRole">The appUserRole to save.</param>
		/// <returns>
		/// True if the save was successful; else false.
		/// </returns>
        public bool SaveAppUserRole(AppUserRole appUserRole)
        {
            bool success = true;

            // A null role throws before any transaction or connection is opened.
            ArgumentValidation.CheckNull(appUserRole, "appUserRole");

            // The connection is opened and disposed inside the transaction scope. Complete is
            // called only when the save succeeds, so a failed save leaves the transaction
            // uncompleted when it is disposed.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper conn = Sql.GetConnection())
                {
                    success &= AppUserRolePersistence.Instance.Save(conn, appUserRole);
                }

                if (success)
                {
                    transaction.Complete();
                }
            }

            return success;
        }
		# endregion Save
		# endregion Public Methods
    }
}
