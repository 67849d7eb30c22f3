using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo
{
    /// <summary>
    /// This class contains all the properties defined for TeamRotation
    /// </summary>

    public class TeamRotation : BaseEntity
    {
        private int id;
        private string description = string.Empty;
        private ShiftPattern shiftPattern;
        private int weekStartDay = 1;
        /// <summary>
        /// These defaults are repeated in every constructor. Change them all together, or objects
        /// will differ depending on which constructor built them.
        /// </summary>
        private int rotationCount = 6;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// This property defines the child list TeamRotationEntries
        /// </summary>
        private List<TeamRotationEntry> teamRotationEntries;


        /// <summary>
        /// The default construction for TeamRotation - only to be used by the persistence layer
        /// </summary>
        public TeamRotation()
        {
            id = 0;
            description = string.Empty;
            shiftPattern = new ShiftPattern();
            weekStartDay = 1;
            rotationCount = 6;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            teamRotationEntries = new List<TeamRotationEntry>();

            this.SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// The required minimal constructor for TeamRotation
        /// </summary>
        /// <param name="shiftPattern"></param>

        public TeamRotation(ShiftPattern shiftPattern)
        {
            id = 0;
            description = string.Empty;
            this.shiftPattern = shiftPattern;
            weekStartDay = 1;
            rotationCount = 6;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            teamRotationEntries = new List<TeamRotationEntry>();

            this.SetDefaults();
            IsDirty = false;

        }

        /// <summary>
        /// The minimal constructor for TeamRotation added manually
        /// </summary>
        /// <param name="id"></param>
        public TeamRotation(int id)
            : this()
        {
            this.id = id;

            IsDirty = false;
        }

        /// <summary>
        /// The maximal constructor for TeamRotation - only to be used by the persistence layer
        /// </summary>
        /// <param name="id"></param>
        /// <param name="description"></param>
        /// <param name="shiftPattern"></param>
        /// <param name="weekStartDay"></param>
        /// <param name="rotationCount"></param>
        /// <param name="notes"></param>
        /// <param name="dateCreated"></param>
        /// <param name="lastUpdated"></param>
        public TeamRotation(int id, string description, ShiftPattern shiftPattern, int weekStartDay, int rotationCount, string notes, DateTime dateCreated, DateTime lastUpdated) : this()
        {
            this.id = id;
            this.description = description;
            this.shiftPattern = shiftPattern;
            this.weekStartDay = weekStartDay;
            this.rotationCount = rotationCount;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            IsDirty = false;
        }

        /// <summary>
        /// This method clones the current TeamRotation object.
        /// </summary>
        /// <returns>A cloned TeamRotation object.</returns>
        public TeamRotation Clone()
        {
            // Passing shiftPattern here is only a placeholder. It is replaced by a clone below, so
            // the clone never shares the original pattern.
            TeamRotation cloneTeamRotation = new TeamRotation(shiftPattern);

            cloneTeamRotation.ID = this.id;
            cloneTeamRotation.Description = this.description;
            cloneTeamRotation.ShiftPattern = this.shiftPattern.Clone();
            cloneTeamRotation.WeekStartDay = this.weekStartDay;
            cloneTeamRotation.RotationCount = this.rotationCount;
            cloneTeamRotation.Notes = this.notes;
            cloneTeamRotation.DateCreated = this.dateCreated;
            cloneTeamRotation.LastUpdated = this.lastUpdated;
            // Each entry is cloned one by one so that editing the clone's list leaves the source
            // untouched. The entries keep their IDs.
            foreach (TeamRotationEntry child in this.TeamRotationEntries)
            {
                cloneTeamRotation.TeamRotationEntries.Add(child.Clone());
            }

            // This must stay after all the assignments, because each setter above raised the dirty
            // flag.
            cloneTeamRotation.IsDirty = false;
            return cloneTeamRotation;
        }

        /// <summary>
        /// This method clones the current TeamRotation object for the purpose of creating a new TeamRotation object.
        /// </summary>
        /// <returns>A copy of the new TeamRotation object.</returns>
        public TeamRotation CopyNew()
        {
            TeamRotation cloneTeamRotation = new TeamRotation(shiftPattern);

            cloneTeamRotation.ID = 0;
            cloneTeamRotation.Description = this.description;
            cloneTeamRotation.ShiftPattern = this.shiftPattern.Clone();
            cloneTeamRotation.WeekStartDay = this.weekStartDay;
            cloneTeamRotation.RotationCount = this.rotationCount;
            cloneTeamRotation.Notes = this.notes;
            cloneTeamRotation.DateCreated = this.dateCreated;
            cloneTeamRotation.LastUpdated = this.lastUpdated;
            foreach (TeamRotationEntry child in this.TeamRotationEntries)
            {
                // Entries use CopyNew as well, so the whole tree gets reset IDs and can be saved
                // as new records.
                cloneTeamRotation.TeamRotationEntries.Add(child.CopyNew());
            }

            cloneTeamRotation.IsDirty = false;
            return cloneTeamRotation;
        }


        /// <summary>
        /// The ID of this TeamRotation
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
        /// The description of this TeamRotation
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
        /// The shift pattern used by this TeamRotation
        /// </summary>
        public ShiftPattern ShiftPattern
        {
            get { return shiftPattern; }
            set
            {
                if (shiftPattern != value)
                {
                    shiftPattern = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The week start day of this TeamRotation
        /// </summary>
        public int WeekStartDay
        {
            get { return weekStartDay; }
            set
            {
                if (weekStartDay != value)
                {
                    weekStartDay = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The rotation count of this TeamRotation
        /// </summary>
        public int RotationCount
        {
            get { return rotationCount; }
            set
            {
                if (rotationCount != value)
                {
                    rotationCount = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The notes of this TeamRotation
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
        /// The creation date of this TeamRotation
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
        /// The last date this TeamRotation was updated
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
        /// The list of TeamRotationEntries for this TeamRotation
        /// </summary>
        public List<TeamRotationEntry> TeamRotationEntries
        {
            // There is no setter, so the list instance is fixed for the object's lifetime. Adding
            // or removing entries does not mark the rotation dirty, because IsDirty does not look
            // at the list.
            get { return teamRotationEntries; }
        }



        /// <summary>
        /// Is the TeamRotation object dirty (information has changed since last DB update)
        /// </summary>

        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                // Only the pattern is checked here. Changes inside TeamRotationEntries are not
                // part of this flag.
                isDirty |= shiftPattern != null && shiftPattern.IsDirty;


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
