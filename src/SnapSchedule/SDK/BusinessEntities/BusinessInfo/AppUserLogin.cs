using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// This class contains all the properties defined for AppUserLogin
    /// </summary>

    public class AppUserLogin : BaseEntity
    {
        private int id;
        private bool isLoggedIn;
        private AppUser appUser;
        private string machineName = string.Empty;
        private string machineHash = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;



        /// <summary>
        /// The default construction for AppUserLogin - only to be used by the persistence layer
        /// </summary>
        public AppUserLogin()
        {
            id = 0;
            isLoggedIn = false;
            // A placeholder AppUser is created so appUser is never null after default
            // construction. The maximal constructor replaces it.
            appUser = new AppUser();
            machineName = string.Empty;
            machineHash = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;


            this.SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// The required minimal constructor for AppUserLogin
        /// </summary>
        /// <param name="appUser"></param>
        public AppUserLogin(AppUser appUser)
        {
            id = 0;
            isLoggedIn = false;
            this.appUser = appUser;
            machineName = string.Empty;
            machineHash = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;


            this.SetDefaults();
            IsDirty = false;

        }

        /// <summary>
        /// The minimal constructor for AppUserLogin added manually
        /// </summary>
        /// <param name="id"></param>
        public AppUserLogin(int id)
            : this()
        {
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for AppUserLogin - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isLoggedIn"></param>
        /// <param name="appUser"></param>
        /// <param name="machineName"></param>
        /// <param name="machineHash"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public AppUserLogin(int id, bool isLoggedIn, AppUser appUser, string machineName, string machineHash, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.isLoggedIn = isLoggedIn;
            this.appUser = appUser;
            this.machineName = machineName;
            this.machineHash = machineHash;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current AppUserLogin object.
        /// </summary>
        /// <returns>A cloned AppUserLogin object.</returns>
        public AppUserLogin Clone()
        {
            // The constructor receives the original user, but the initializer swaps in a clone, so
            // the copy never shares the AppUser instance.
            return new AppUserLogin(appUser) { ID = id, IsLoggedIn = isLoggedIn, AppUser = appUser.Clone(), MachineName = machineName, MachineHash = machineHash, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }

        /// <summary>
        /// This method clones the current AppUserLogin object for the purpose of creating a new AppUserLogin object.
        /// </summary>
        /// <returns>A copy of the new AppUserLogin object.</returns>
        public AppUserLogin CopyNew()
        {
            // Only the login's ID is reset. The cloned AppUser keeps its own ID, so saving the
            // copy adds a login for the same user.
            return new AppUserLogin(appUser) { ID = 0, IsLoggedIn = isLoggedIn, AppUser = appUser.Clone(), MachineName = machineName, MachineHash = machineHash, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }


        /// <summary>
        /// The ID of this AppUserLogin
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Whether the user of this AppUserLogin is logged in
        /// </summary>
        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
            set
            {
                if (isLoggedIn != value)
                {
                    isLoggedIn = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The user of this AppUserLogin
        /// </summary>
        public AppUser AppUser
        {
            get { return appUser; }
            set
            {
                // This is reference equality, so assigning a different instance of the same user
                // still flags a change.
                if (appUser != value)
                {
                    appUser = value;
                    IsDirty = true;
                }
            }
        }
        /// <summary>
        /// The machine name of this AppUserLogin
        /// </summary>
        public string MachineName
        {
            get { return machineName; }
            set
            {
                if (machineName != value)
                {
                    machineName = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The machine hash of this AppUserLogin
        /// </summary>
        public string MachineHash
        {
            get { return machineHash; }
            set
            {
                if (machineHash != value)
                {
                    machineHash = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The creation date of this AppUserLogin
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The last date this AppUserLogin was updated
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }


        /// <summary>
        /// Is the AppUserLogin object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                // A change to the attached user also counts as a change to the login.
                isDirty |= appUser != null && appUser.IsDirty;


                return isDirty;
            }
        }

        /// <summary>
        /// This method overrides the standard ToString method to return a string version of this object
        /// </summary>
        /// <returns>string value representing this object</returns>
        public override string ToString()
        {
            string value = string.Empty;
            // Only the login state appears here. Machine name and hash are left out of this text.
            value += string.Format("IsLoggedIn={0}", isLoggedIn);
            return value;
        }

    }
}
