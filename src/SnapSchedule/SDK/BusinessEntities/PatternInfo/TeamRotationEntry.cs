/*
 * Links a team Definition to a team rotation by its ID, together with rotation and pattern numbers
 * and creation and update dates. Setters flag the entry dirty only when a value changes. IsDirty
 * also reports the team Definition's flag. Clone and CopyNew produce copies with their own cloned
 * team, and CopyNew sets the ID to 0.
 */
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
	// ========================================================================
	//   CLASS: TeamRotationEntry
	// ========================================================================
	public class TeamRotationEntry : BaseEntity
	{
		private int id;
		private int teamRotationID;
		private Definition team;
		private int rotationNumber;
		private int patternNumber;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;


		// ================================================================
		//   Constructors.
		// ================================================================
		#region Constructors

		public TeamRotationEntry()
		{
			this.id = 0;
			this.teamRotationID = 0;
			this.team = new Definition();
			this.rotationNumber = 0;
			this.patternNumber = 0;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}
		
		/// <summary>
		/// Keeps the given Definition reference as is. Later edits to that Definition therefore
		/// show up in this entry and in its IsDirty.
		/// </summary>
		public TeamRotationEntry(Definition team)
		{
			this.id = 0;
			this.teamRotationID = 0;
			this.team = team;
			this.rotationNumber = 0;
			this.patternNumber = 0;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}

		public TeamRotationEntry(int id)
			: this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		/// <summary>
		/// Runs the parameterless constructor first, which builds a placeholder Definition and
		/// applies the defaults. The arguments then overwrite the fields directly, so none of them
		/// marks the entry dirty.
		/// </summary>
		public TeamRotationEntry(int id, 
			int teamRotationID, 
			Definition team,
			int rotationNumber, 
			int patternNumber, 
			DateTime dateCreated, 
			DateTime lastUpdated)
			: this()
		{
			this.id = id;
			this.teamRotationID = teamRotationID;
			this.team = team;
			this.rotationNumber = rotationNumber;
			this.patternNumber = patternNumber;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Starts from the shared team reference and replaces it with team.Clone() in the
		/// initializer. IsDirty = false comes last to clear any flag the setters raised.
		/// </summary>
		public TeamRotationEntry Clone()
		{
			return new TeamRotationEntry(this.team) {
				ID = this.id,
				TeamRotationID = this.teamRotationID,
				Team = this.team.Clone(),
				RotationNumber = this.rotationNumber,
				PatternNumber = this.patternNumber,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false};
		}

		/// <summary>
		/// Differs from Clone only in setting ID to 0; TeamRotationID and both numbers are kept.
		/// </summary>
		public TeamRotationEntry CopyNew()
		{
			return new TeamRotationEntry(this.team) {
				ID = 0,
				TeamRotationID = this.teamRotationID,
				Team = this.team.Clone(),
				RotationNumber = this.rotationNumber,
				PatternNumber = this.patternNumber,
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
		
        public int TeamRotationID
		{
			get { return this.teamRotationID; }
			set
			{
				if (this.teamRotationID != value)
				{
					this.teamRotationID = value;
					this.IsDirty = true;
				}
			}
		}
		
		public Definition Team
		{
			get { return this.team; }
			set
			{
				if (this.team != value)
				{
					this.team = value;
					this.IsDirty = true;
				}
			}
		}
		
		public int RotationNumber
		{
			get { return this.rotationNumber; }
			set
			{
				if (this.rotationNumber != value)
				{
					this.rotationNumber = value;
					this.IsDirty = true;
				}
			}
		}
		
		public int PatternNumber
		{
			get { return this.patternNumber; }
			set
			{
				if (this.patternNumber != value)
				{
					this.patternNumber = value;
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
		/// A change inside the team Definition makes the entry dirty even when its own flag is
		/// clear.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				isDirty |= (this.team != null && this.team.IsDirty);
				return isDirty;
			}
		}
		#endregion

		#region Inherited Methods
		/// <summary>
		/// Returns an empty string whatever the field values are.
		/// </summary>
		public override string ToString()
		{
			string s = string.Empty;
			return s;
		}
		#endregion
	}
}
