using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
    /// <summary>
    /// One entry of a repeating shift pattern: which shift falls on a given pattern and day number
    /// within a pattern.
    /// </summary>
    public class ShiftPatternEntry : BaseEntity
    {
        #region Private Properties

        private int id;
        private int shiftPatternID;
        private int patternNumber;
		private int dayNumber;
        private Shift shift;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #endregion

        #region Constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        public ShiftPatternEntry()
            : base()
        {
			id = 0;
			shiftPatternID = 0;
            patternNumber = 0;
			dayNumber = 0;
			shift = new Shift();
			dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            // SetDefaults runs after the fields are set and may change them, so IsDirty is cleared
            // afterwards to make a new entry start clean.
            SetDefaults();
			IsDirty = false;
        }


		/// <summary>
		/// Class constructor.
		/// </summary>
		public ShiftPatternEntry(Shift shift)
			: base()
		{
			id = 0;
			shiftPatternID = 0;
			patternNumber = 0;
			dayNumber = 0;
			this.shift = shift;
			dateCreated = DateTime.Today;
			lastUpdated = DateTime.Today;

			SetDefaults();
			IsDirty = false;
		}

		/// <summary>
        /// Class constructor.
        /// </summary>
		/// <param name="id">ShiftPatternEntry ID</param>
        public ShiftPatternEntry( int id )
            : this()
        {
			this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="id">ShiftPatternEntry ID</param>
		/// <param name="shiftPatternID">ShiftPattern ID</param>
		/// <param name="patternNumber">Pattern number in pattern</param>
		/// <param name="dayNumber">Day number in pattern</param>
		/// <param name="shift">Shift entry for this pattern entry</param>
		/// <param name="dateCreated">When was this created</param>
		/// <param name="lastUpdated">When was this last updated</param>
        public ShiftPatternEntry( int id, int shiftPatternID, int patternNumber, int dayNumber, Shift shift, DateTime dateCreated, DateTime lastUpdated )
            : this()
        {
            this.id = id;
			this.shiftPatternID = shiftPatternID;
            this.patternNumber = patternNumber;
			this.dayNumber = dayNumber;
			this.shift = shift;
			this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

			IsDirty = false;
        }
		#endregion

		#region Public Methods

        /// <summary>
		/// Creates a duplicate of a ShiftPatternEntry.
        /// </summary>
		public ShiftPatternEntry Clone()
        {
            // The initializer sets properties, which marks the copy dirty, so IsDirty = false is
            // set last; the shift is replaced by its own clone so the copy does not share it.
            ShiftPatternEntry shiftPatternEntry = new ShiftPatternEntry( shift )
                {
					ID = this.id,
					ShiftPatternID = this.shiftPatternID,
                    PatternNumber = this.patternNumber,
					DayNumber = this.dayNumber,
					Shift = this.shift.Clone(),
					DateCreated = this.dateCreated,
					LastUpdated = this.lastUpdated,
					IsDirty = false
				};
			return shiftPatternEntry;
        }

		/// <summary>
		/// Create a new copy of a ShiftPatternEntry.
		/// </summary>
		public ShiftPatternEntry CopyNew()
		{
			// Same as Clone except ID 0, which marks the copy as a record that has not yet been
			// saved.
			ShiftPatternEntry shiftPatternEntry = new ShiftPatternEntry( shift )
				{
					ID = 0,
					ShiftPatternID = this.shiftPatternID,
					PatternNumber = this.patternNumber,
					DayNumber = this.dayNumber,
					Shift = this.shift.Clone(),
					DateCreated = this.dateCreated,
					LastUpdated = this.lastUpdated,
					IsDirty = false
				};
			return shiftPatternEntry;
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the shift pattern entry ID
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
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
        /// Gets or sets the shift pattern ID.
        /// </summary>
        public int ShiftPatternID
        {
            get
            {
                return shiftPatternID;
            }
            set
            {
                if (shiftPatternID != value)
                {
					shiftPatternID = value;
                    IsDirty = true;
                }
            }
        }

		/// <summary>
		/// Gets or sets the pattern the shift belongs to
		/// </summary>
        public int PatternNumber
        {
            get
            {
				return patternNumber;
            }
            set
            {
				if (patternNumber != value)
                {
					patternNumber = value;
                    IsDirty = true;
                }
            }
        }

		/// <summary>
		/// Gets or sets the pattern day the shift belongs to
		/// </summary>
		public int DayNumber
		{
			get
			{
				return dayNumber;
			}
			set
			{
				if (dayNumber != value)
				{
					dayNumber = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the shift
		/// </summary>
		public Shift Shift
		{
			get
			{
				return shift;
			}
			set
			{
				// Compares references, so assigning a different Shift object with equal values
				// still marks the entry dirty.
				if (shift != value)
				{
					shift = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the date created.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}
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
        /// Gets or sets the date last updated.
        /// </summary>
        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
            }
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
		/// Gets or sets a boolean to indicate the dirty state of the object.
		/// </summary>
		public override bool IsDirty
		{
			// An entry also counts as dirty when its shift has unsaved changes, even if none of
			// its own fields changed.
			get
			{
				bool dirty = base.IsDirty;

				// Shift may be null when set through the property or a constructor, so it is
				// checked before use.
				if (shift != null)
				{
					dirty |= shift.IsDirty;
				}
				return dirty;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
        {
			string str = string.Empty;
			// Shows the shift's text; a null shift gives an empty string.
			str += String.Format("{0}", shift);
			return str;
        }
		#endregion
	}
}
