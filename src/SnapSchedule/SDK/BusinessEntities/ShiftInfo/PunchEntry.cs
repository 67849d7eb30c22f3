using System;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Represents a punch (also known as a "time clock punch") into the timeclock device.
    /// </summary>
    public class PunchEntry : BaseEntity
    {
        #region Common Members

        // common private data
        private int id;
        private int punchID;
        private int punchTypeValue;
        private DateTime punchDate = DateTime.Today;
        private string deviceIdentifier = string.Empty;	// either ANI or MAC address
        private double deviceLatitude;					// latitude
        private double deviceLongitude;				    // longitude
        private Definition punchReason;
        private string notes = string.Empty;
        private bool isAdjusted;
        /// <summary>
        /// Whole days, per the integer type. Copied and compared like the other fields.
        /// </summary>
        private int dateOffset;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Construct a new <see cref="PunchEntry"/> object with default values.
        /// </summary>
        public PunchEntry()
        {
            // initialize members to default values
            this.id = 0;
            this.punchID = 0;
            this.punchTypeValue = 0;
            this.punchDate = DateTime.Today;
            this.deviceIdentifier = string.Empty;
            this.deviceLatitude = 0;
            this.deviceLongitude = 0;
            // Starts with an empty Definition rather than null, so Clone can call Clone on it.
            this.punchReason = new Definition();
            this.notes = string.Empty;
            this.isAdjusted = false;
            this.dateOffset = 0;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            // call the method that sets the values that can change by region
            this.SetDefaults();

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="PunchEntry"/> object with a specific punch reason.
        /// </summary>
        public PunchEntry(Definition punchReason)
        {
            // initialize members to default values
            this.id = 0;
            this.punchID = 0;
            this.punchTypeValue = 0;
            this.punchDate = DateTime.Today;
            this.deviceIdentifier = string.Empty;
            this.deviceLatitude = 0;
            this.deviceLongitude = 0;
            this.punchReason = punchReason;
            this.notes = string.Empty;
            this.isAdjusted = false;
            this.dateOffset = 0;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            // call the method that sets the values that can change by region
            this.SetDefaults();

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="PunchEntry"/> object with a specific punch id.
        /// </summary>
        public PunchEntry(int id)
            : this()
        {
            this.id = id;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct a new <see cref="PunchEntry"/> object with specific member values.
        /// </summary>
        public PunchEntry(int id, int punchID, int punchTypeValue, DateTime punchDate,
            string deviceIdentifier, double deviceLatitude, double deviceLongitude, Definition punchReason, string notes, bool isAdjusted,
            int dateOffset, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.punchID = punchID;
            this.punchTypeValue = punchTypeValue;
            this.punchDate = punchDate;
            this.deviceIdentifier = deviceIdentifier;
            this.deviceLatitude = deviceLatitude;
            this.deviceLongitude = deviceLongitude;
            this.punchReason = punchReason;
            this.notes = notes;
            this.isAdjusted = isAdjusted;
            this.dateOffset = dateOffset;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Return a clone of this <see cref="PunchEntry"/> object with the same member values.
        /// </summary>
        new public PunchEntry Clone()
        {
            // The reason passed to the constructor is replaced below by a clone, so the copy does
            // not share it.
            return new PunchEntry(this.punchReason)
            {
                ID = this.id,
                PunchID = this.punchID,
                PunchTypeValue = this.punchTypeValue,
                PunchDate = this.punchDate,
                DeviceIdentifier = this.deviceIdentifier,
                DeviceLatitude = this.deviceLatitude,
                DeviceLongitude = this.deviceLongitude,
                PunchReason = this.punchReason.Clone(),
                Notes = this.notes,
                IsAdjusted = this.isAdjusted,
                DateOffset = this.dateOffset,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Return a copy of this <see cref="PunchEntry"/> object with new identities when persisted.
        /// </summary>
        public new PunchEntry CopyNew()
        {
            // Keeps punchID and clones the punch reason, so the reason keeps its identity. Only
            // this entry's own ID is reset to 0.
            return new PunchEntry(this.punchReason)
            {
                ID = 0,
                PunchID = this.punchID,
                PunchTypeValue = this.punchTypeValue,
                PunchDate = this.punchDate,
                DeviceIdentifier = this.deviceIdentifier,
                DeviceLatitude = this.deviceLatitude,
                DeviceLongitude = this.deviceLongitude,
                PunchReason = this.punchReason.Clone(),
                Notes = this.notes,
                IsAdjusted = this.isAdjusted,
                DateOffset = this.dateOffset,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Gets or sets the punch entry id.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the punch id.
        /// </summary>
        public int PunchID
        {
            get { return this.punchID; }
            set
            {
                if (this.punchID != value)
                {
                    this.punchID = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the punch type value.
        /// </summary>
        public int PunchTypeValue
        {
            get { return this.punchTypeValue; }
            set
            {
                if (this.punchTypeValue != value)
                {
                    this.punchTypeValue = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the punch date.
        /// </summary>
        public DateTime PunchDate
        {
            get { return this.punchDate; }
            set
            {
                if (this.punchDate != value)
                {
                    this.punchDate = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        public string DeviceIdentifier
        {
            get { return this.deviceIdentifier; }
            set
            {
                if (this.deviceIdentifier != value)
                {
                    this.deviceIdentifier = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the device latitude.
        /// </summary>
        public double DeviceLatitude
        {
            get { return this.deviceLatitude; }
            set
            {
                if (this.deviceLatitude != value)
                {
                    this.deviceLatitude = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the device longitude.
        /// </summary>
        public double DeviceLongitude
        {
            get { return this.deviceLongitude; }
            set
            {
                if (this.deviceLongitude != value)
                {
                    this.deviceLongitude = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the punch reason definition object.
        /// </summary>
        public Definition PunchReason
        {
            get { return this.punchReason; }
            set
            {
                if (this.punchReason != value)
                {
                    this.punchReason = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        public string Notes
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
        /// Gets or sets a flag indicating whether punch is manually adjusted.
        /// </summary>
        public bool IsAdjusted
        {
            get { return this.isAdjusted; }
            set
            {
                if (this.isAdjusted != value)
                {
                    this.isAdjusted = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date offset.
        /// </summary>
        public int DateOffset
        {
            get { return this.dateOffset; }
            set
            {
                if (this.dateOffset != value)
                {
                    this.dateOffset = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date this object was created.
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
        /// Gets or sets the date this object was last updated.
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
        /// Indicates whether or not this object contains unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool result = base.IsDirty;
                // Also reports dirty when the owned punch reason has unsaved changes.
                result |= punchReason != null && punchReason.IsDirty;
                return result;
            }
        }

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            return text;
        }

        #endregion

        /// <summary>
        /// None = 0, PunchIn = 1 and PunchOut = 2. These are the numbers stored in punchTypeValue,
        /// and the comparer orders by them.
        /// </summary>
        public enum Type
        {
            None,
            PunchIn,
            PunchOut
        };

        /// <summary>
        /// Gets or sets the punch type.
        /// </summary>
        public Type PunchType
        {
            // Cast without a range check, so a stored value outside 0 to 2 gives an unnamed Type
            // value.
            get { return (Type)punchTypeValue; }
            set { PunchTypeValue = (int)value; }
        }

        /// <summary>
        /// Set the values that can change by region to default values.
        /// </summary>
        protected override void SetDefaults()
        {
            base.SetDefaults();

            // override object initialization to default values specific to a region
            this.punchDate = DateTime.Now;
        }

        /// <summary>
        /// Compares the punch times of two punch objects
        /// </summary>
        /// <param name="a">The first punch entry.</param>
        /// <param name="b">The second punch entry.</param>
        /// <returns>
        /// Zero if a=b, less than zero if a&lt;b, greater than zero if a&gt;b.
        /// </returns>
        public static int ComparePunchDateTime(PunchEntry a, PunchEntry b)
        {
            // Orders by time, then by type, so that at the same instant PunchIn (1) sorts before
            // PunchOut (2). Ties then fall back to id, giving a total order for sorting.
            int result = a.punchDate.CompareTo(b.punchDate);
            if (result == 0)
            {
                result = a.punchTypeValue.CompareTo(b.punchTypeValue);
            }
            if (result == 0)
            {
                result = a.id.CompareTo(b.id);
            }
            return result;
        }
    }
}
