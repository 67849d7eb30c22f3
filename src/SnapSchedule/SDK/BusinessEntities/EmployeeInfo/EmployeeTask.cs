/*
 * Holds one employee–task link with creation and update dates and tracks whether it has changed.
 * Each setter flags the object dirty only when the new value differs. IsDirty also reports dirty
 * when the linked Task is. Clone and CopyNew build copies with their own cloned Task, and CopyNew
 * resets the ID to 0.
 */
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	// ========================================================================
	//   CLASS: EmployeeTask
	// ========================================================================
	public class EmployeeTask : BaseEntity
	{
		private int id;
		private int employeeID;
		private Task task;
		/// <summary>
		/// DateTime.Today is midnight of the current day. A link created at 14:30 therefore gets
		/// 00:00 of that date in both date fields.
		/// </summary>
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;


		// ================================================================
		//   Constructors.
		// ================================================================
		#region Constructors

		public EmployeeTask()
		{
			this.id = 0;
			this.employeeID = 0;
			this.task = new Task();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}
		
		public EmployeeTask(Task task)
		{
			this.id = 0;
			this.employeeID = 0;
			this.task = task;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}

		/// <summary>
		/// Assigns the field rather than the ID property, so the given id does not mark the object
		/// dirty.
		/// </summary>
		public EmployeeTask(int id)
			: this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		public EmployeeTask(int id, 
			int employeeID, 
			Task task,
			DateTime dateCreated, 
			DateTime lastUpdated)
			: this()
		{
			this.id = id;
			this.employeeID = employeeID;
			this.task = task;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Object initializer assignments run in order through the setters, which can mark the copy
		/// dirty. IsDirty = false is listed last so it clears that flag. The copy's Task is a
		/// clone, so no Task is shared with this object.
		/// </summary>
		public EmployeeTask Clone()
		{
			return new EmployeeTask(this.task) {
				ID = this.id,
				EmployeeID = this.employeeID,
				Task = this.task.Clone(),
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false};
		}

		public EmployeeTask CopyNew()
		{
			return new EmployeeTask(this.task) {
				ID = 0,
				EmployeeID = this.employeeID,
				Task = this.task.Clone(),
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false};
		}
		#endregion

		#region Properties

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
		
		public Task Task
		{
			get { return this.task; }
			set
			{
				if (this.task != value)
				{
					this.task = value;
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
		/// A change inside Task makes this link dirty even after IsDirty = false, because clearing
		/// the flag here does not clear the Task's own flag.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				isDirty |= (this.task != null && this.task.IsDirty);
				return isDirty;
			}
		}
		#endregion

		#region Inherited Methods
		/// <summary>
		/// Shows only the employee ID, so a link with employeeID 42 prints "42".
		/// </summary>
		public override string ToString()
		{
			string s = string.Empty;
			s += String.Format("{0}", this.employeeID);
			return s;
		}
		#endregion
	}
}
