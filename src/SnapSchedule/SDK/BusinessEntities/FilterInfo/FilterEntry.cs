/*
 * Holds one filter entry. It references a shift with its location and category, and an employee
 * with position, team, current and home location and skill. It also holds two pairs of flags and
 * two timestamps. Each property setter raises the inherited dirty flag only when the new value
 * differs. The IsDirty getter also asks each non-null child entity, so a change inside a
 * referenced shift or employee makes the whole entry report itself changed. Constructors fill the
 * fields, run SetDefaults and then clear the flag. Clone and CopyNew make deep copies through each
 * child's own Clone and differ only in whether the ID is kept.
 */
using System;
using System.Windows.Forms;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.FilterInfo
{
    public class FilterEntry : BaseEntity
    {
    
		private int id;
		private int filterID;
		private Shift shift;
		private Location shiftLocation;
		private Definition shiftCategory;
		private bool applyShiftIsActive;
		private bool shiftIsActive;
		private Employee employee;
		private Definition position;
		private Definition team;
		private Location employeeLocation;
		private Location employeeHomeLocation;
		private Definition skill;
		private bool applyEmployeeIsActive;
		private bool employeeIsActive;
		/// <summary>
		/// These initializers run before every constructor body, which assigns the same fields
		/// again. DateTime.Today has no time of day, so both stamps default to midnight of the
		/// current date.
		/// </summary>
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
	
        #region Constructors
        /// <summary>
        /// Gives each entity-typed field a fresh empty instance rather than null. The IsDirty
        /// getter and ToString therefore have objects to work with unless a caller later assigns
        /// null.
        /// </summary>
        public FilterEntry() : base()
        {
            this.id = 0;
            this.filterID = 0;
            this.shift = new Shift();
            this.shiftLocation = new Location();
            this.shiftCategory = new Definition();
            this.applyShiftIsActive = false;
            this.shiftIsActive = false;
            this.employee = new Employee();
            this.position = new Definition();
            this.team = new Definition();
            this.employeeLocation = new Location();
            this.employeeHomeLocation = new Location();
            this.skill = new Definition();
            this.applyEmployeeIsActive = false;
            this.employeeIsActive = false;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            // SetDefaults runs after every field has been filled, so it sees complete state. The
            // next line then clears the entry's own flag, so anything SetDefaults changed is not
            // counted as an edit.
            this.SetDefaults();
            base.IsDirty = false;
        }
        /// <summary>
        /// Stores the passed references as they are, without copying them, so the entry and the
        /// caller share those objects and later edits through either show in both. A null argument
        /// is accepted and leaves that field null. This constructor does not chain to the
        /// parameterless one, so ID and FilterID start at 0 and both flag pairs start at false.
        /// </summary>
        public FilterEntry(
            Shift shift,
            Location shiftLocation,
            Definition shiftCategory,
            Employee employee,
            Definition position,
            Definition team,
            Location employeeLocation,
            Location employeeHomeLocation,
            Definition skill
            )
        {
            this.id = 0;
            this.filterID = 0;
            this.shift = shift;
            this.shiftLocation = shiftLocation;
            this.shiftCategory = shiftCategory;
            this.applyShiftIsActive = false;
            this.shiftIsActive = false;
            this.employee = employee;
            this.position = position;
            this.team = team;
            this.employeeLocation = employeeLocation;
            this.employeeHomeLocation = employeeHomeLocation;
            this.skill = skill;
            this.applyEmployeeIsActive = false;
            this.employeeIsActive = false;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            this.SetDefaults();
            base.IsDirty = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor for the defaults, then writes the id field
        /// directly rather than through ID, so no dirty flag is raised; the flag is then cleared
        /// once more.
        /// </summary>
        public FilterEntry(
            int id
            )
            : this()
        {
            this.id = id;
            base.IsDirty = false;
        }
        /// <summary>
        /// Takes a value for every field. The chained parameterless constructor first creates
        /// default child objects and runs SetDefaults. Every field, including the timestamps, is
        /// then overwritten from the arguments, so none of the defaults survives. Fields are
        /// assigned directly, so only the final reset touches the dirty flag.
        /// </summary>
        public FilterEntry(
            int id,
            int filterID,
            Shift shift,
            Location shiftLocation,
            Definition shiftCategory,
            bool applyShiftIsActive,
            bool shiftIsActive,
            Employee employee,
            Definition position,
            Definition team,
            Location employeeLocation,
            Location employeeHomeLocation,
            Definition skill,
            bool applyEmployeeIsActive,
            bool employeeIsActive,
            DateTime dateCreated,
            DateTime lastUpdated
            ) : this()
        {
            this.id = id;
            this.filterID = filterID;
            this.shift = shift;
            this.shiftLocation = shiftLocation;
            this.shiftCategory = shiftCategory;
            this.applyShiftIsActive = applyShiftIsActive;
            this.shiftIsActive = shiftIsActive;
            this.employee = employee;
            this.position = position;
            this.team = team;
            this.employeeLocation = employeeLocation;
            this.employeeHomeLocation = employeeHomeLocation;
            this.skill = skill;
            this.applyEmployeeIsActive = applyEmployeeIsActive;
            this.employeeIsActive = employeeIsActive;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }
        #endregion
        #region Other methods
        public FilterEntry Clone()
        {
            // The constructor receives the original references only to satisfy its signature. The
            // lines below replace each non-null one with its own Clone; null members stay null.
            FilterEntry clone = new FilterEntry(this.shift, this.shiftLocation, this.shiftCategory, this.employee, this.position, this.team, this.employeeLocation, this.employeeHomeLocation, this.skill);
            // These assignments go through the public setters, and each one may raise the clone's
            // own flag, which is why the flag is cleared before returning.
            clone.ID = this.id;
            clone.FilterID = this.filterID;
            clone.Shift = this.shift == null ? null : this.shift.Clone();
            clone.ShiftLocation = this.shiftLocation == null ? null : this.shiftLocation.Clone();
            clone.ShiftCategory = this.shiftCategory == null ? null : this.shiftCategory.Clone();
            clone.ApplyShiftIsActive = this.applyShiftIsActive;
            clone.ShiftIsActive = this.shiftIsActive;
            clone.Employee = this.employee == null ? null : this.employee.Clone();
            clone.Position = this.position == null ? null : this.position.Clone();
            clone.Team = this.team == null ? null : this.team.Clone();
            clone.EmployeeLocation = this.employeeLocation == null ? null : this.employeeLocation.Clone();
            clone.EmployeeHomeLocation = this.employeeHomeLocation == null ? null : this.employeeHomeLocation.Clone();
            clone.Skill = this.skill == null ? null : this.skill.Clone();
            clone.ApplyEmployeeIsActive = this.applyEmployeeIsActive;
            clone.EmployeeIsActive = this.employeeIsActive;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;
            // This clears only the entry's own flag. The IsDirty getter still asks each copied
            // child, so the clone reports clean only if every child Clone also reports clean.
            clone.IsDirty = false;
            return clone;
        }
        /// <summary>
        /// Makes the same deep copy as Clone, except that the ID is reset to 0, the value the
        /// constructors give an entry with no identity yet. FilterID is kept, so the copy carries
        /// the same FilterID as the source.
        /// </summary>
        public FilterEntry CopyNew()
        {
            FilterEntry newCopy = new FilterEntry(this.shift, this.shiftLocation, this.shiftCategory, this.employee, this.position, this.team, this.employeeLocation, this.employeeHomeLocation, this.skill);
            newCopy.ID = 0;
            newCopy.FilterID = this.filterID;
            newCopy.Shift = this.shift == null ? null : this.shift.Clone();
            newCopy.ShiftLocation = this.shiftLocation == null ? null : this.shiftLocation.Clone();
            newCopy.ShiftCategory = this.shiftCategory == null ? null : this.shiftCategory.Clone();
            newCopy.ApplyShiftIsActive = this.applyShiftIsActive;
            newCopy.ShiftIsActive = this.shiftIsActive;
            newCopy.Employee = this.employee == null ? null : this.employee.Clone();
            newCopy.Position = this.position == null ? null : this.position.Clone();
            newCopy.Team = this.team == null ? null : this.team.Clone();
            newCopy.EmployeeLocation = this.employeeLocation == null ? null : this.employeeLocation.Clone();
            newCopy.EmployeeHomeLocation = this.employeeHomeLocation == null ? null : this.employeeHomeLocation.Clone();
            newCopy.Skill = this.skill == null ? null : this.skill.Clone();
            newCopy.ApplyEmployeeIsActive = this.applyEmployeeIsActive;
            newCopy.EmployeeIsActive = this.employeeIsActive;
            newCopy.DateCreated = this.dateCreated;
            newCopy.LastUpdated = this.lastUpdated;
            newCopy.IsDirty = false;
            return newCopy;
        }
        #endregion
        #region Properties
		/// <summary>
		/// Every setter follows this pattern: it stores the value and raises the inherited flag
		/// only when the value differs from the current one, so assigning the current value again
		/// leaves the entry clean. For the entity-typed properties below, the comparison uses that
		/// type's != operator.
		/// </summary>
		public int ID
		{
            get { return this.id; }
            set { 
					if (this.id != value) 
					{ 
						this.id = value; 
						base.IsDirty = true; 
					}
				}
		}
		public int FilterID
		{
            get { return this.filterID; }
            set { 
					if (this.filterID != value) 
					{ 
						this.filterID = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Shift Shift
		{
            get { return this.shift; }
            set { 
					if (this.shift != value) 
					{ 
						this.shift = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Location ShiftLocation
		{
            get { return this.shiftLocation; }
            set { 
					if (this.shiftLocation != value) 
					{ 
						this.shiftLocation = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Definition ShiftCategory
		{
            get { return this.shiftCategory; }
            set { 
					if (this.shiftCategory != value) 
					{ 
						this.shiftCategory = value; 
						base.IsDirty = true; 
					}
				}
		}
		public bool ApplyShiftIsActive
		{
            get { return this.applyShiftIsActive; }
            set { 
					if (this.applyShiftIsActive != value) 
					{ 
						this.applyShiftIsActive = value; 
						base.IsDirty = true; 
					}
				}
		}
		public bool ShiftIsActive
		{
            get { return this.shiftIsActive; }
            set { 
					if (this.shiftIsActive != value) 
					{ 
						this.shiftIsActive = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Employee Employee
		{
            get { return this.employee; }
            set { 
					if (this.employee != value) 
					{ 
						this.employee = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Definition Position
		{
            get { return this.position; }
            set { 
					if (this.position != value) 
					{ 
						this.position = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Definition Team
		{
            get { return this.team; }
            set { 
					if (this.team != value) 
					{ 
						this.team = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Location EmployeeLocation
		{
            get { return this.employeeLocation; }
            set { 
					if (this.employeeLocation != value) 
					{ 
						this.employeeLocation = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Location EmployeeHomeLocation
		{
            get { return this.employeeHomeLocation; }
            set { 
					if (this.employeeHomeLocation != value) 
					{ 
						this.employeeHomeLocation = value; 
						base.IsDirty = true; 
					}
				}
		}
		public Definition Skill
		{
            get { return this.skill; }
            set { 
					if (this.skill != value) 
					{ 
						this.skill = value; 
						base.IsDirty = true; 
					}
				}
		}
		public bool ApplyEmployeeIsActive
		{
            get { return this.applyEmployeeIsActive; }
            set { 
					if (this.applyEmployeeIsActive != value) 
					{ 
						this.applyEmployeeIsActive = value; 
						base.IsDirty = true; 
					}
				}
		}
		public bool EmployeeIsActive
		{
            get { return this.employeeIsActive; }
            set { 
					if (this.employeeIsActive != value) 
					{ 
						this.employeeIsActive = value; 
						base.IsDirty = true; 
					}
				}
		}
		public DateTime DateCreated
		{
            get { return this.dateCreated; }
            set { 
					if (this.dateCreated != value) 
					{ 
						this.dateCreated = value; 
						base.IsDirty = true; 
					}
				}
		}
		public DateTime LastUpdated
		{
            get { return this.lastUpdated; }
            set { 
					if (this.lastUpdated != value) 
					{ 
						this.lastUpdated = value; 
						base.IsDirty = true; 
					}
				}
		}

        #endregion

        #region IsDirty
        /// <summary>
        /// Combines the entry's own flag with the flags of the nine referenced entities, checked in
        /// field order and skipping nulls. Each guard requires dirty to still be false, so once any
        /// source reports true the remaining children are not queried. Example: own flag false,
        /// shift null and shiftLocation dirty gives true without asking shiftCategory or anything
        /// after it.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;

                if (!dirty && this.shift != null) { dirty |= this.shift.IsDirty; }
                if (!dirty && this.shiftLocation != null) { dirty |= this.shiftLocation.IsDirty; }
                if (!dirty && this.shiftCategory != null) { dirty |= this.shiftCategory.IsDirty; }
                if (!dirty && this.employee != null) { dirty |= this.employee.IsDirty; }
                if (!dirty && this.position != null) { dirty |= this.position.IsDirty; }
                if (!dirty && this.team != null) { dirty |= this.team.IsDirty; }
                if (!dirty && this.employeeLocation != null) { dirty |= this.employeeLocation.IsDirty; }
                if (!dirty && this.employeeHomeLocation != null) { dirty |= this.employeeHomeLocation.IsDirty; }
                if (!dirty && this.skill != null) { dirty |= this.skill.IsDirty; }
                return dirty;
            }
        }
        #endregion
        #region ToString
        /// <summary>
        /// Joins the shift and the employee as formatted by string.Format, which writes a null
        /// argument as an empty string. With both null the result is ", ", so the result is never
        /// null.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            result += string.Format("{0}", this.shift);
            result += string.Format(", {0}", this.employee);
            return result;
        }
        #endregion
    }
}
