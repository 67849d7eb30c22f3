/*
 * Holds one skill record for an employee and tracks unsaved changes. Each property setter marks
 * the entity dirty only when the new value differs from the stored one, and the IsDirty getter
 * also reports dirty when the attached skill does. The constructors, Clone and CopyNew all clear
 * IsDirty as their last step, so building or copying an object does not count as an edit.
 * IsExpired compares calendar days and skips the check when the expiration date equals the SQL
 * driver's null date.
 */
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    public class EmployeeSkill : BaseEntity
    {
        private int id;
        private int employeeID;
        private Definition skill;
        private DateTime expirationDate = DateTime.Today;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #region BaseEntity - Constructors
        public EmployeeSkill()
        {
            this.id = 0;
            this.employeeID = 0;
            this.skill = new Definition();
            this.expirationDate = DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            SetDefaults();

            //Always needs to get put here after everything is initialized!
            this.IsDirty = false;
        }
        public EmployeeSkill(Definition skill)
        {
            this.id = 0;
            this.employeeID = 0;
            this.skill = skill;
            this.expirationDate = DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            SetDefaults();

            //Always needs to get put here after everything is initialized!
            this.IsDirty = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor first and then writes the field directly,
        /// bypassing the ID setter, so no change is flagged.
        /// </summary>
        public EmployeeSkill(int id) : this()
        {
            this.id = id;

            this.IsDirty = false;
        }
        /// <summary>
        /// The chained constructor first creates a default Definition, which this body then
        /// replaces with the given skill.
        /// </summary>
        public EmployeeSkill(int id, int employeeID, Definition skill, DateTime expirationDate, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.employeeID = employeeID;
            this.skill = skill;
            this.expirationDate = expirationDate;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            this.IsDirty = false;
        }
        /// <summary>
        /// Requires a non-null skill, because skill.Clone() is called on it. The constructor
        /// receives the original skill, which is then replaced through the setter by a clone, so
        /// the copy does not share the original's Definition.
        /// </summary>
        public EmployeeSkill Clone()
        {
            EmployeeSkill newObject = new EmployeeSkill(this.skill);

            newObject.ID = this.id;
            newObject.EmployeeID = this.employeeID;
            newObject.Skill = this.skill.Clone();
            newObject.ExpirationDate = this.expirationDate;
            newObject.DateCreated = this.dateCreated;
            newObject.LastUpdated = this.lastUpdated;

            //Always needs to get put here after everything is initialized!
            newObject.IsDirty = false;
            
            return newObject;
        }
        /// <summary>
        /// Matches Clone except that ID is set to 0, so the copy carries no identifier of its own.
        /// </summary>
        public EmployeeSkill CopyNew()
        {
            EmployeeSkill newObject = new EmployeeSkill(this.skill);

            newObject.ID = 0;
            newObject.EmployeeID = this.employeeID;
            newObject.Skill = this.skill.Clone();
            newObject.ExpirationDate = this.expirationDate;
            newObject.DateCreated = this.dateCreated;
            newObject.LastUpdated = this.lastUpdated;
            

            //Always needs to get put here after everything is initialized!
            newObject.IsDirty = false;

            return newObject;
        }
        #endregion

        #region BaseEntity - Properties
        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }
        public int EmployeeID
        {
            get { return this.employeeID; }
            set
            {
                if (this.employeeID != value)
                {
                    this.employeeID = value;
                    this.IsDirty = true;
                }
            }
        }
        public Definition Skill
        {
            get { return this.skill; }
            set
            {
                if (this.skill != value)
                {
                    this.skill = value;
                    this.IsDirty = true;
                }
            }
        }
        public DateTime ExpirationDate
        {
            get { return this.expirationDate; }
            set
            {
                if (this.expirationDate != value)
                {
                    this.expirationDate = value;
                    this.IsDirty = true;
                }
            }
        }
        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    this.IsDirty = true;
                }
            }
        }
        public DateTime LastUpdated
        {
            get { return this.lastUpdated; }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    this.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// A null skill counts as clean. Otherwise the entity reports dirty if its own flag or the
        /// skill's flag is set, so an edit inside the Definition shows up here even when no setter
        /// on this class was called.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                dirty |= (this.skill == null) ? false : this.skill.IsDirty;
                return dirty;
            }
        }
        #endregion

        #region BaseEntity - Methods
        /// <summary>
        /// Returns only the employee ID as text, for example "42" for employee 42, so two skills of
        /// the same employee print the same.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            str += string.Format("{0}", this.employeeID);
            
            return str;
        }
        #endregion
        /// <summary>
        /// Checks against today's date.
        /// </summary>
        public bool IsExpired()
        {
            return this.IsExpired(DateTime.Today);
        }
        /// <summary>
        /// Expiration counts from the start of the expiration day, and the time parts are ignored.
        /// With an expiration day D, any time on D or later gives true, and the day before D gives
        /// false. An expiration date equal to Sql.NullDate always gives false.
        /// </summary>
        public bool IsExpired(DateTime date)
        {
            bool expired = false;
            if (this.expirationDate != SqlDriver.SDK.Sql.NullDate)
            {
                expired = date.Date >= this.expirationDate.Date;
            }
            return expired;
        }

    }
}
