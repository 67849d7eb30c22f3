/*
 * Links a Shift to a shift premium policy by ID as a change-tracked entity. Each setter marks
 * IsDirty only when the value actually changes, and the IsDirty override also reports dirty when
 * the held Shift is dirty. Clone and CopyNew return copies holding a cloned Shift, with CopyNew
 * resetting ID to 0.
 */
using System;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	public class ShiftPremiumPolicyShift : BaseEntity
	{
		#region Private Variables
		private int id;
		private int shiftPremiumPolicyID;
		private Shift shift;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
		#endregion

		#region public ShiftPremiumPolicyShift() constructor 
		public ShiftPremiumPolicyShift() : base()
		{
			this.id = 0;
			this.shiftPremiumPolicyID = 0;
			// The default constructor always makes a fresh Shift, so Shift is non-null unless set
			// otherwise.
			this.shift = new Shift();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			// IsDirty is reset after SetDefaults, so a new object starts clean whatever
			// SetDefaults changed.
			SetDefaults();
			IsDirty = false; // set cache state
		}
		#endregion

		#region public ShiftPremiumPolicyShift(Shift shift) constructor
		public ShiftPremiumPolicyShift(Shift shift) : base()
		{
			this.id = 0;
			this.shiftPremiumPolicyID = 0;
			// Unlike the default constructor, this one stores the given Shift as is, including
			// null.
			this.shift = shift;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			SetDefaults();
			IsDirty = false; // set cache state
		}
		#endregion

		#region public ShiftPremiumPolicyShift(int id) constructor
		/// <summary>
		/// Chains to the parameterless constructor, so it also gets a new Shift and defaults before
		/// the ID is set.
		/// </summary>
		public ShiftPremiumPolicyShift(int id) : this()
		{
			this.id = id;
			IsDirty = false; // set cache state
		}
		#endregion

		#region public ShiftPremiumPolicyShift(int id, int shiftPremiumPolicyID, Shift shift, DateTime dateCreated, DateTime lastUpdated) constructor
		public ShiftPremiumPolicyShift(int id, int shiftPremiumPolicyID, Shift shift, 
			DateTime dateCreated, DateTime lastUpdated) : this()
		{
			this.id = id;
			this.shiftPremiumPolicyID = shiftPremiumPolicyID;
			this.shift = shift;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			IsDirty = false; // set cache state
		}
		#endregion

		#region Deep copy handling method
		public ShiftPremiumPolicyShift Clone()
		{
			// The original shift passed to the constructor is replaced by its clone in the
			// initializer. IsDirty = false comes last so the setter calls before it leave the copy
			// clean, though the getter still reports dirty if the cloned Shift is dirty.
			return new ShiftPremiumPolicyShift(shift)
			{
				ID = this.id,
				ShiftPremiumPolicyID = this.shiftPremiumPolicyID,
				Shift = this.shift.Clone(),
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false
			};
		}

		/// <summary>
		/// Same as Clone except ID is 0; the policy ID and both dates are kept.
		/// </summary>
		public ShiftPremiumPolicyShift CopyNew()
		{
			return new ShiftPremiumPolicyShift(shift)
			{
				ID = 0,
				ShiftPremiumPolicyID = this.shiftPremiumPolicyID,
				Shift = this.shift.Clone(),
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false
			};
		}
		#endregion

		#region ShiftPremiumPolicyShift() Read-Write properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if(this.id != value)
				{
					this.id = value;
					IsDirty = true;
				}
			}
		}

		public int ShiftPremiumPolicyID
		{
			get { return this.shiftPremiumPolicyID; }
			set 
			{
				if(this.shiftPremiumPolicyID != value)
				{
					this.shiftPremiumPolicyID = value;
					IsDirty = true;
				}
			}
		}

		public Shift Shift
		{
			get { return this.shift; }
			set
			{
				// Assigning the same Shift instance again does not mark the entity dirty.
				if(this.shift != value)
				{
					this.shift = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if(this.dateCreated != value)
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
				if(this.lastUpdated != value)
				{
					this.lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		#endregion
		#region BaseEntity overrides

		public override bool IsDirty
		{
			get
			{
				bool result = base.IsDirty;
				// The entity counts as dirty when its own fields changed or its non-null Shift is
				// dirty, e.g. editing the Shift alone makes this return true.
				result = result || (this.shift != null && this.shift.IsDirty);
				return result;
			}
		}

		public override string ToString()
		{
			string result = string.Empty;
			// A null shift formats as an empty string, so ToString never returns null.
			result = result + string.Format("{0}", this.shift);
			return result;
		}

		#endregion

	}
}
