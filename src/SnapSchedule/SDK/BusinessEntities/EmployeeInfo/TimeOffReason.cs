/*
 * Holds one time-off reason in memory and loads or saves it through a data manager. The entity
 * keeps a code, a description, a paid flag, an all-day duration and two colors stored as ARGB
 * integers. Each data property setter marks the entity dirty only when the value changes, and
 * every constructor, Clone and CopyNew clear that flag as their last step.
 * TimeOffReasonDataManager opens a connection for each call and hands the work to
 * TimeOffReasonPersistence, and it wraps saves in a transaction that is completed only on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.SqlDriver.SDK;
using System.Drawing;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
    public class TimeOffReason : BaseEntity
    {
        // fields
        private int id;
        private bool isPaid;
        /// <summary>
        /// Colors are kept as the 32-bit ARGB integer from Color.ToArgb, so the default 0 reads
        /// back as fully transparent black (alpha 0).
        /// </summary>
        private int foregroundColorValue;
        private int backgroundColorValue;

        /// <summary>
        /// Converts to and from the stored integer on every access, so the returned Color is built
        /// from the number alone and carries no known-color name. Setting Color.Red stores -65536
        /// (0xFFFF0000) through BackgroundColorValue, which raises the dirty flag only if the
        /// number changed.
        /// </summary>
        public Color BackgroundColor
        {
            get { return System.Drawing.Color.FromArgb(this.backgroundColorValue); }
            set { this.BackgroundColorValue = value.ToArgb(); }
        }

        /// <summary>
        /// Same conversion as BackgroundColor, applied to the foreground value.
        /// </summary>
        public Color ForegroundColor
        {
            get { return System.Drawing.Color.FromArgb(this.foregroundColorValue); }
            set { this.ForegroundColorValue = value.ToArgb(); }
        }

        // fields with default values
        private string code = string.Empty;
        private string description = string.Empty;
        private int allDayDuration = 480;
        /// <summary>
        /// Defaults to midnight of the current local date, not the current time of day.
        /// </summary>
        private System.DateTime dateCreated = System.DateTime.Today;
        private System.DateTime lastUpdated = System.DateTime.Today;

        public TimeOffReason()
        {
            #region Initialization
            id = 0;
            code = string.Empty;
            description = string.Empty;
            isPaid = false;
            allDayDuration = 480;
            foregroundColorValue = 0;
            backgroundColorValue = 0;
            dateCreated = System.DateTime.Today;
            lastUpdated = System.DateTime.Today;
            // SetDefaults runs after the fields are assigned, so any value it sets wins over those
            // above. IsDirty is cleared afterwards so a new instance starts clean even if
            // SetDefaults went through property setters.
            SetDefaults();
            #endregion

            IsDirty = false;
        }

        /// <summary>
        /// Writes the field directly rather than through ID, then clears IsDirty again after the
        /// chained constructor.
        /// </summary>
        public TimeOffReason(int id)
            : this()
        {
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Values go straight into the fields with no comparison or checks, so a null code or
        /// description is kept as null, and the instance ends clean.
        /// </summary>
        public TimeOffReason(int id, string code, string description, bool isPaid, int allDayDuration, int foregroundColorValue, int backgroundColorValue, System.DateTime dateCreated, System.DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.code = code;
            this.description = description;
            this.isPaid = isPaid;
            this.allDayDuration = allDayDuration;
            this.foregroundColorValue = foregroundColorValue;
            this.backgroundColorValue = backgroundColorValue;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        /// <summary>
        /// The copy is built through the public setters, and each of them marks the new instance
        /// dirty when its value differs from the default. IsDirty = false must stay last in the
        /// initializer, or the clone would come back dirty.
        /// </summary>
        public TimeOffReason Clone()
        {
            TimeOffReason clone = new TimeOffReason
            {
                ID = this.id,
                Code = this.code,
                Description = this.description,
                IsPaid = this.isPaid,
                AllDayDuration = this.allDayDuration,
                ForegroundColorValue = this.foregroundColorValue,
                BackgroundColorValue = this.backgroundColorValue,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false,
            };
            return clone;
        }

        /// <summary>
        /// Same as Clone, except that the ID is reset to 0; the creation and update dates are
        /// copied unchanged.
        /// </summary>
        public TimeOffReason CopyNew()
        {
            TimeOffReason clone = new TimeOffReason
            {
                ID = 0,
                Code = this.code,
                Description = this.description,
                IsPaid = this.isPaid,
                AllDayDuration = this.allDayDuration,
                ForegroundColorValue = this.foregroundColorValue,
                BackgroundColorValue = this.backgroundColorValue,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false,
            };
            return clone;
        }

        #region Properties

        #region Data Properties

        /// <summary>
        /// Every data property setter assigns and raises IsDirty only when the new value differs,
        /// so assigning the current value leaves the flag as it was. String setters compare
        /// ordinally, so a change in letter case counts as a change.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set 
            {
                if (id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        public String Code
        {
            get
            {
                return this.code;
            }
            set
            {
                if (this.code != value)
                {
                    this.code = value;
                    IsDirty = true;
                }
            }
        }

        public String Description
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
                    IsDirty = true;
                }
            }
        }

        public bool IsPaid
        {
            get
            {
                return this.isPaid;
            }
            set
            {
                if (this.isPaid != value)
                {
                    this.isPaid = value;
                    IsDirty = true;
                }
            }
        }

        public int AllDayDuration
        {
            get
            {
                return allDayDuration;
            }
            set
            {
                if (allDayDuration != value)
                {
                    allDayDuration = value;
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

        public System.DateTime DateCreated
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
                    IsDirty = true;
                }
            }
        }

        public System.DateTime LastUpdated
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
                    IsDirty = true;
                }
            }
        }

        #endregion Data Properties

      
        /// <summary>
        /// Overrides only the getter and returns the base value unchanged; assignments still go to
        /// the base setter.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = base.IsDirty;
                return isDirty;
            }

        }

        #endregion Properties


        #region Other Methods

        /// <summary>
        /// Shows the description alone; a null description formats as an empty string instead of
        /// throwing.
        /// </summary>
        public override string ToString()
        {
            string description = String.Empty;

            description += string.Format("{0}", this.description);

            return description;
        }

        #endregion
    }

    /// <summary>
    /// Each call opens its own connection and releases it before returning, and the reading goes
    /// through the shared TimeOffReasonPersistence instance.
    /// </summary>
    public class TimeOffReasonDataManager : BaseDataManager
    {
        internal TimeOffReasonDataManager()
        {
        }

        public TimeOffReason ReadTimeOffReason(int timeOffReasonID)
        {
            TimeOffReason timeOffReason = null;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                timeOffReason = TimeOffReasonPersistence.Instance.Read(connection, timeOffReasonID);
            }

            return timeOffReason;
        }

        /// <summary>
        /// Resolves the code to an ID with a parameterized query, then reads that ID through the
        /// overload above on a second connection. If several rows share the code, the first one
        /// returned is used. If none match, the ID stays 0 and ReadTimeOffReason(0) decides what
        /// comes back.
        /// </summary>
        public TimeOffReason ReadTimeOffReason(string code)
        {
            int timeOffReasonID = 0;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // Find by code
                string sql = "SELECT ID FROM TimeOffReason WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@code", Schema.TimeOffReason.Code, code);
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                if (table.Rows.Count > 0)
                {
                    timeOffReasonID = Sql.ReadInt(table.Rows[0], Schema.TimeOffReason.ID);
                }

            }

            return ReadTimeOffReason(timeOffReasonID);
        }

        public List<TimeOffReason> ReadTimeOffReasons()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<TimeOffReason> timeOffReasons = TimeOffReasonPersistence.Instance.ReadAll(connection);
                return timeOffReasons;
            }
        }

        /// <summary>
        /// Keys each reason by its ID; Dictionary.Add throws ArgumentException if the list holds
        /// the same ID twice.
        /// </summary>
        public Dictionary<int, TimeOffReason> ReadTimeOffReasonDictionary()
        {
            Dictionary<int, TimeOffReason> dictionary = new Dictionary<int, TimeOffReason>();
            foreach (TimeOffReason entity in ReadTimeOffReasons())
            {
                dictionary.Add(entity.ID, entity);
            }
            return dictionary;
        }

        /// <summary>
        /// CheckNull rejects a null reason before any transaction opens. The connection is opened
        /// inside the transaction scope, and Complete is called only when the persistence save
        /// reports success, so a false result leaves the transaction uncompleted when it is
        /// disposed.
        /// </summary>
        public bool SaveTimeOffReason(TimeOffReason timeOffReason)
        {
            bool success = true;
            ArgumentValidation.CheckNull(timeOffReason, "TimeOffReason");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    success &= TimeOffReasonPersistence.Instance.Save(connection, timeOffReason);
                }

                if (success)
                {
                    transaction.Complete();
                }
            }

            return success;
        }

    }

}
