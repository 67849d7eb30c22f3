/*
 * Holds one software version record (version text, description, release date and creation and
 * update stamps) as a BaseEntity with change tracking. Each public setter raises the base dirty
 * flag only when the new value differs. Constructors write the fields directly and then clear the
 * flag, so a new object starts clean. Clone and CopyNew build copies through the setters and clear
 * the flag last, and they differ only in whether the ID is kept.
 */
using System;
using System.ComponentModel;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    public class SoftwareVersionHistory : BaseEntity
    {
        private int id;
        private string version = string.Empty;
        private string description = string.Empty;
        private DateTime releaseDate = DateTime.Today;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// The field initializers already hold these values. The flag is cleared after SetDefaults
        /// so the object reports clean even if SetDefaults went through the setters.
        /// </summary>
        public SoftwareVersionHistory()
        {
            this.id = 0;
            this.version = string.Empty;
            this.description = string.Empty;
            this.releaseDate = DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            this.SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to the default constructor first, then stores the ID straight into the field,
        /// which bypasses the setter and leaves the object clean.
        /// </summary>
        public SoftwareVersionHistory(int id)
            : this()
        {
            this.id = id;
            base.IsDirty = false;
        }

        public SoftwareVersionHistory(int id, string version, string description, DateTime releaseDate, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.version = version;
            this.description = description;
            this.releaseDate = releaseDate;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }

        /// <summary>
        /// Object initializer assignments run in order through the setters, and each of them can
        /// mark the copy dirty. IsDirty = false must stay the last assignment or the copy would
        /// come back dirty.
        /// </summary>
        public SoftwareVersionHistory Clone()
        {
            return new SoftwareVersionHistory()
            {
                ID = this.id,
                Version = this.version,
                Description = this.description,
                ReleaseDate = this.releaseDate,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,

                IsDirty = false
            };
        }

        /// <summary>
        /// Same as Clone except the ID is 0, so the copy carries the values without this record's
        /// identity.
        /// </summary>
        public SoftwareVersionHistory CopyNew()
        {
            return new SoftwareVersionHistory()
            {
                ID = 0,
                Version = this.version,
                Description = this.description,
                ReleaseDate = this.releaseDate,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,

                IsDirty = false
            };
        }

        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                // Comparing first means that assigning the current value again leaves the dirty
                // flag as it was; for example, setting ID 7 on an entity whose ID is already 7
                // changes nothing.
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                if (this.version != value)
                {
                    this.version = value;
                    base.IsDirty = true;
                }
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime ReleaseDate
        {
            get
            {
                return this.releaseDate;
            }
            set
            {
                // DateTime inequality compares ticks only, so a value that differs only in
                // DateTimeKind does not mark the entity dirty.
                if (this.releaseDate != value)
                {
                    this.releaseDate = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime DateCreated
        {
            get
            {
                return this.dateCreated;
            }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime LastUpdated
        {
            get
            {
                return this.lastUpdated;
            }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Adds nothing to the base flag; this class has no child objects whose changes are folded
        /// in.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                return isDirty;
            }
        }

        /// <summary>
        /// string.Format turns a null argument into an empty string, so this returns "" rather than
        /// null if Description was set to null.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;
            output += string.Format("{0}", this.description);
            return output;
        }
    }
}
