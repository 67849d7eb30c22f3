/*
 * Holds one link between an employee and an assignment reason: a numeric ID, the employee's ID, a
 * Definition for the reason, and created and updated dates. Each property setter raises the
 * inherited IsDirty flag only when the new value differs. The IsDirty getter also reports a change
 * held inside the Definition. Constructors and both copy methods set their fields and then clear
 * the flag, so a freshly built or copied entity starts clean.
 */
#region Using Directives
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	public class EmployeeAssignmentReason : BaseEntity
	{
		public EmployeeAssignmentReason()
		{
			this.id = 0;
			this.employeeID = 0;
			this.assignmentReason = new Definition();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			this.SetDefaults();

			this.IsDirty = false;
		}

		/// <summary>
		/// Stores the given Definition without copying it, so the caller and this entity share one
		/// instance.
		/// </summary>
		public EmployeeAssignmentReason(
			Definition assignmentReason)
		{
			this.id = 0;
			this.employeeID = 0;
			this.assignmentReason = assignmentReason;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			this.SetDefaults();

			this.IsDirty = false;
		}

		/// <summary>
		/// Runs the parameterless constructor first for every default, then writes the ID straight
		/// to the field, which bypasses the setter's change tracking.
		/// </summary>
		public EmployeeAssignmentReason(
			int id) : this()
		{
			this.id = id;

			this.IsDirty = false;
		}

		public EmployeeAssignmentReason(
			int id,
			int employeeID,
			Definition assignmentReason,
			DateTime dateCreated,
			DateTime lastUpdated) : this()
		{
			this.id = id;
			this.employeeID = employeeID;
			this.assignmentReason = assignmentReason;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;

			this.IsDirty = false;
		}

		/// <summary>
		/// Builds the copy around the shared Definition, then swaps in a clone of it through the
		/// setter so the copy shares nothing. The setters raise the flag along the way and the
		/// final reset clears it, but the getter still reports true if the cloned Definition is
		/// itself dirty.
		/// </summary>
		public EmployeeAssignmentReason Clone()
		{
			EmployeeAssignmentReason entity = new EmployeeAssignmentReason(this.assignmentReason);

			entity.ID = this.id;
			entity.EmployeeID = this.employeeID;
			entity.AssignmentReason = this.assignmentReason.Clone();
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;

			entity.IsDirty = false;

			return entity;
		}

		/// <summary>
		/// Same as Clone except that the ID is zero, the value a newly constructed entity has.
		/// </summary>
		public EmployeeAssignmentReason CopyNew()
		{
			EmployeeAssignmentReason entity = new EmployeeAssignmentReason(this.assignmentReason);

			entity.ID = 0;
			entity.EmployeeID = this.employeeID;
			entity.AssignmentReason = this.assignmentReason.Clone();
			entity.DateCreated = this.dateCreated;
			entity.LastUpdated = this.lastUpdated;

			entity.IsDirty = false;

			return entity;
		}

		#region Properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					IsDirty = true;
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
					IsDirty = true;
				}
			}
		}

		public Definition AssignmentReason
		{
			get { return this.assignmentReason; }
			set
			{
				if (this.assignmentReason != value)
				{
					this.assignmentReason = value;
					IsDirty = true;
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
					IsDirty = true;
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
					IsDirty = true;
				}
			}
		}

		public override bool IsDirty
		{
			get
			{
				bool dirty = base.IsDirty;

				dirty |= (this.assignmentReason != null && this.assignmentReason.IsDirty);

				return dirty;
			}
		}
		#endregion

		public override string ToString()
		{
			string description = string.Empty;

			// An employee ID of 42 yields the text 42.
			description += string.Format("{0}", this.employeeID);

			return description;
		}

		#region Private Members
		private int				id;
		private int				employeeID;
		private Definition		assignmentReason;

		private DateTime		dateCreated = DateTime.Today;
		private DateTime		lastUpdated = DateTime.Today;
		#endregion
	}
}
