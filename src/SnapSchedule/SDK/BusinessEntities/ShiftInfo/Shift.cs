/*
 * Describes a work shift: code, description, Location, category Definition, start time, length in
 * minutes with an unpaid part, allowed weekdays as a bit mask, display colors, notes, a date
 * offset, an active flag and custom data. Each property setter raises the inherited IsDirty flag
 * only when the value changes. The IsDirty getter also reports changes inside the location,
 * category or custom data. Constructors and both copy methods clear the flag last, so new or
 * copied shifts start clean. The draw helpers derive the end time, paid minutes, colors and
 * per-day applicability from the stored fields.
 */
#region Using Directives
using System;
using System.Drawing;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	public class Shift : BaseEntity
	{
		public Shift()
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;

			this.location = new Location();
			this.shiftCategory = new Definition();

			this.startTime = TimeSpan.Zero;
			this.duration = 0;
			this.applicableDayMask = 255;	// Default to all days
			this.unpaidDuration = 0;

			this.shortcutKey = string.Empty;
			this.foregroundColorValue = 0;
			this.backgroundColorValue = 0;
			this.notes = string.Empty;

			this.associationDateOffset = 0;

			this.isActive = true;
			this.customInfo = new CustomInfo();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			this.SetDefaults();

			this.IsDirty = false;
		}

		/// <summary>
		/// Keeps the three passed objects as given, without copying them; Clone and CopyNew rely on
		/// this and then replace them.
		/// </summary>
		public Shift(
			Location location,
			Definition shiftCategory,
			CustomInfo customInfo)
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;

			this.location = location;
			this.shiftCategory = shiftCategory;

			this.startTime = TimeSpan.Zero;
			this.duration = 0;
			this.applicableDayMask = 255; // Default to all days
			this.unpaidDuration = 0;

			this.shortcutKey = string.Empty;
			this.foregroundColorValue = 0;
			this.backgroundColorValue = 0;
			this.notes = string.Empty;

			this.associationDateOffset = 0;

			this.isActive = true;
			this.customInfo = customInfo;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			this.SetDefaults();

			this.IsDirty = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor for every default, then writes the ID straight
		/// to the field, so change tracking is bypassed.
		/// </summary>
		public Shift(
			int id) : this()
		{
			this.id = id;

			this.IsDirty = false;
		}

		/// <summary>
		/// The passed objects replace the defaults built by the chained constructor and are kept
		/// without copying.
		/// </summary>
		public Shift(
			int id,
			string code,
			string description,
			Location location,
			Definition shiftCategory,
			TimeSpan startTime,
			int duration,
			int applicableDayMask,
			int unpaidDuration,
			string shortcutKey,
			int foregroundColorValue,
			int backgroundColorValue,
			string notes,
			int associationDateOffset,
			bool isActive,
			CustomInfo customInfo,
			DateTime dateCreated,
			DateTime lastUpdated) : this()
		{
			this.id = id;
			this.code = code;
			this.description = description;

			this.location = location;
			this.shiftCategory = shiftCategory;

			this.startTime = startTime;
			this.duration = duration;
			this.applicableDayMask = applicableDayMask;
			this.unpaidDuration = unpaidDuration;

			this.shortcutKey = shortcutKey;
			this.foregroundColorValue = foregroundColorValue;
			this.backgroundColorValue = backgroundColorValue;
			this.notes = notes;

			this.associationDateOffset = associationDateOffset;

			this.isActive = isActive;
			this.customInfo = customInfo;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;

			this.IsDirty = false;
		}

		/// <summary>
		/// Passes the shared location, category and custom data to the constructor, then replaces
		/// each with its own clone through the setters so the copy shares none of them. The setters
		/// raise the dirty flag along the way. The final reset clears the base flag, while the
		/// getter still reports true if any cloned child is dirty.
		/// </summary>
		public Shift Clone()
		{
			Shift shift = new Shift(
				this.location, 
				this.shiftCategory, 
				this.customInfo);

			shift.ID = this.id;
			shift.Code = this.code;
			shift.Description = this.description;
			shift.Location = this.location.Clone();
			shift.ShiftCategory = this.shiftCategory.Clone();
			shift.StartTime = this.startTime;
			shift.Duration = this.duration;
			shift.ApplicableDayMask = this.applicableDayMask;
			shift.UnpaidDuration = this.unpaidDuration;
			shift.ShortcutKey = this.shortcutKey;
			shift.ForegroundColorValue = this.foregroundColorValue;
			shift.BackgroundColorValue = this.backgroundColorValue;
			shift.Notes = this.notes;

			shift.AssociationDateOffset = this.associationDateOffset;

			shift.IsActive = this.isActive;
			shift.CustomInfo = this.customInfo.Clone();
			shift.DateCreated = this.dateCreated;
			shift.LastUpdated = this.lastUpdated;

			shift.IsDirty = false;

			return shift;
		}

		/// <summary>
		/// Differs from Clone in two places: the ID is zero, the value a new shift has, and the
		/// custom data comes from CustomInfo.CopyNew rather than Clone.
		/// </summary>
		public Shift CopyNew()
		{
			Shift shift = new Shift(
				this.location, 
				this.shiftCategory, 
				this.customInfo);

			shift.ID = 0;
			shift.Code = this.code;
			shift.Description = this.description;
			shift.Location = this.location.Clone();
			shift.ShiftCategory = this.shiftCategory.Clone();
			shift.StartTime = this.startTime;
			shift.Duration = this.duration;
			shift.ApplicableDayMask = this.applicableDayMask;
			shift.UnpaidDuration = this.unpaidDuration;
			shift.ShortcutKey = this.shortcutKey;
			shift.ForegroundColorValue = this.foregroundColorValue;
			shift.BackgroundColorValue = this.backgroundColorValue;
			shift.Notes = this.notes;

			shift.AssociationDateOffset = this.associationDateOffset;

			shift.IsActive = this.isActive;
			shift.CustomInfo = this.customInfo.CopyNew();
			shift.DateCreated = this.dateCreated;
			shift.LastUpdated = this.lastUpdated;

			shift.IsDirty = false;

			return shift;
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

		public string Code
		{
			get { return this.code; }
			set
			{
				if (this.code != value)
				{
					this.code = value;
					IsDirty = true;
				}
			}
		}

		public string Description
		{
			get { return this.description; }
			set
			{
				if (this.description != value)
				{
					this.description = value;
					IsDirty = true;
				}
			}
		}

		public Location Location
		{
			get { return this.location; }
			set
			{
				if (this.location != value)
				{
					this.location = value;
					IsDirty = true;
				}
			}
		}

		public Definition ShiftCategory
		{
			get { return this.shiftCategory; }
			set
			{
				if (this.shiftCategory != value)
				{
					this.shiftCategory = value;
					IsDirty = true;
				}
			}
		}

		public TimeSpan StartTime
		{
			get { return this.startTime; }
			set
			{
				if (this.startTime != value)
				{
					this.startTime = value;
					IsDirty = true;
				}
			}
		}

		public int Duration
		{
			get { return this.duration; }
			set
			{
				if (this.duration != value)
				{
					this.duration = value;
					IsDirty = true;
				}
			}
		}

		public int ApplicableDayMask
		{
			get { return this.applicableDayMask; }
			set
			{
				if (this.applicableDayMask != value)
				{
					this.applicableDayMask = value;
					IsDirty = true;
				}
			}
		}

		public int UnpaidDuration
		{
			get { return this.unpaidDuration; }
			set
			{
				if (this.unpaidDuration != value)
				{
					this.unpaidDuration = value;
					IsDirty = true;
				}
			}
		}

		public string ShortcutKey
		{
			get { return this.shortcutKey; }
			set
			{
				if (this.shortcutKey != value)
				{
					this.shortcutKey = value;
					IsDirty = true;
				}
			}
		}

		public int ForegroundColorValue
		{
			get { return this.foregroundColorValue; }
			set
			{
				if (this.foregroundColorValue != value)
				{
					this.foregroundColorValue = value;
					IsDirty = true;
				}
			}
		}

		public int BackgroundColorValue
		{
			get { return this.backgroundColorValue; }
			set
			{
				if (this.backgroundColorValue != value)
				{
					this.backgroundColorValue = value;
					IsDirty = true;
				}
			}
		}

		public string Notes
		{
			get { return this.notes; }
			set
			{
				if (this.notes != value)
				{
					this.notes = value;
					IsDirty = true;
				}
			}
		}

		public int AssociationDateOffset
		{
			get { return this.associationDateOffset; }
			set
			{
				if (this.associationDateOffset != value)
				{
					this.associationDateOffset = value;
					IsDirty = true;
				}
			}
		}

		public bool IsActive
		{
			get { return this.isActive; }
			set
			{
				if (this.isActive != value)
				{
					this.isActive = value;
					IsDirty = true;
				}
			}
		}

		public CustomInfo CustomInfo
		{
			get { return this.customInfo; }
			set
			{
				if (this.customInfo != value)
				{
					this.customInfo = value;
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

		/// <summary>
		/// A shift counts as changed when its own flag is set or when any non-null location,
		/// category or custom data reports a change. Editing a child object therefore marks the
		/// shift without going through its setters.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool dirty = base.IsDirty;

				dirty |= (this.location != null && this.location.IsDirty);
				dirty |= (this.shiftCategory != null && this.shiftCategory.IsDirty);
				dirty |= (this.customInfo != null && this.customInfo.IsDirty);

				return dirty;
			}
		}

		#endregion

		public override string ToString()
		{
			string description = string.Empty;

			description += string.Format("{0}", this.description);

			return description;
		}

		#region Draw Helpers

		public TimeSpan EndTime
        {
            // Adds the duration in minutes to the start time without wrapping at midnight. A 22:00
            // start with 480 minutes gives 1.06:00:00, one day and six hours.
            get { return this.startTime.Add(new TimeSpan(0, this.duration, 0)); }
        }

		public int PaidDuration
		{
			// Subtracts the unpaid minutes with no lower bound. For example, 480 with 30 unpaid
			// gives 450, and an unpaid value above the duration gives a negative result.
			get { return Duration - UnpaidDuration; }
		}

		public Color BackgroundColor
        {
            // Color.FromArgb reads the int as packed alpha, red, green and blue bytes, so the
            // default value 0 comes back as black with zero alpha.
            get { return Color.FromArgb(this.backgroundColorValue); }

            // Goes through the BackgroundColorValue property rather than the field, so the dirty
            // flag is raised when the color changes.
            set { this.BackgroundColorValue = value.ToArgb(); }
        }

        public Color ForegroundColor
        {
            get { return Color.FromArgb(this.foregroundColorValue); }

            set { this.ForegroundColorValue = value.ToArgb(); }
        }

        /// <summary>
        /// The bit index is the DayOfWeek number, Sunday 0 through Saturday 6, so with the default
        /// mask 255 every day tests true.
        /// </summary>
        public bool IsApplicableDay(DayOfWeek dayOfWeek)
        {
            return MathUtility.TestBit(this.applicableDayMask, (int)dayOfWeek);
        }

        /// <summary>
        /// Edits a copy of the mask and assigns it through the property, so the shift is marked
        /// dirty only when the bit actually flipped. For example, clearing Sunday on mask 255 gives
        /// 254.
        /// </summary>
        public void SetApplicableDay(DayOfWeek dayOfWeek, bool value)
        {
            // Create new mask
            int mask = this.applicableDayMask;

            if (value)
            {
                MathUtility.SetBit(ref mask, (int)dayOfWeek);
            }
            else
            {
                MathUtility.ClearBit(ref mask, (int)dayOfWeek);
            }

            // Reset value
            this.ApplicableDayMask = mask;
        }

		#endregion

		#region Private Members
		private int					id;
		private string				code = string.Empty;
		private string				description = string.Empty;

		private Location			location;			// Where the shift applies
		private Definition			shiftCategory;		// To categorize shifts
		
		private TimeSpan			startTime = TimeSpan.Zero;
		private int					duration;			// Duration in minutes
		/// <summary>
		/// Bits 0 through 6 follow DayOfWeek; the default 255 also sets bit 7, which no day reads.
		/// </summary>
		private int					applicableDayMask = 255;
		private int					unpaidDuration;

		private string				shortcutKey	= string.Empty;
		/// <summary>
		/// Both color values hold packed ARGB ints that the ForegroundColor and BackgroundColor
		/// properties convert to and from Color.
		/// </summary>
		private int					foregroundColorValue;
		private int					backgroundColorValue;
		private string				notes = string.Empty;

		private int					associationDateOffset;

		private bool				isActive = true;
		private CustomInfo			customInfo;

		private DateTime			dateCreated = DateTime.Today;
		private DateTime			lastUpdated = DateTime.Today;
		#endregion
	}
}
