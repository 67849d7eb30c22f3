/*
 * Holds one stored preference: the integer IDs of its category and owning user, two descriptions,
 * and four free-form string values. Its property setters raise the base dirty flag only on a real
 * change. The constructors and both copy methods clear the flag at the end. CopyNew works through
 * Clone and then sets the ID to 0, so every copy of a preference starts out reporting no changes.
 */
using System;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// A preference value stored for an application user.
    /// </summary>
    public class AppUserPreference : BaseEntity
    {
        /// <summary>
        /// The category and the owning user are referenced only by integer ID, not by object, so
        /// IsDirty has no related objects to inspect.
        /// </summary>
        private int id;
        private int appUserPreferenceCategoryID;
        private int appUserID;
        private string description = string.Empty;
        private string shortDescription = string.Empty;
        /// <summary>
        /// Four open string slots; this class puts no meaning, format or order on their contents.
        /// </summary>
        private string value1 = string.Empty;
        private string value2 = string.Empty;
        private string value3 = string.Empty;
        private string value4 = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Constructor for AppUserPreference.
        /// </summary>
        public AppUserPreference()
        {
            id = 0;
            appUserPreferenceCategoryID = 0;
            description = string.Empty;
            shortDescription = string.Empty;
            value1 = string.Empty;
            value2 = string.Empty;
            value3 = string.Empty;
            value4 = string.Empty;
            appUserID = 0;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            // SetDefaults runs after all fields have their starting values, and the dirty flag is
            // cleared afterwards, so a new preference starts clean.
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor for AppUserPreference with its ID.
        /// </summary>
        /// <param name="id">Primary Key.</param>
        public AppUserPreference(int id) : this()
        {
            // this() has already run; the field is written directly, bypassing the ID setter, so
            // the ID does not count as an edit.
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor for AppUserPreference with all of its values.
        /// </summary>
        public AppUserPreference(int id, int appUserPreferenceCategoryID, string description, string shortDescription, string value1, string value2, string value3, string value4, int appUserID, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            // These assignments run after this() and overwrite its defaults directly; null strings
            // are not replaced and go straight into the fields.
            this.id = id;
            this.appUserPreferenceCategoryID = appUserPreferenceCategoryID;
            this.description = description;
            this.shortDescription = shortDescription;
            this.value1 = value1;
            this.value2 = value2;
            this.value3 = value3;
            this.value4 = value4;
            this.appUserID = appUserID;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }

        /// <summary>
        /// Creates an exact copy of this AppUserPreference.
        /// </summary>
        public AppUserPreference Clone()
        {
            // The clone is built with the parameterless constructor and filled through the
            // setters, each of which can raise the copy's dirty flag; the reset before return
            // clears it again.
            AppUserPreference copy = new AppUserPreference();
            copy.ID = id;
            copy.AppUserPreferenceCategoryID = appUserPreferenceCategoryID;
            copy.Description = description;
            copy.ShortDescription = shortDescription;
            copy.Value1 = value1;
            copy.Value2 = value2;
            copy.Value3 = value3;
            copy.Value4 = value4;
            copy.AppUserID = appUserID;
            copy.DateCreated = dateCreated;
            copy.LastUpdated = lastUpdated;
            copy.IsDirty = false;
            return copy;
        }

        /// <summary>
        /// Creates an unsaved copy of this AppUserPreference.
        /// </summary>
        public AppUserPreference CopyNew()
        {
            // Example: for ID 12, Clone returns a clean copy with ID 12. Setting the ID to 0 marks
            // it dirty, and the reset below clears that. If the ID was already 0, the setter
            // changes nothing.
            AppUserPreference copy = Clone();
            copy.ID = 0;
            copy.IsDirty = false;
            return copy;
        }

        public int ID
        {
            get { return id; }
            set
            {
                // Every setter in this class compares first, so assigning the current value never
                // marks the preference dirty.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        public int AppUserPreferenceCategoryID
        {
            get { return appUserPreferenceCategoryID; }
            set
            {
                if (appUserPreferenceCategoryID != value)
                {
                    appUserPreferenceCategoryID = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                // String != compares contents, so an equal string is no change; null versus empty
                // still counts as one.
                if (description != value)
                {
                    description = value;
                    base.IsDirty = true;
                }
            }
        }

        public string ShortDescription
        {
            get { return shortDescription; }
            set
            {
                if (shortDescription != value)
                {
                    shortDescription = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value1
        {
            get { return value1; }
            set
            {
                // Like the other setters, each value slot is tracked on its own, so a change to
                // Value1 alone is enough to make IsDirty true.
                if (value1 != value)
                {
                    value1 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value2
        {
            get { return value2; }
            set
            {
                if (value2 != value)
                {
                    value2 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value3
        {
            get { return value3; }
            set
            {
                if (value3 != value)
                {
                    value3 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value4
        {
            get { return value4; }
            set
            {
                if (value4 != value)
                {
                    value4 = value;
                    base.IsDirty = true;
                }
            }
        }

        public int AppUserID
        {
            get { return appUserID; }
            set
            {
                if (appUserID != value)
                {
                    appUserID = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// True when the preference has unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // This is only the entity's own flag; with no related objects there is nothing
                // else to combine, unlike the user entity.
                bool isDirty = base.IsDirty;
                return isDirty;
            }
        }

        public override string ToString()
        {
            // Only the description is shown; an empty description gives an empty string, and the
            // values do not appear.
            return string.Format("{0}", description);
        }
    }
}
