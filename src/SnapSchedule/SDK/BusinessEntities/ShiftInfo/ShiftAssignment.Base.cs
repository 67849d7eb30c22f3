using System;
using System.Collections.Generic;
using System.Text;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// The entity class that holds information about ShiftAssignment.
	/// </summary>
	public class ShiftAssignment : BaseEntity
	{
		private Int32 id;
		private Shift shift;
		private EmployeeInfo.Employee employee;
		private DateTime date = DateTime.Today;
		private Boolean isOnCall;
		private Definition assignmentReason;
		private Boolean isShiftAdjusted;
		private TimeSpan adjustedStartTime = TimeSpan.Zero;
		private Int32 adjustedDuration;
		private Int32 adjustedUnpaidDuration;
		private String notes = String.Empty;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
		private List<TaskAssignment> taskAssignments;

		#region Helpers
		/// <summary>
		/// The shift assignment start time. May be the shift start time or adjusted.
		/// </summary>
		public TimeSpan StartTime
		{
			get
			{
				// When adjusted, the adjusted fields win even if the shift is not populated; the
				// shift is only consulted otherwise.
				if (this.isShiftAdjusted)
				{
					return this.adjustedStartTime;
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.StartTime;
				}
				else
				{
					// Only reached when the shift has no positive ID; the default return value
					// matters only if Fail does not throw.
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(TimeSpan);
				}
			}
		}

		/// <summary>
		/// The shift assignment end time. May be the shift end time or adjusted.
		/// </summary>
		public TimeSpan EndTime
		{
			get
			{
				if (this.isShiftAdjusted)
				{
					// End time is the adjusted start plus the adjusted minutes, so it can pass 24
					// hours; a 22:00 start with 480 minutes gives 1.06:00:00 rather than 06:00.
					return this.adjustedStartTime.Add(
							new TimeSpan(0, this.adjustedDuration, 0));
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.EndTime;
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(TimeSpan);
				}
			}
		}

		/// <summary>
		/// The shift assignment duration. May be the shift duration or adjusted.
		/// </summary>
		public Int32 Duration
		{
			get
			{
				if (this.isShiftAdjusted)
				{
					return this.adjustedDuration;
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.Duration;
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(Int32);
				}
			}
		}

		/// <summary>
		/// The shift assignment unpaid duration. May be the shift unpaid duration or adjusted.
		/// </summary>
		public Int32 UnpaidDuration
		{
			get
			{
				if (this.isShiftAdjusted)
				{
					return this.adjustedUnpaidDuration;
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.UnpaidDuration;
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(Int32);
				}
			}
		}

		/// <summary>
		/// The shift assignment paid duration. May be the shift paid duration or adjusted.
		/// </summary>
		public Int32 PaidDuration
		{
			get
			{
				// On-call is checked before adjustment, so an on-call assignment reports no
				// regular paid minutes even when adjusted; those minutes appear in
				// PaidOnCallDuration instead.
				if (this.IsOnCall)
				{
					return 0;
				}
				else if (this.isShiftAdjusted)
				{
					// Paid minutes are the adjusted duration less the adjusted unpaid minutes; 480
					// and 30 give 450. Nothing here stops a negative result when unpaid exceeds
					// duration.
					return (this.adjustedDuration - this.adjustedUnpaidDuration);
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.PaidDuration;
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(Int32);
				}
			}
		}

		/// <summary>
		/// The shift assignment paid on call duration. May be the shift paid duration or adjusted.
		/// </summary>
		public Int32 PaidOnCallDuration
		{
			get
			{
				// This mirrors PaidDuration, so for any populated assignment exactly one of the
				// two is nonzero and their sum is the paid time.
				if (!this.IsOnCall)
				{
					return 0;
				}
				else if (this.isShiftAdjusted)
				{
					return (this.adjustedDuration - this.adjustedUnpaidDuration);
				}
				else if (this.shift.ID > 0)
				{
					return this.shift.PaidDuration;
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return default(Int32);
				}
			}
		}

		/// <summary>
		/// True if the shift assignment start time has been adjusted from the shift state.
		/// </summary>
		public bool IsShiftAdjustedStartTime
		{
			get
			{
				if (this.shift.ID > 0)
				{
					// Both the flag and a real difference are needed; an adjustment that keeps the
					// shift's own start time reports false.
					return (this.isShiftAdjusted && this.StartTime != this.shift.StartTime);
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return false;
				}
			}
		}

		/// <summary>
		/// True if the shift assignment end time has been adjusted from the shift state.
		/// </summary>
		public bool IsShiftAdjustedEndTime
		{
			get
			{
				if (this.shift.ID > 0)
				{
					// EndTime is compared as a TimeSpan, so an adjusted end past midnight (for
					// example 1.06:00:00) never equals a shift end stored within the day.
					return (this.isShiftAdjusted && this.EndTime != this.shift.EndTime);
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return false;
				}
			}
		}

		/// <summary>
		/// True if the shift assignment paid duration has been adjusted from the shift state.
		/// </summary>
		public bool IsShiftAdjustedPaidDuration
		{
			get
			{
				if (this.shift.ID > 0)
				{
					// PaidDuration is zero for on-call assignments, so an adjusted on-call
					// assignment reports true here whenever the shift's paid duration is nonzero.
					return (this.isShiftAdjusted
							&& (this.PaidDuration != this.shift.PaidDuration));
				}
				else
				{
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
					return false;
				}
			}
		}

		/// <summary>
		/// The date on which the shift assignment is associated.
		/// </summary>
		/// <remarks>In a payroll period, a late night shift may end on the day after
		/// the shift time belongs. For example, in a Monday - Sunday payroll period,
		/// an employee shift begins on Sunday at 10:00 pm and ends at 6:00 am on Monday.
		/// The shift time belongs to Sunday rather than Monday. In this case, the shift 
		/// assignment date remains Monday, but shift associated date is Sunday.
		/// </remarks>
		public DateTime AssociationDate
		{
			get
			{
				DateTime associationDate = this.date;

				if (this.shift.ID > 0)
				{
					// Adjust if necessary using the association date offset
					associationDate = associationDate.AddMinutes(
							Convert.ToDouble(this.shift.AssociationDateOffset)).Date;
				}
				else
				{
					// Without a populated shift the assignment date is returned unchanged, if Fail
					// returns.
					ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
				}

				return associationDate;
			}
		}
		#endregion

		#region Serialized Properties
		/// <summary>
		/// Ths shift assignment's ID
		/// </summary>
		public Int32 ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					// Setters mark the entity dirty only on a real change, so assigning the same
					// value keeps a freshly read record clean.
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The shift being assigned
		/// </summary>
		public Shift Shift
		{
			get { return this.shift; }
			set
			{
				// Shift is compared by reference here, so assigning an equal but separate Shift
				// instance still marks the record dirty.
				if (this.shift != value)
				{
					this.shift = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The employee to whom the shift is assigned
		/// </summary>
		public EmployeeInfo.Employee Employee
		{
			get { return this.employee; }
			set
			{
				if (this.employee != value)
				{
					this.employee = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The day on which the shift is assigned
		/// </summary>
		public DateTime Date
		{
			get { return this.date; }
			set
			{
				if (this.date != value)
				{
					this.date = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// True if the shift being assigned is an on-call shift
		/// </summary>
		public Boolean IsOnCall
		{
			get { return this.isOnCall; }
			set
			{
				if (this.isOnCall != value)
				{
					this.isOnCall = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// A reason for why the shift is being assigned
		/// </summary>
		public Definition AssignmentReason
		{
			get { return this.assignmentReason; }
			set
			{
				if (this.assignmentReason != value)
				{
					this.assignmentReason = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// If the assignment is adjusted from it's shift
		/// </summary>
		public Boolean IsShiftAdjusted
		{
			get { return this.isShiftAdjusted; }
			set
			{
				if (this.isShiftAdjusted != value)
				{
					this.isShiftAdjusted = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// If adjusted, the shift assignment start time adjustment
		/// </summary>
		public TimeSpan AdjustedStartTime
		{
			get { return this.adjustedStartTime; }
			set
			{
				if (this.adjustedStartTime != value)
				{
					this.adjustedStartTime = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// If adjusted, the shift assignment duration adjusment
		/// </summary>
		public Int32 AdjustedDuration
		{
			get { return this.adjustedDuration; }
			set
			{
				if (this.adjustedDuration != value)
				{
					this.adjustedDuration = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// If adjusted, the shift assignment unpaid duration adjustment
		/// </summary>
		public Int32 AdjustedUnpaidDuration
		{
			get { return this.adjustedUnpaidDuration; }
			set
			{
				if (this.adjustedUnpaidDuration != value)
				{
					this.adjustedUnpaidDuration = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// A notes field, usually for assignment call out
		/// </summary>
		public String Notes
		{
			get { return this.notes; }
			set
			{
				if (this.notes != value)
				{
					this.notes = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The record's creation date
		/// </summary>
		public DateTime DateCreated
		{
			get { return dateCreated; }
			set
			{
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The creation date of the most recent update to any part of record
		/// </summary>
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
		/// A list of tasks assigned during this shift assignment
		/// </summary>
		public List<TaskAssignment> TaskAssignments
		{
			get { return this.taskAssignments; }
		}
		#endregion

		#region State Management
		/// <summary>
		/// Returns true if any property has changed since the class was constructed with a
		/// default constructor or since the last time the persistence object had its 
		/// Read/Save methods called.
		/// </summary>
		/// <returns>True if any property has changed to the current instance</returns>
		public override Boolean IsDirty
		{
			get
			{
				// Dirtiness also rises from the shift, employee and assignment reason, so editing
				// one of those marks this assignment dirty; task assignments are not included.
				return (base.IsDirty
					|| ((this.shift != null) && this.shift.IsDirty)
					|| ((this.employee != null) && this.employee.IsDirty)
					|| ((this.assignmentReason != null) && this.assignmentReason.IsDirty));
			}
		}
		#endregion

		/// <summary>
		/// Create an instance of an entity
		/// </summary>
		public ShiftAssignment()
		{
			this.id = 0;
			this.shift = new Shift();
			this.employee = new EmployeeInfo.Employee();
			this.date = DateTime.Today;
			this.isOnCall = false;
			this.assignmentReason = new Definition();
			this.isShiftAdjusted = false;
			this.adjustedStartTime = TimeSpan.Zero;
			this.adjustedDuration = 0;
			this.adjustedUnpaidDuration = 0;
			this.notes = String.Empty;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			this.taskAssignments = new List<TaskAssignment>();
			// SetDefaults runs after every field is set so it can override them, and the dirty
			// flag is cleared last so the setup does not count as a change.
			this.SetDefaults();
			this.IsDirty = false;
		}

		/// <summary>
		/// Create an instance of an entity
		/// </summary>
		public ShiftAssignment(Shift shift, EmployeeInfo.Employee employee,
				Definition assignmentReason)
		{
			this.id = 0;
			// These references are stored as given and may be null; a null shift makes the
			// computed time properties throw a NullReferenceException.
			this.shift = shift;
			this.employee = employee;
			this.date = DateTime.Today;
			this.isOnCall = false;
			this.assignmentReason = assignmentReason;
			this.isShiftAdjusted = false;
			this.adjustedStartTime = TimeSpan.Zero;
			this.adjustedDuration = 0;
			this.adjustedUnpaidDuration = 0;
			this.notes = String.Empty;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			this.taskAssignments = new List<TaskAssignment>();
			this.SetDefaults();
			this.IsDirty = false;
		}

		/// <summary>
		/// Create an instance of a ShiftAssignment. Sets the only the property ID
		/// </summary>
		/// <param name="id">The value for the id property</param>
		public ShiftAssignment(int id)
			: this()
		{
			// Set directly, bypassing the setter, then dirty is cleared again so an ID-only
			// instance starts clean.
			this.id = id;
			this.IsDirty = false;
		}

		/// <summary>
		/// Creates a new instance of ShiftAssignment. Sets all properties explicitly.
		/// </summary>
		/// <param name="id">The value for the id property</param>
		/// <param name="shift">The value for the shift property</param>
		/// <param name="employee">The value for the employee property</param>
		/// <param name="date">The value for the date property</param>
		/// <param name="isOnCall">The value for the isOnCall property</param>
		/// <param name="assignmentReason">The value for the assignmentReason property</param>
		/// <param name="isShiftAdjusted">The value for the isShiftAdjusted property</param>
		/// <param name="adjustedStartTime">The value for the adjustedStartTime property</param>
		/// <param name="adjustedDuration">The value for the adjustedDuration property</param>
		/// <param name="adjustedUnpaidDuration">The value for the adjustedUnpaidDuration property</param>
		/// <param name="notes">The value for the notes property</param>
		/// <param name="dateCreated">The value for the dateCreated property</param>
		/// <param name="lastUpdated">The value for the lastUpdated property</param>
		public ShiftAssignment(int id, Shift shift, EmployeeInfo.Employee employee,
				DateTime date, Boolean isOnCall, Definition assignmentReason,
				Boolean isShiftAdjusted, TimeSpan adjustedStartTime,
				Int32 adjustedDuration, Int32 adjustedUnpaidDuration, String notes,
				DateTime dateCreated, DateTime lastUpdated)
			: this()
		{
			this.id = id;
			// Chains to the default constructor first, so taskAssignments is always an empty list
			// and SetDefaults has already run before these values overwrite the fields.
			this.shift = shift;
			this.employee = employee;
			this.date = date;
			this.isOnCall = isOnCall;
			this.assignmentReason = assignmentReason;
			this.isShiftAdjusted = isShiftAdjusted;
			this.adjustedStartTime = adjustedStartTime;
			this.adjustedDuration = adjustedDuration;
			this.adjustedUnpaidDuration = adjustedUnpaidDuration;
			this.notes = notes;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}

		/// <summary>
		/// Create a clone of this ShiftAssignment object.
		/// </summary>
		/// <returns>A clone of this ShiftAssignment instance</returns>
		public ShiftAssignment Clone()
		{
			ShiftAssignment entity = new ShiftAssignment(this.shift, this.employee,
					this.assignmentReason);

			entity.ID = this.id;
			// The constructor briefly stores the source references; each is replaced by a clone so
			// the copy shares no mutable child with the source.
			entity.Shift = this.shift.Clone();
			entity.Employee = this.employee.Clone();
			entity.Date = this.date;
			entity.IsOnCall = this.isOnCall;
			entity.AssignmentReason = this.assignmentReason.Clone();
			entity.IsShiftAdjusted = this.isShiftAdjusted;
			entity.AdjustedStartTime = this.adjustedStartTime;
			entity.AdjustedDuration = this.adjustedDuration;
			entity.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
			entity.Notes = this.notes;
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;
			foreach (TaskAssignment task in this.TaskAssignments)
			{
				entity.TaskAssignments.Add(task.Clone());
			}

			// Cleared last because every setter above marked the copy dirty.
			entity.IsDirty = false;

			return entity;
		}

		/// <summary>
		/// Create a clone of this <see cref="ShiftAssignment"/> reference instance with a new
		/// ID. The clone is not dirty, it is equal to it's reference except for the
		/// primary key. Each child object will have cloned with a new ID.
		/// </summary>
		/// <returns>The new copy of this entity with all child entities copied</returns>
		public ShiftAssignment CopyNew()
		{
			ShiftAssignment entity = new ShiftAssignment(this.shift, this.employee,
					this.assignmentReason);

			// Zero marks the copy as a new record; child tasks use CopyNew so they also lose their
			// IDs.
			entity.ID = 0;
			entity.Shift = this.shift.Clone();
			entity.Employee = this.employee.Clone();
			entity.Date = this.date;
			entity.IsOnCall = this.isOnCall;
			entity.AssignmentReason = this.assignmentReason.Clone();
			entity.IsShiftAdjusted = this.isShiftAdjusted;
			entity.AdjustedStartTime = this.adjustedStartTime;
			entity.AdjustedDuration = this.adjustedDuration;
			entity.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
			entity.Notes = this.notes;
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;
			foreach (TaskAssignment task in this.TaskAssignments)
			{
				entity.TaskAssignments.Add(task.CopyNew());
			}
			entity.IsDirty = false;
			return entity;
		}

		/// <summary>
		/// User readable string representation of this entity
		/// </summary>
		public override String ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(String.Format("{0}", this.shift));
			builder.Append(String.Format(", {0}", this.employee));
			builder.Append(String.Format(", {0}", this.date.ToShortDateString()));
			return builder.ToString();
		}

		/// <summary>
		/// Checks if the given task assignment ID exists in this shift assignment.
		/// </summary>
		/// <param name="taskAssignmentID">The ID of the task assignment to check for.</param>
		/// <returns>True if the task assignment belongs to this shift assignment.</returns>
		public Boolean ContainsTaskAssignmentID(int taskAssignmentID)
		{
			foreach (TaskAssignment taskAssignment in this.taskAssignments)
			{
				if (taskAssignment.ID == taskAssignmentID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the given task ID exists in this shift assignment.
		/// </summary>
		/// <param name="taskID">The ID of the task to check for.</param>
		/// <returns>True if the task belongs to this shift assignment.</returns>
		public Boolean ContainsTaskID(int taskID)
		{
			foreach (TaskAssignment taskAssignment in this.taskAssignments)
			{
				// Task is dereferenced without a null check, so every task assignment must carry a
				// task.
				if (taskAssignment.Task.ID == taskID)
				{
					return true;
				}
			}
			return false;
		}
	}
}
