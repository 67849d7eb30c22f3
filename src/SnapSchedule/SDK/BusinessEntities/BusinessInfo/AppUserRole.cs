/*
 * Holds one application user role: an ID, a description, five integer privilege values, notes, and
 * created and updated dates, with change tracking through the IsDirty flag from BaseEntity. Each
 * public setter raises the flag only when the new value differs from the stored one. Every
 * constructor and both copy methods clear the flag as their last step, so a newly built or copied
 * role starts clean and becomes dirty only after a later real change.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo {
    public class AppUserRole : SDK.BusinessEntities.Base.BaseEntity {

        private int id;
        private string description = string.Empty;
        private int privileges1;
        private int privileges2;
        private int privileges3;
        private int privileges4;
        private int privileges5;
        private string notes = string.Empty;
        /// <summary>
        /// Both dates start as today's local date at midnight, taken when the instance is created;
        /// the full constructor overwrites them.
        /// </summary>
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #region constructors
        /// <summary>
        /// Resets every field, then calls SetDefaults, then clears IsDirty, so nothing SetDefaults
        /// assigns leaves the new role marked dirty.
        /// </summary>
        public AppUserRole() {
            id = default;
            description = string.Empty;
            privileges1 = default;
            privileges2 = default;
            privileges3 = default;
            privileges4 = default;
            privileges5 = default;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Runs the parameterless constructor first and then writes the field directly, bypassing
        /// the ID setter, so the role stays clean.
        /// </summary>
        public AppUserRole(int id) : this() {
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Fields are written directly rather than through the setters, and IsDirty is cleared at
        /// the end, so a role rebuilt from saved values is not reported as changed.
        /// </summary>
        public AppUserRole(int id, string description, int privileges1, int privileges2, int privileges3, int privileges4, int privileges5, string notes, DateTime dateCreated, DateTime lastUpdated) : this() {
            this.id = id;
            this.description = description;
            this.privileges1 = privileges1;
            this.privileges2 = privileges2;
            this.privileges3 = privileges3;
            this.privileges4 = privileges4;
            this.privileges5 = privileges5;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        /// <summary>
        /// Builds the copy through the public setters, which mark it dirty as each differing value
        /// is assigned, so IsDirty = false must stay the last entry of the initializer. For
        /// example, copying a role with ID 7 moves ID from 0 to 7 and raises the flag, and the
        /// final entry then clears it.
        /// </summary>
        public AppUserRole Clone() {
            AppUserRole appUserRole = new AppUserRole {
                ID = id,
                Description = description,
                Privileges1 = privileges1,
                Privileges2 = privileges2,
                Privileges3 = privileges3,
                Privileges4 = privileges4,
                Privileges5 = privileges5,
                Notes = notes,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return appUserRole;
        }
        /// <summary>
        /// Works like Clone except that the copy's ID is 0; description, privileges, notes and both
        /// dates are carried over, and the copy is left clean.
        /// </summary>
        public AppUserRole CopyNew() {
            AppUserRole appUserRole = new AppUserRole {
                ID = 0,
                Description = description,
                Privileges1 = privileges1,
                Privileges2 = privileges2,
                Privileges3 = privileges3,
                Privileges4 = privileges4,
                Privileges5 = privileges5,
                Notes = notes,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return appUserRole;
        }
        #endregion

        #region public accessor properties
        public int ID {
            get {
                return id;
            }
            set {
                // Because the value is compared before it is assigned, writing the current value
                // again (ID = 5 on a role whose ID is already 5) leaves IsDirty as it was.
                if (id != value) {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        public string Description {
            get {
                return description;
            }
            set {
                // String != compares by value, so assigning an equal but separate string does not
                // mark the role dirty; assigning null over the empty default does.
                if (description != value) {
                    description = value;
                    IsDirty = true;
                }
            }
        }
        public int Privileges1 {
            get {
                return privileges1;
            }
            set {
                if (privileges1 != value) {
                    privileges1 = value;
                    IsDirty = true;
                }
            }
        }
        public int Privileges2 {
            get {
                return privileges2;
            }
            set {
                if (privileges2 != value) {
                    privileges2 = value;
                    IsDirty = true;
                }
            }
        }
        public int Privileges3 {
            get {
                return privileges3;
            }
            set {
                if (privileges3 != value) {
                    privileges3 = value;
                    IsDirty = true;
                }
            }
        }
        public int Privileges4 {
            get {
                return privileges4;
            }
            set {
                if (privileges4 != value) {
                    privileges4 = value;
                    IsDirty = true;
                }
            }
        }
        public int Privileges5 {
            get {
                return privileges5;
            }
            set {
                if (privileges5 != value) {
                    privileges5 = value;
                    IsDirty = true;
                }
            }
        }
        public string Notes {
            get {
                return notes;
            }
            set {
                if (notes != value) {
                    notes = value;
                    IsDirty = true;
                }
            }
        }
        public DateTime DateCreated {
            get {
                return dateCreated;
            }
            set {
                if (dateCreated != value) {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }
        public DateTime LastUpdated {
            get {
                return lastUpdated;
            }
            set {
                if (lastUpdated != value) {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }
        #endregion

        #region public dervied accessor properties
        /// <summary>
        /// Only the getter is overridden, and it passes straight through to the base value;
        /// assignments to IsDirty elsewhere in this class still reach the base setter.
        /// </summary>
        public override bool IsDirty {
            get {
                return base.IsDirty;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns just the description; a null description formats to an empty string instead of
        /// throwing.
        /// </summary>
        public override string ToString() {
            string name = string.Empty;
            name += string.Format("{0}", description);
            return name;
        }
        #endregion
    }
}
