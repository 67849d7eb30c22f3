/*
 * A scheduling task entity that holds its code, description, category, a time window, a duration,
 * display colours, notes, an active flag, custom info and two dates. Every stored value sits in a
 * private field. Every public setter writes the field and sets the base dirty flag only when the
 * value actually changes. Constructors and copy methods assign values and then reset the flag, so
 * a fresh or copied task starts clean. The IsDirty override also reports changes held inside the
 * category and custom info objects.
 */
using System;
using System.Drawing;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{    
    public class Task : BaseEntity
    {
	    /// <summary>
	    /// These backing fields are written directly by the constructors, so those assignments skip
	    /// the change check and the dirty flag.
	    /// </summary>
	    int		                        id;
	    string                          code = string.Empty;
	    string                          description = string.Empty;
	    Definition                      taskCategory;
	    TimeSpan                        windowStartTime = TimeSpan.Zero;	
	    /// <summary>
	    /// WindowEndTime treats this as whole minutes.
	    /// </summary>
	    int                             windowDuration;
	    int                             duration = 30;
	    bool                            allowMultipleAssignments;
	    /// <summary>
	    /// Both colour fields hold packed ARGB integers; the Color properties convert them both
	    /// ways.
	    /// </summary>
	    int                             foregroundColorValue;
        int                             backgroundColorValue;
	    string                          notes = string.Empty;
        bool                            isActive = true;
	    CustomInfo                      customInfo;
        DateTime                        dateCreated = DateTime.Today;
        DateTime                        lastUpdated = DateTime.Today;

        /// <summary>
        /// Adds windowDuration minutes to the start without wrapping at midnight: a 22:00 start
        /// with 180 minutes gives 1.01:00:00, not 01:00.
        /// </summary>
        public TimeSpan WindowEndTime { get { return windowStartTime.Add(new TimeSpan(0, windowDuration, 0)); } }

        public TimeSpan WindowDurationTimeSpan
        {
            get { return Formatter.DurationToTimeSpan(windowDuration); }
            // Goes through the WindowDuration property rather than the field, so the dirty flag is
            // only set if the converted value differs.
            set { WindowDuration = Formatter.TimeSpanToDuration(value); }
        }

        public TimeSpan DurationTimeSpan
        {
            get { return Formatter.DurationToTimeSpan(duration); }
            set { Duration = Formatter.TimeSpanToDuration(value); }
        }

        /// <summary>
        /// The default value 0 reads back as Color.FromArgb(0), which is black with zero alpha, so
        /// a new task's colours are fully transparent until set.
        /// </summary>
        public Color BackgroundColor
        {
            get { return Color.FromArgb(backgroundColorValue); }
            // Stores only the ARGB number, so a named colour comes back as an unnamed one with the
            // same components.
            set { BackgroundColorValue = value.ToArgb(); }
        }

        public Color ForegroundColor
        {
            get { return Color.FromArgb(foregroundColorValue); }
            set { ForegroundColorValue = value.ToArgb(); }
        }


        #region Constructors

        /// <summary>
        /// Creates a new Definition and a new CustomInfo, so the IsDirty getter's child checks have
        /// objects to inspect.
        /// </summary>
        public Task()
        {
            id = 0;
            code = string.Empty;
            description = string.Empty;
            taskCategory = new Definition();
            windowStartTime = TimeSpan.Zero;
            windowDuration = 0;
            duration = 30;
            allowMultipleAssignments = false;
            foregroundColorValue = 0;
            backgroundColorValue = 0;
            notes = string.Empty;
            isActive = true;
            customInfo = new CustomInfo();
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            // SetDefaults runs after every field is assigned, so its values win over the ones
            // above.
            SetDefaults();

            // Resetting the flag here means any setter calls made by SetDefaults do not leave the
            // new task marked as changed.
            base.IsDirty = false;
        }

        /// <summary>
        /// Keeps the caller's category and custom info objects as given, without copying them.
        /// Either may be null, which the IsDirty getter tolerates.
        /// </summary>
        public Task(Definition taskCategory, CustomInfo customInfo)
        {
            id = 0;
            code = string.Empty;
            description = string.Empty;
            this.taskCategory = taskCategory;
            windowStartTime = TimeSpan.Zero;
            windowDuration = 0;
            duration = 30;
            allowMultipleAssignments = false;
            foregroundColorValue = 0;
            backgroundColorValue = 0;
            notes = string.Empty;
            isActive = true;
            this.customInfo = customInfo;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();

            base.IsDirty = false;
        }

        /// <summary>
        /// this() runs first. The id is then written to the field directly, so assigning it does
        /// not mark the task dirty.
        /// </summary>
        public Task(int id) : this()
        {
            this.id = id;
            base.IsDirty = false;
        }
		
		/// <summary>
		/// Chaining to this() creates default category and custom info objects and runs
		/// SetDefaults, and then every field is overwritten with the arguments. Values set by
		/// SetDefaults therefore do not survive this constructor.
		/// </summary>
		public Task(	int id,	string code, string description, Definition taskCategory, TimeSpan windowStartTime,	int windowDuration,
						int duration, bool allowMultipleAssignments, int foregroundColorValue, int backgroundColorValue, 
                        string notes, bool isActive, CustomInfo customInfo, DateTime dateCreated, DateTime lastUpdated ) : this()
        {
			this.id = id;
            this.code = code;
            this.description = description;
		    this.taskCategory = taskCategory;
		    this.windowStartTime = windowStartTime;
	        this.windowDuration = windowDuration;
		    this.duration = duration;
		    this.allowMultipleAssignments = allowMultipleAssignments;
	        this.foregroundColorValue = foregroundColorValue;
            this.backgroundColorValue = backgroundColorValue;
		    this.notes = notes;
	        this.isActive = isActive;
		    this.customInfo = customInfo;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            base.IsDirty = false;
        }
        #endregion

        #region Copy operations

        /// <summary>
        /// Taking the original category and custom info in the constructor is only temporary. The
        /// initializer then replaces both with their own clones through the property setters. Those
        /// setters mark the copy dirty, which is why IsDirty = false comes last. taskCategory and
        /// customInfo must be non-null here because Clone is called on each.
        /// </summary>
        public Task Clone()
        {
            return new Task(taskCategory, customInfo)
            {
                ID = id,
                Code = code,
                Description = description,
                TaskCategory = taskCategory.Clone(),
                WindowStartTime = windowStartTime,
                WindowDuration = windowDuration,
                Duration = duration,
                AllowMultipleAssignments = allowMultipleAssignments,
                ForegroundColorValue = foregroundColorValue,
                BackgroundColorValue = backgroundColorValue,
                Notes = notes,
                IsActive = isActive,
                CustomInfo = customInfo.Clone(),
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Matches Clone except that ID is 0, as in the default constructor, and custom info is
        /// copied with CopyNew instead of Clone.
        /// </summary>
        public Task CopyNew()
        {
            return new Task(taskCategory, customInfo)
            {
                ID = 0,
                Code = code,
                Description = description,
                TaskCategory = taskCategory.Clone(),
                WindowStartTime = windowStartTime,
                WindowDuration = windowDuration,
                Duration = duration,
                AllowMultipleAssignments = allowMultipleAssignments,
                ForegroundColorValue = foregroundColorValue,
                BackgroundColorValue = backgroundColorValue,
                Notes = notes,
                IsActive = isActive,
                CustomInfo = customInfo.CopyNew(),
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
        }
        #endregion

        #region Properties
        public int ID
        {
            get { return id; }
            // All the setters below follow the same pattern: assigning an equal value changes
            // nothing and leaves the dirty flag as it was.
            set
            {
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Code
        {
            get { return code; }
            set
            {
                if ( code != value )
                {
                    code = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    base.IsDirty = true;
                }
            }
        }

        public Definition TaskCategory
        {
            get { return taskCategory; }
            // Assigning the same instance does not mark the task dirty. Edits made inside the
            // category object are picked up by the IsDirty getter instead.
            set
            {
                if (taskCategory != value)
                {
                    taskCategory = value;
                    base.IsDirty = true;
                }
            }
        }

        public TimeSpan WindowStartTime
        {
            get { return windowStartTime; }
            set
            {
                if (windowStartTime != value)
                {
                    windowStartTime = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Writing this property does not update WindowEndTime or WindowDurationTimeSpan, because
        /// both are computed from the field on each read.
        /// </summary>
        public int WindowDuration
        {
            get { return windowDuration; }
            set
            {
                if (windowDuration != value)
                {
                    windowDuration = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The field starts at 30 before SetDefaults runs.
        /// </summary>
        public int Duration
        {
            get { return duration; }
            set
            {
                if (duration != value)
                {
                    duration = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool AllowMultipleAssignments
        {
            get { return allowMultipleAssignments; }
            set
            {
                if (allowMultipleAssignments != value)
                {
                    allowMultipleAssignments = value;
                    base.IsDirty = true;
                }
            }
        }

        public int ForegroundColorValue
        {
            get { return foregroundColorValue; }
            set
            {
                if (foregroundColorValue != value)
                {
                    foregroundColorValue = value;
                    base.IsDirty = true;
                }
            }
        }

        public int BackgroundColorValue
        {
            get { return backgroundColorValue; }
            set
            {
                if (backgroundColorValue != value)
                {
                    backgroundColorValue = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                if (notes != value)
                {
                    notes = value;
                    base.IsDirty = true;
                }
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    base.IsDirty = true;
                }
            }
        }

        public CustomInfo CustomInfo
        {
            get { return customInfo; }
            set
            {
                // As with TaskCategory, changes inside the custom info object are reported through
                // IsDirty rather than through this setter.
                if (customInfo != value)
                {
                    customInfo = value;
                    base.IsDirty = true;
                }
            }
        }
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// No other setter touches lastUpdated, so it changes only when callers assign it.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }
        #endregion
        #region IsDirty methods
        /// <summary>
        /// The override only adds a getter. Setting IsDirty still goes to the base flag alone, so
        /// clearing it does not clear the category's or custom info's own flags.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool theReturnValue = base.IsDirty;
                // A null child counts as unchanged. For example, if the task's own flag is clean
                // and the category is dirty, the task reports dirty.
                theReturnValue |= (taskCategory != null) && (taskCategory.IsDirty);
                theReturnValue |= (customInfo != null) && (customInfo.IsDirty);

                return theReturnValue;
            }
        }
        #endregion
        #region Display Methods
        /// <summary>
        /// Returns only the description. A null description gives an empty string, because
        /// string.Format writes null arguments as empty text.
        /// </summary>
        public override string ToString()
        {
            string returnVal = string.Empty;
            returnVal += string.Format("{0}", description);
            return returnVal;
        }
        #endregion
    }
}
