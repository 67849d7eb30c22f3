using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
    /// <summary>
    /// This class contains all the properties defined for ShiftPattern
    /// </summary>

    public class ShiftPattern : BaseEntity
    {
        private int id;
        private string description = string.Empty;
        /// <summary>
        /// A new pattern starts with dayCount 7 and patternCount 5. The default constructor sets
        /// the same values again.
        /// </summary>
        private int dayCount = 7;
        private int patternCount = 5;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// This property defines the child list ShiftPatternEntries
        /// </summary>
        private List<ShiftPatternEntry> shiftPatternEntries;


        /// <summary>
        /// The default construction for ShiftPattern - only to be used by the persistence layer
        /// </summary>
        public ShiftPattern()
        {
            id = 0;
            description = string.Empty;
            dayCount = 7;
            patternCount = 5;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            shiftPatternEntries = new List<ShiftPatternEntry>();

            this.SetDefaults();
            IsDirty = false;
        }


        /// <summary>
        /// The minimal constructor for ShiftPattern added manually
        /// </summary>
        /// <param name="id"></param>
        public ShiftPattern(int id)
            : this()
        {
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for ShiftPattern - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="description"></param>
        /// <param name="dayCount"></param>
        /// <param name="patternCount"></param>
        /// <param name="notes"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public ShiftPattern(int id, string description, int dayCount, int patternCount, string notes, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.description = description;
            this.dayCount = dayCount;
            this.patternCount = patternCount;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current ShiftPattern object.
        /// </summary>
        /// <returns>A cloned ShiftPattern object.</returns>
        public ShiftPattern Clone()
        {
            // The default constructor gives an empty entry list, so the loop below fills it with
            // clones and never appends to shared entries.
            ShiftPattern cloneShiftPattern = new ShiftPattern();

            cloneShiftPattern.ID = this.id;
            cloneShiftPattern.Description = this.description;
            cloneShiftPattern.DayCount = this.dayCount;
            cloneShiftPattern.PatternCount = this.patternCount;
            cloneShiftPattern.Notes = this.notes;
            cloneShiftPattern.DateCreated = this.dateCreated;
            cloneShiftPattern.LastUpdated = this.lastUpdated;
            // Each entry is deep-copied and keeps its ID, so the result stands for the same stored
            // pattern.
            foreach (ShiftPatternEntry child in this.ShiftPatternEntries)
            {
                cloneShiftPattern.ShiftPatternEntries.Add(child.Clone());
            }

            // The setters above flagged the clone as dirty. Clearing the flag here makes it
            // compare as unchanged from the source.
            cloneShiftPattern.IsDirty = false;
            return cloneShiftPattern;
        }

        /// <summary>
        /// This method clones the current ShiftPattern object for the purpose of creating a new ShiftPattern object.
        /// </summary>
        /// <returns>A copy of the new ShiftPattern object.</returns>
        public ShiftPattern CopyNew()
        {
            // The ID is 0 here and entries use CopyNew, so the entire pattern and its entries save
            // as new rows.
            ShiftPattern cloneShiftPattern = new ShiftPattern();

            cloneShiftPattern.ID = 0;
            cloneShiftPattern.Description = this.description;
            cloneShiftPattern.DayCount = this.dayCount;
            cloneShiftPattern.PatternCount = this.patternCount;
            cloneShiftPattern.Notes = this.notes;
            cloneShiftPattern.DateCreated = this.dateCreated;
            cloneShiftPattern.LastUpdated = this.lastUpdated;
            foreach (ShiftPatternEntry child in this.ShiftPatternEntries)
            {
                cloneShiftPattern.ShiftPatternEntries.Add(child.CopyNew());
            }

            cloneShiftPattern.IsDirty = false;
            return cloneShiftPattern;
        }


        /// <summary>
        /// The ID of this ShiftPattern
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
        /// The description of this ShiftPattern
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The day count of this ShiftPattern
        /// </summary>
        public int DayCount
        {
            get { return dayCount; }
            set
            {
                if (dayCount != value)
                {
                    dayCount = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The pattern count of this ShiftPattern
        /// </summary>
        public int PatternCount
        {
            get { return patternCount; }
            set
            {
                if (patternCount != value)
                {
                    patternCount = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The notes of this ShiftPattern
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
        /// The creation date of this ShiftPattern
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
        /// The last date this ShiftPattern was updated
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
        /// The list of ShiftPatternEntries for this ShiftPattern
        /// </summary>
        public List<ShiftPatternEntry> ShiftPatternEntries
        {
            // The property is read-only, but the returned List can still be changed. Such changes
            // do not mark the pattern dirty.
            get { return shiftPatternEntries; }
        }



        /// <summary>
        /// Is the ShiftPattern object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                // Entries in ShiftPatternEntries are not included, so only this object's own
                // fields affect the flag.
                bool isDirty = base.IsDirty;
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
            value += string.Format("{0}", description);
            return value;
        }

    }
}
