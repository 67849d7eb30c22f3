/*
 * Holds one synchronization log record: description, a CPUIdHash string, an auto-synch interval in
 * minutes, an external source type as a Definition, option text and three timestamps, plus a list
 * of SynchronizationLogEntry children. Setters raise the base dirty flag only on a real change,
 * and constructors clear it, so objects start clean. IsDirty also reports the Definition's own
 * dirty state, but the entry list is exposed directly and changes to it do not show in IsDirty.
 * Clone copies deeply, entries included; CopyNew does the same with ID 0 and builds each entry
 * with CopyNew.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    public class SynchronizationLog : BaseEntity
    {
        private int id;
        private int autoSynchMinutes;
        private Definition externalSourceType;
        private string description = string.Empty;
        private string cPUIdHash = string.Empty;
        private string externalOptions = string.Empty;
        private DateTime lastSynchronized = DateTime.Today;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;
        /// <summary>
        /// Created empty in every constructor and assigned nowhere else; callers add and remove
        /// entries through the get-only SynchronizationLogEntries property.
        /// </summary>
        private List<SynchronizationLogEntry> synchronizationLogEntries;

        /// <summary>
        /// Creates a fresh Definition, so ExternalSourceType is not null after this constructor,
        /// and clears the flag after SetDefaults so the new log reports clean.
        /// </summary>
        public SynchronizationLog()
        {
            this.id = 0;
            this.description = string.Empty;
            this.cPUIdHash = string.Empty;
            this.autoSynchMinutes = 0;
            this.externalSourceType = new Definition();
            this.externalOptions = string.Empty;
            this.lastSynchronized = DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            this.synchronizationLogEntries = new List<SynchronizationLogEntry>();

            this.SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Does not chain to the default constructor. It repeats that setup but stores the caller's
        /// Definition as given; IsDirty tolerates a null here.
        /// </summary>
        public SynchronizationLog(Definition externalSourceType)
        {
            this.id = 0;
            this.description = string.Empty;
            this.cPUIdHash = string.Empty;
            this.autoSynchMinutes = 0;
            this.externalSourceType = externalSourceType;
            this.externalOptions = string.Empty;
            this.lastSynchronized = DateTime.Today;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            this.synchronizationLogEntries = new List<SynchronizationLogEntry>();

            this.SetDefaults();
            base.IsDirty = false;
        }

        public SynchronizationLog(int id)
            : this()
        {
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// The default constructor runs first and builds an empty entry list and a fresh
        /// Definition. The Definition is then replaced by the argument and the entries stay empty,
        /// so children must be added afterward.
        /// </summary>
        public SynchronizationLog(int id, string description, string cPUIdHash, int autoSynchMinutes, Definition externalSourceType, string externalOptions, DateTime lastSynchronized, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.description = description;
            this.cPUIdHash = cPUIdHash;
            this.autoSynchMinutes = autoSynchMinutes;
            this.externalSourceType = externalSourceType;
            this.externalOptions = externalOptions;
            this.lastSynchronized = lastSynchronized;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }

        /// <summary>
        /// ExternalSourceType is later assigned this Definition's Clone through the setter. The
        /// setter replaces the field only if != reports the clone as different from the Definition
        /// passed to the constructor.
        /// </summary>
        public SynchronizationLog Clone()
        {
            SynchronizationLog clone = new SynchronizationLog(this.externalSourceType);
            clone.ID = this.id;
            clone.Description = this.description;
            clone.CPUIdHash = this.cPUIdHash;
            clone.AutoSynchMinutes = this.autoSynchMinutes;
            clone.ExternalSourceType = this.externalSourceType.Clone();
            clone.ExternalOptions = this.externalOptions;
            clone.LastSynchronized = this.lastSynchronized;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;

            // Each entry is cloned and added straight to the list, which does not touch the dirty
            // flag.
            foreach (SynchronizationLogEntry synchronizationLogEntry in this.SynchronizationLogEntries)
            {
                clone.SynchronizationLogEntries.Add(synchronizationLogEntry.Clone());
            }

            // Clears only the base flag; the getter can still report true if the cloned Definition
            // reports itself dirty.
            clone.IsDirty = false;
            return clone;
        }

        /// <summary>
        /// Like Clone with ID 0, but each child is produced by the entry's CopyNew instead of
        /// Clone.
        /// </summary>
        public SynchronizationLog CopyNew()
        {
            SynchronizationLog clone = new SynchronizationLog(this.externalSourceType);
            clone.ID = 0;
            clone.Description = this.description;
            clone.CPUIdHash = this.cPUIdHash;
            clone.AutoSynchMinutes = this.autoSynchMinutes;
            clone.ExternalSourceType = this.externalSourceType.Clone();
            clone.ExternalOptions = this.externalOptions;
            clone.LastSynchronized = this.lastSynchronized;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;

            foreach (SynchronizationLogEntry synchronizationLogEntry in this.SynchronizationLogEntries)
            {
                clone.SynchronizationLogEntries.Add(synchronizationLogEntry.CopyNew());
            }

            clone.IsDirty = false;
            return clone;
        }

        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    base.IsDirty = true;
                }
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    base.IsDirty = true;
                }
            }
        }
        public string CPUIdHash
        {
            get
            {
                return this.cPUIdHash;
            }
            set
            {
                if (this.cPUIdHash != value)
                {
                    this.cPUIdHash = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Any int is accepted with no range check, so zero or negative values pass through
        /// unchanged.
        /// </summary>
        public int AutoSynchMinutes
        {
            get
            {
                return this.autoSynchMinutes;
            }
            set
            {
                if (this.autoSynchMinutes != value)
                {
                    this.autoSynchMinutes = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// != on Definition is reference inequality unless the Definition type overloads it, so
        /// assigning a different object with equal content can still mark the log dirty.
        /// </summary>
        public Definition ExternalSourceType
        {
            get
            {
                return this.externalSourceType;
            }
            set
            {
                if (this.externalSourceType != value)
                {
                    this.externalSourceType = value;
                    base.IsDirty = true;
                }
            }
        }
        public string ExternalOptions
        {
            get
            {
                return this.externalOptions;
            }
            set
            {
                if (this.externalOptions != value)
                {
                    this.externalOptions = value;
                    base.IsDirty = true;
                }
            }
        }

        public DateTime LastSynchronized
        {
            get
            {
                return this.lastSynchronized;
            }
            set
            {
                if (this.lastSynchronized != value)
                {
                    this.lastSynchronized = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime DateCreated
        {
            get
            {
                return this.dateCreated;
            }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime LastUpdated
        {
            get
            {
                return this.lastUpdated;
            }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Only a getter: the list object cannot be swapped, but any caller can change its
        /// contents, and those changes do not mark the log dirty.
        /// </summary>
        public List<SynchronizationLogEntry> SynchronizationLogEntries
        {
            get { return this.synchronizationLogEntries; }
        }

        /// <summary>
        /// Folds in the Definition's own flag, so editing the source type in place, without this
        /// class's setter, still makes the log dirty. A null Definition counts as clean.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                isDirty |= ((this.externalSourceType != null) && this.externalSourceType.IsDirty);
                return isDirty;
            }
        }

        /// <summary>
        /// Shows only the description; a null description yields an empty string.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;
            output += string.Format("{0}", this.description);
            return output;
        }
    }
}
