using System;
using System.Collections.Generic;
using System.Security.Principal;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// The DataManager to access the AppUser objects
    /// </summary>
    public class AppUserDataManager : BaseDataManager
    {
        /// <summary>
        /// The DataManager will constructed with the BusinessManager.
        /// </summary>
        internal AppUserDataManager()
        {
        }

        #region AppUser object readers

        /// <summary>
        /// Read a single AppUser from the database by ID
        /// </summary>
        /// <returns>The requested AppUser object.</returns>
        public AppUser ReadAppUser(int appUserID)
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // The result is wrapped in a one-item list so the same role lookup used for full
                // lists can fill in AppUserRole.
                AppUser appUser = AppUserPersistence.Instance.Read(connection, appUserID);
                // Populate the child properties
                List<AppUser> appUsers = new List<AppUser>();
                appUsers.Add(appUser);
                PopulateAppUserRoles(appUsers);
                return appUser;
            }
        }

        /// <summary>
        /// Read all AppUsers sorted by name from the database
        /// </summary>
        /// <returns>A list of AppUser objects</returns>
        public List<AppUser> ReadAppUserList()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<AppUser> appUsers = AppUserPersistence.Instance.ReadAll(connection);
                // The sort runs before the roles are filled in. It uses Name.CompareTo, so any
                // user with a null Name throws here.
                appUsers.Sort(SortByName);
                // Populate the child properties
                PopulateAppUserRoles(appUsers);
                return appUsers;
            }
        }

        /// <summary>
        /// Delegate for sorting by name.
        /// </summary>
        /// <param name="left">first object.</param>
        /// <param name="right">second object.</param>
        /// <returns>0 if names are the same, 1 if left > right, -1 if left < right.</returns>
        private static int SortByName(AppUser left, AppUser right)
        {
            return left.Name.CompareTo(right.Name);
        }

        /// <summary>
        /// Populates the child properties of the passed-in AppUser list.
        /// </summary>
        /// <param name="appUsers">The list of AppUsers to populate.</param>
        private void PopulateAppUserRoles(List<AppUser> appUsers)
        {
            // A second connection is opened while the caller's is still open.
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Read all and create a dictionary for fast lookup
                Dictionary<int, AppUserRole> appUserRolesDictionary = new Dictionary<int, AppUserRole>();
                foreach (AppUserRole appuserRole in AppUserRolePersistence.Instance.ReadAll(connection))
                {
                    // Dictionary.Add throws if two roles share an ID, so role IDs must be unique.
                    appUserRolesDictionary.Add(appuserRole.ID, appuserRole);
                }

                foreach (AppUser appUser in appUsers)
                {
                    // A user whose role ID is not found keeps its existing role object. Assigning
                    // through the property marks the user dirty, so a freshly read user is cleared here.
                    if (appUserRolesDictionary.ContainsKey(appUser.AppUserRole.ID))
                    {
                        appUser.AppUserRole = appUserRolesDictionary[appUser.AppUserRole.ID];
                        appUser.IsDirty = false;
                    }
                }
            }
        }

        #endregion

        #region  AppUser object savers

        /// <summary>
        /// Save the AppUser object and associated list to the database.
        /// </summary>
        /// <param name="appUser">The object to be saved to the database.</param>
        /// <returns>True if all saved successfully, false otherwise.</returns>
        public bool SaveAppUser(AppUser appUser)
        {
            bool saved = true;
            ArgumentValidation.CheckNull(appUser, "appUser");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    // The save goes through the &= accumulator, so a failed step leaves saved
                    // false and the transaction stays incomplete.
                    saved &= AppUserPersistence.Instance.Save(connection, appUser);
                }

                if (saved)
                {
                    transaction.Complete();
                }
            }

            return saved;
        }
        #endregion
    }
}
