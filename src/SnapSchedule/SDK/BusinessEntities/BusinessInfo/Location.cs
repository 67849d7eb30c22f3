/*
 * Holds one location's fields and tracks whether any of them changed since it was loaded or built.
 * Each property setter marks the entity dirty only when the new value differs, and IsDirty also
 * reports true when the contact or custom info child reports dirty. Clone and CopyNew build copies
 * with copied children; CopyNew sets the ID to 0 so that the copy has no record ID.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    public class Location : BaseEntity
    {
        private int id = 0;
        private bool isActive = true;
        private string code = string.Empty;
        private string description = string.Empty;
        private ContactInfo contactInfo;
        private CustomInfo customInfo;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Builds fresh child objects, then runs SetDefaults before clearing the dirty flag, so
        /// whatever SetDefaults changes does not count as an edit.
        /// </summary>
        public Location()
        {
            id = 0;
            isActive = true;
            code = string.Empty;
            description = string.Empty;
            contactInfo = new ContactInfo();
            customInfo = new CustomInfo();
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Keeps the given child objects by reference instead of creating new ones.
        /// </summary>
        public Location(ContactInfo contactInfo, CustomInfo customInfo)
        {
            id = 0;
            isActive = true;
            code = string.Empty;
            description = string.Empty;
            this.contactInfo = contactInfo;
            this.customInfo = customInfo;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// The ID is written to the field directly after the default constructor runs, so it does
        /// not count as an edit.
        /// </summary>
        public Location(int id)
            : this()
        {
            this.id = id;
            IsDirty = false;
        }

        public Location(int id, bool isActive, string code, string description, ContactInfo contactInfo, CustomInfo customInfo, string notes, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.isActive = isActive;
            this.code = code;
            this.description = description;
            this.contactInfo = contactInfo;
            this.customInfo = customInfo;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        /// <summary>
        /// The constructor receives the current children, but the initializer then replaces them
        /// with their clones. Setting properties in the initializer can mark the copy dirty, which
        /// is why IsDirty = false has to stay last. Both children must be non-null here.
        /// </summary>
        public Location Clone()
        {
            Location clone = new Location(contactInfo, customInfo)
            {
                ID = id,
                IsActive = isActive,
                Code = code,
                Description = description,
                ContactInfo = contactInfo.Clone(),
                CustomInfo = customInfo.Clone(),
                Notes = notes,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return clone;
        }

        /// <summary>
        /// Same as Clone, but with ID 0 and with children produced by their own CopyNew; the dates
        /// are carried over unchanged.
        /// </summary>
        public Location CopyNew()
        {
            Location clone = new Location(contactInfo, customInfo)
            {
                ID = 0,
                IsActive = isActive,
                Code = code,
                Description = description,
                ContactInfo = contactInfo.CopyNew(),
                CustomInfo = customInfo.CopyNew(),
                Notes = notes,
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
            return clone;
        }

        /// <summary>
        /// Like every setter in this class, assigning the current value leaves the dirty flag
        /// unchanged.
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

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    IsDirty = true;
                }
            }
        }

        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    IsDirty = true;
                }
            }
        }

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

        public ContactInfo ContactInfo
        {
            get { return contactInfo; }
            set
            {
                if (contactInfo != value)
                {
                    contactInfo = value;
                    IsDirty = true;
                }
            }
        }

        public CustomInfo CustomInfo
        {
            get { return customInfo; }
            set
            {
                if (customInfo != value)
                {
                    customInfo = value;
                    IsDirty = true;
                }
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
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
                    IsDirty = true;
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
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Only the getter is overridden, so assigning IsDirty still sets the base flag. Assigning
        /// false does not clear the children's flags, so a dirty ContactInfo or CustomInfo keeps
        /// this true, even straight after a constructor or Clone.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty |= (contactInfo != null && contactInfo.IsDirty);
                dirty |= (customInfo != null && customInfo.IsDirty);
                return dirty;
            }
        }

        /// <summary>
        /// Uses only the description; an empty description gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            text +=  String.Format("{0}", description);
            return text;
        }
    }
}
