using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.Exceptions;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessRules;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Represents a Task
    /// </summary>
    public class TaskAssignment : BaseEntity
    {
        #region Locally Scoped Member Vars

        private int id;
        private int shiftAssignmentID;
        private Task task;
        private TimeSpan startTime = TimeSpan.Zero;
        private int duration;
        private int dateOffset;
        private string notes = string.Empty;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TaskAssignment()
            : base()
        {
            id = 0;
            shiftAssignmentID = 0;
            task = new Task();
            startTime = TimeSpan.Zero;
            duration = 0;
            dateOffset = 0;
            notes = string.Empty;

            // The fields are set before SetDefaults so it can override them. IsDirty is then
            // cleared so a freshly built object does not count as changed.
            SetDefaults();

            IsDirty = false;
        }

        /// <summary>
        /// Constructor including Task
        /// </summary>
        /// <param name="task"></param>
        public TaskAssignment(Task task)
            : base()
        {
            id = 0;
            shiftAssignmentID = 0;
            // The given task is kept by reference, not cloned. Edits to it show through this
            // assignment.
            this.task = task;
            startTime = TimeSpan.Zero;
            duration = 0;
            dateOffset = 0;
            notes = string.Empty;

            SetDefaults();

            IsDirty = false;
        }

        /// <summary>
        /// Constructor including ID
        /// </summary>
        /// <param name="id"></param>
        public TaskAssignment(int id)
            : this()
        {
            this.id = id;
            // The ID setter is bypassed here, but IsDirty is still reset in case of changes made
            // by the chained constructor.
            IsDirty = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="shiftAssignmentID"></param>
        /// <param name="task"></param>
        /// <param name="startTime"></param>
        /// <param name="duration"></param>
        /// <param name="dateOffset"></param>
        /// <param name="notes"></param>
        public TaskAssignment(int id, int shiftAssignmentID, Task task, TimeSpan startTime, int duration, int dateOffset, string notes)
            : this()
        {
            this.id = id;
            this.shiftAssignmentID = shiftAssignmentID;
            this.task = task;
            this.startTime = startTime;
            this.duration = duration;
            this.dateOffset = dateOffset;
            this.notes = notes;
            // Assigning fields directly skips the dirty tracking in the setters, and the final
            // reset makes a loaded object start clean.
            IsDirty = false;
        }

        #endregion

        #region Copy Methods

        /// <summary>
        /// Create a clone (creates a deep copy)
        /// </summary>
        /// <returns></returns>
        public TaskAssignment Clone()
        {
            // Create the new class
            TaskAssignment newTaskAssignment = new TaskAssignment(task);

            // Copy object state
            newTaskAssignment.ID = id;
            newTaskAssignment.ShiftAssignmentID = shiftAssignmentID;
            newTaskAssignment.Task = task.Clone();
            newTaskAssignment.StartTime = startTime;
            newTaskAssignment.Duration = duration;
            newTaskAssignment.DateOffset = dateOffset;
            newTaskAssignment.Notes = notes;

            // The setters above mark the new object dirty, so the flag is cleared again. Clone is
            // meant to compare as unchanged.
            newTaskAssignment.IsDirty = false;

            return newTaskAssignment;
        }

        /// <summary>
        /// Create a copy (has a new ID of 0)
        /// </summary>
        /// <returns></returns>
        public TaskAssignment CopyNew()
        {
            // Create the new class
            TaskAssignment newTaskAssignment = new TaskAssignment(task);

            // Copy object state
            newTaskAssignment.ID = 0;
            newTaskAssignment.ShiftAssignmentID = shiftAssignmentID;
            newTaskAssignment.Task = task.Clone();
            newTaskAssignment.StartTime = startTime;
            newTaskAssignment.Duration = duration;
            newTaskAssignment.DateOffset = dateOffset;
            newTaskAssignment.Notes = notes;

            newTaskAssignment.IsDirty = false;

            return newTaskAssignment;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { if (id != value) { id = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The ShiftAssignmentID
        /// </summary>
        public int ShiftAssignmentID
        {
            get { return shiftAssignmentID; }
            set { if (shiftAssignmentID != value) { shiftAssignmentID = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The Task
        /// </summary>
        public Task Task
        {
            get { return task; }
            // Task is compared by reference, so assigning an equal but different instance still
            // marks the object dirty.
            set { if (task != value) { task = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The StartTime
        /// </summary>
        public TimeSpan StartTime
        {
            get { return startTime; }
            set { if (startTime != value) { startTime = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The end time of the shift
        /// Datatype: TimeSpan
        /// </summary>
        public TimeSpan EndTime
        {
            // The end time is not wrapped at midnight. A 22:00 start with 180 minutes gives
            // 1.01:00:00, and DateOffset places the task on the correct working day.
            get { return startTime.Add(new TimeSpan(0, duration, 0)); }
        }

        /// <summary>
        /// The Duration (in minutes)
        /// </summary>
        public int Duration
        {
            get { return duration; }
            set { if (duration != value) { duration = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The Duration (in TimeSpan)
        /// </summary>
        public TimeSpan DurationTimeSpan
        {
            get { return Formatter.DurationToTimeSpan(duration); }
            set { Duration = Formatter.TimeSpanToDuration(value); }
        }

        /// <summary>
        /// The TimeRange
        /// </summary>
        public TimeRange TimeRange
        {
            get { return new TimeRange(StartTime, EndTime); }
        }

        /// <summary>
        /// The Date Offset from the associated DateRange start date
        /// This is used to calculate the correct working date for tasks
        /// that occur overnight.
        /// </summary>
        public int DateOffset
        {
            get { return dateOffset; }
            set { if (dateOffset != value) { dateOffset = value; base.IsDirty = true; } }
        }

        /// <summary>
        /// The Notes
        /// </summary>
        public string Notes
        {
            get { return notes; }
            // String comparison is by value, so assigning identical text does not mark the object
            // dirty.
            set { if (notes != value) { notes = value; base.IsDirty = true; } }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden to check IsDirty functions of subclasses
        /// </summary>
        public override bool IsDirty
        {
            // Dirty if this object's own flag is set or the held task reports changes. A null task
            // counts as clean.
            get
            {
                // Check locally scoped flag
                bool isDirty = base.IsDirty;

                // Check subclasses
                isDirty |= (task != null && task.IsDirty);

                return isDirty;
            }
        }

        /// <summary>
        /// Returns a textual description of the TaskAssignment
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string str = string.Empty;

            return str;
        }

        #endregion
    }
}
