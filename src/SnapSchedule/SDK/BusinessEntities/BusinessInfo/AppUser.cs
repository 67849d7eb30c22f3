/*
 * Holds one application user together with its role, employee and contact records, and tracks
 * whether anything about it has unsaved changes. Each property setter raises the base dirty flag
 * only when the new value differs from the old one. The IsDirty getter also combines that flag
 * with the flags of the three related objects. The constructors and the two copy methods clear the
 * flag at the end, so a newly built or copied user reports no changes of its own. Clone gives the
 * copy clones of the related objects, and CopyNew also sets the ID to 0.
 */
using System;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// A user of the application.
    /// </summary>
    public class AppUser : BaseEntity
    {
        private int id;
        private bool useWindowsAuthentication;
        /// <summary>
        /// These three related objects count as parts of this user: IsDirty includes their own
        /// dirty flags, and both copy methods copy them instead of sharing them.
        /// </summary>
        private AppUserRole appUserRole;
        private Employee employee;
        private ContactInfo contactInfo;
        private bool isActive = true;
        private string name = string.Empty;
        private string password = string.Empty;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Constructor for AppUser.
        /// </summary>
        public AppUser()
        {
            id = 0;
            isActive = true;
            useWindowsAuthentication = false;
            appUserRole = new AppUserRole();
            employee = new Employee();
            name = string.Empty;
            password = string.Empty;
            contactInfo = new ContactInfo();
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            // SetDefaults runs after every field has its starting value, and the flag is cleared
            // afterwards, so a freshly built user does not report changes.
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor for AppUser with its related objects.
        /// </summary>
        public AppUser(AppUserRole appUserRole, Employee employee, ContactInfo contactInfo)
        {
            id = 0;
            isActive = true;
            useWindowsAuthentication = false;
            // The given objects are stored as they are, not copied, so this user shares them with
            // the caller; null is accepted here and IsDirty treats it as clean.
            this.appUserRole = appUserRole;
            this.employee = employee;
            name = string.Empty;
            password = string.Empty;
            this.contactInfo = contactInfo;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor for AppUser with its ID.
        /// </summary>
        /// <param name="id">Primary Key.</param>
        public AppUser(int id) : this()
        {
            // this() has already run; the field is written directly rather than through the ID
            // setter, so the ID does not count as a change.
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// Constructor for AppUser with all of its values.
        /// </summary>
        public AppUser(int id, bool isActive, bool useWindowsAuthentication, AppUserRole appUserRole, Employee employee, string name, string password, ContactInfo contactInfo, string notes, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            // this() first builds a new role, employee and contact info, and these assignments
            // replace them with the arguments.
            this.id = id;
            this.isActive = isActive;
            this.useWindowsAuthentication = useWindowsAuthentication;
            this.appUserRole = appUserRole;
            this.employee = employee;
            this.name = name;
            this.password = password;
            this.contactInfo = contactInfo;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }

        /// <summary>
        /// Creates an exact copy of this AppUser.
        /// </summary>
        public AppUser Clone()
        {
            // The constructor gets the originals only for a moment: the setters below replace them
            // with clones, so the copy shares no related object with this user.
            AppUser copy = new AppUser(appUserRole, employee, contactInfo);
            copy.ID = id;
            copy.IsActive = isActive;
            copy.UseWindowsAuthentication = useWindowsAuthentication;
            // Clone and CopyNew call into the role, employee and contact info, so all three must
            // be non-null here.
            copy.AppUserRole = appUserRole.Clone();
            copy.Employee = employee.Clone();
            copy.Name = name;
            copy.Password = password;
            copy.ContactInfo = contactInfo.Clone();
            copy.Notes = notes;
            copy.DateCreated = dateCreated;
            copy.LastUpdated = lastUpdated;
            // The setters above marked the copy dirty; this clears only its own flag, so the
            // copy's IsDirty still turns true if a cloned related object reports changes.
            copy.IsDirty = false;
            return copy;
        }

        /// <summary>
        /// Creates an unsaved copy of this AppUser.
        /// </summary>
        public AppUser CopyNew()
        {
            // Same as Clone except that the ID is 0 and the contact info goes through its own
            // CopyNew, while the role and employee are still cloned.
            AppUser copy = new AppUser(appUserRole, employee, contactInfo);
            copy.ID = 0;
            copy.IsActive = isActive;
            copy.UseWindowsAuthentication = useWindowsAuthentication;
            copy.AppUserRole = appUserRole.Clone();
            copy.Employee = employee.Clone();
            copy.Name = name;
            copy.Password = password;
            copy.ContactInfo = contactInfo.CopyNew();
            copy.Notes = notes;
            // The creation and update dates are carried over unchanged and are not reset to today.
            copy.DateCreated = dateCreated;
            copy.LastUpdated = lastUpdated;
            copy.IsDirty = false;
            return copy;
        }

        public int ID
        {
            get { return id; }
            set
            {
                // Every setter in this class follows this pattern: assigning 7 to an ID that is
                // already 7 leaves the entity clean.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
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
                    base.IsDirty = true;
                }
            }
        }

        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
            set
            {
                if (useWindowsAuthentication != value)
                {
                    useWindowsAuthentication = value;
                    base.IsDirty = true;
                }
            }
        }

        public AppUserRole AppUserRole
        {
            get { return appUserRole; }
            set
            {
                // This is a reference comparison. Assigning a different object with identical
                // contents still marks the user dirty. Edits made inside the current role show up
                // only through IsDirty.
                if (!object.ReferenceEquals(appUserRole, value))
                {
                    appUserRole = value;
                    base.IsDirty = true;
                }
            }
        }

        public Employee Employee
        {
            get { return employee; }
            set
            {
                if (!object.ReferenceEquals(employee, value))
                {
                    employee = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // String != compares contents, so an equal string built elsewhere is no change,
                // but null versus empty is.
                if (name != value)
                {
                    name = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    base.IsDirty = true;
                }
            }
        }

        public ContactInfo ContactInfo
        {
            get { return contactInfo; }
            set
            {
                if (!object.ReferenceEquals(contactInfo, value))
                {
                    contactInfo = value;
                    base.IsDirty = true;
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
        /// True when the user or one of its related objects has unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // For example, if only the employee was edited, the base flag is false, the
                // employee reports true, and the result is true; a null related object adds
                // nothing.
                bool isDirty = base.IsDirty;
                isDirty |= appUserRole != null && appUserRole.IsDirty;
                isDirty |= employee != null && employee.IsDirty;
                isDirty |= contactInfo != null && contactInfo.IsDirty;
                return isDirty;
            }
        }

        public override string ToString()
        {
            // The employee is formatted through its own ToString; a null employee gives an empty
            // string before the comma.
            return string.Format("{0}, {1}", employee, name);
        }
    }
}
