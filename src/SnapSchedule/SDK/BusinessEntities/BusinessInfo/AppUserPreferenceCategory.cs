using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// This class contains all the properties defined for AppUserPreferenceCategory
    /// </summary>

    public class AppUserPreferenceCategory : BaseEntity
    {
        private int id;
        private string category = string.Empty;
        private string description = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// This property defines the child list AppUserPreferences
        /// </summary>
        private List<AppUserPreference> appUserPreferences;


        /// <summary>
        /// The default construction for AppUserPreferenceCategory - only to be used by the persistence layer
        /// </summary>
        public AppUserPreferenceCategory()
        {
            id = 0;
            category = string.Empty;
            description = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            // The preference list is always created, so Clone and CopyNew can loop over it without
            // a null check.
            appUserPreferences = new List<AppUserPreference>();

            this.SetDefaults();
            IsDirty = false;
        }


        /// <summary>
        /// The minimal constructor for AppUserPreferenceCategory added manually
        /// </summary>
        /// <param name="id"></param>
        public AppUserPreferenceCategory(int id)
            : this()
        {
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for AppUserPreferenceCategory - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="category"></param>
        /// <param name="description"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public AppUserPreferenceCategory(int id, string category, string description, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.category = category;
            this.description = description;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current AppUserPreferenceCategory object.
        /// </summary>
        /// <returns>A cloned AppUserPreferenceCategory object.</returns>
        public AppUserPreferenceCategory Clone()
        {
            // Each child preference is cloned into the new object's own list. The IDs are kept, so
            // the result refers to the same stored category.
            AppUserPreferenceCategory cloneAppUserPreferenceCategory = new AppUserPreferenceCategory();

            cloneAppUserPreferenceCategory.ID = this.id;
            cloneAppUserPreferenceCategory.Category = this.category;
            cloneAppUserPreferenceCategory.Description = this.description;
            cloneAppUserPreferenceCategory.DateCreated = this.dateCreated;
            cloneAppUserPreferenceCategory.LastUpdated = this.lastUpdated;
            foreach (AppUserPreference child in this.AppUserPreferences)
            {
                cloneAppUserPreferenceCategory.AppUserPreferences.Add(child.Clone());
            }

            // This runs after every setter so the returned clone reports no changes.
            cloneAppUserPreferenceCategory.IsDirty = false;
            return cloneAppUserPreferenceCategory;
        }

        /// <summary>
        /// This method clones the current AppUserPreferenceCategory object for the purpose of creating a new AppUserPreferenceCategory object.
        /// </summary>
        /// <returns>A copy of the new AppUserPreferenceCategory object.</returns>
        public AppUserPreferenceCategory CopyNew()
        {
            AppUserPreferenceCategory cloneAppUserPreferenceCategory = new AppUserPreferenceCategory();

            // The category ID is cleared and the children use CopyNew, so everything saves as new
            // rows.
            cloneAppUserPreferenceCategory.ID = 0;
            cloneAppUserPreferenceCategory.Category = this.category;
            cloneAppUserPreferenceCategory.Description = this.description;
            cloneAppUserPreferenceCategory.DateCreated = this.dateCreated;
            cloneAppUserPreferenceCategory.LastUpdated = this.lastUpdated;
            foreach (AppUserPreference child in this.AppUserPreferences)
            {
                cloneAppUserPreferenceCategory.AppUserPreferences.Add(child.CopyNew());
            }

            cloneAppUserPreferenceCategory.IsDirty = false;
            return cloneAppUserPreferenceCategory;
        }


        /// <summary>
        /// The ID of this AppUserPreferenceCategory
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
        /// The category name of this AppUserPreferenceCategory
        /// </summary>
        public string Category
        {
            get { return category; }
            set
            {
                if (category != value)
                {
                    category = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The description of this AppUserPreferenceCategory
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The creation date of this AppUserPreferenceCategory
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
        /// The last date this AppUserPreferenceCategory was updated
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
        /// The list of AppUserPreferences for this AppUserPreferenceCategory
        /// </summary>
        public List<AppUserPreference> AppUserPreferences
        {
            // There is no setter. Changes to the list itself do not mark the category dirty.
            get { return appUserPreferences; }
        }



        /// <summary>
        /// Is the AppUserPreferenceCategory object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                // The child preferences are not checked, so editing one does not make the category
                // dirty.
                bool isDirty = base.IsDirty;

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
            value += string.Format("{0}", description);
            return value;
        }

    }
}
