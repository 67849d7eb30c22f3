using System;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// This class contains all the properties defined for ShiftRequirement
    /// </summary>

    public class ShiftRequirement : BaseEntity
    {
        private int id;
        private Shift shift;
        private Base.Definition position;
        private Base.Definition skill;
        private Base.Definition assignmentReason;
        private DateTime date = DateTime.Today;
        private double requiredCount;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// The default construction for ShiftRequirement - only to be used by the persistence layer
        /// </summary>
        public ShiftRequirement()
        {
            id = 0;
            shift = new Shift();
            position = new Base.Definition();
            skill = new Base.Definition();
            assignmentReason = new Base.Definition();
            date = DateTime.Today;
            requiredCount = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;


            // SetDefaults runs after the fields are assigned, so any value it sets wins over the
            // ones above; IsDirty is cleared last because SetDefaults may go through setters that
            // mark the object dirty.
            this.SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// The required minimal constructor for ShiftRequirement
        /// </summary>
        /// <param name="shift"></param>
        /// <param name="position"></param>
        /// <param name="skill"></param>
        /// <param name="assignmentReason"></param>
        public ShiftRequirement(Shift shift, Base.Definition position, Base.Definition skill, Base.Definition assignmentReason)
        {
            id = 0;
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            date = DateTime.Today;
            requiredCount = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;


            this.SetDefaults();
            IsDirty = false;

        }

        /// <summary>
        /// The minimal constructor for ShiftRequirement added manually
        /// </summary>
        /// <param name="id"></param>
        public ShiftRequirement(int id)
            : this()
        {
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for ShiftRequirement - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="shift"></param>
        /// <param name="position"></param>
        /// <param name="skill"></param>
        /// <param name="assignmentReason"></param>
        /// <param name="date"></param>
        /// <param name="requiredCount"></param>
        /// <param name="notes"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public ShiftRequirement(int id, Shift shift, Base.Definition position, Base.Definition skill, Base.Definition assignmentReason, DateTime date, double requiredCount, string notes, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            this.date = date;
            this.requiredCount = requiredCount;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current ShiftRequirement object.
        /// </summary>
        /// <returns>A cloned ShiftRequirement object.</returns>
        public ShiftRequirement Clone()
        {
          // The object initializer runs after the constructor, so the references passed in are at
          // once replaced by clones of the shift and the three definitions. Setting IsDirty last
          // clears the flag those property setters raised.
          return new ShiftRequirement(shift, position, skill, assignmentReason) { ID = id, Shift = shift.Clone(), Position = position.Clone(), Skill = skill.Clone(), AssignmentReason = assignmentReason.Clone(), Date = date, RequiredCount = requiredCount, Notes = notes, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }

        /// <summary>
        /// This method clones the current ShiftRequirement object for the purpose of creating a new ShiftRequirement object.
        /// </summary>
        /// <returns>A copy of the new ShiftRequirement object.</returns>
        public ShiftRequirement CopyNew()
        {
            // Same as Clone, but ID is 0 so the copy reads as a new record when saved. Dates and
            // notes are carried over unchanged.
            return new ShiftRequirement(shift, position, skill, assignmentReason) { ID = 0, Shift = shift.Clone(), Position = position.Clone(), Skill = skill.Clone(), AssignmentReason = assignmentReason.Clone(), Date = date, RequiredCount = requiredCount, Notes = notes, DateCreated = dateCreated, LastUpdated = lastUpdated, IsDirty = false };
        }


        /// <summary>
        /// The ID of this ShiftRequirement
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
        /// The shift this ShiftRequirement applies to
        /// </summary>
        public Shift Shift
        {
            get { return shift; }
            set
            {
                // This is a reference comparison. Assigning an equal but distinct Shift instance
                // still marks the requirement dirty.
                if (shift != value)
                {
                    shift = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The position required by this ShiftRequirement
        /// </summary>
        public Base.Definition Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The skill required by this ShiftRequirement
        /// </summary>
        public Base.Definition Skill
        {
            get { return skill; }
            set
            {
                if (skill != value)
                {
                    skill = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The assignment reason of this ShiftRequirement
        /// </summary>
        public Base.Definition AssignmentReason
        {
            get { return assignmentReason; }
            set
            {
                if (assignmentReason != value)
                {
                    assignmentReason = value;
                    IsDirty = true;
                }
            }
        }
        /// <summary>
        /// The date of this ShiftRequirement
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The required count of this ShiftRequirement
        /// </summary>
        public double RequiredCount
        {
            get { return requiredCount; }
            set
            {
                // This is an exact double comparison. A value that differs only by rounding, such
                // as 0.1+0.2 against 0.3, counts as a change.
                if (requiredCount != value)
                {
                    requiredCount = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The notes of this ShiftRequirement
        /// </summary>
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

        /// <summary>
        /// The creation date of this ShiftRequirement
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
        /// The last date this ShiftRequirement was updated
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
        /// Is the ShiftRequirement object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                // The requirement is dirty if it changed itself or if any referenced child
                // changed. A null child counts as clean, so the getter does not throw when a
                // reference was cleared.
                bool isDirty = base.IsDirty;
                isDirty |= shift != null && shift.IsDirty;
                isDirty |= position != null && position.IsDirty;
                isDirty |= skill != null && skill.IsDirty;
                isDirty |= assignmentReason != null && assignmentReason.IsDirty;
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
            value += string.Format("{0}", shift);
            // ToShortDateString follows the current culture, so this text can differ between
            // machines. Use it only for display, never for matching.
            value += string.Format(", {0}", date.ToShortDateString());
            return value;
        }

    }
}
