using System;
using System.Collections.Generic;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    ///<summary>
    ///Defines an open shift assignment entity object
    ///</summary>
    public class OpenShiftAssignment : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntity
    {
        #region Private member variables

        private int id;
        private bool isActive = true;
        private Shift shift;
        private TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition position;
        private TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition skill;
        private TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition assignmentReason;
        private double requiredCount;
        private DateTime date = DateTime.Today;
        private bool isOnCall;
        private bool isShiftAdjusted;
        private TimeSpan adjustedStartTime = TimeSpan.Zero;
        private int adjustedDuration;
        private int adjustedUnpaidDuration;
        private string notes = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        private List<OpenShiftAssignmentBid> openShiftAssignmentBids;

        #endregion

        #region Constructors

        public OpenShiftAssignment()
        {
            id = 0;
            isActive = true;
            shift = new Shift();
            position = new TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition();
            skill = new TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition();
            assignmentReason = new TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition();
            requiredCount = 0.0;
            date = DateTime.Today;
            isOnCall = false;
            isShiftAdjusted = false;
            adjustedStartTime = TimeSpan.Zero;
            adjustedDuration = 0;
            adjustedUnpaidDuration = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            openShiftAssignmentBids = new List<OpenShiftAssignmentBid>();

            // SetDefaults runs after every field is assigned, so anything it sets wins over the
            // values above; the dirty flag is cleared afterwards because these assignments and
            // defaults are not user changes.
            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        public OpenShiftAssignment(Shift shift,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition position,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition skill,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition assignmentReason)
        {
            id = 0;
            isActive = true;
            // The passed objects are stored by reference, not copied, so a caller that later edits
            // them changes this assignment too. A null shift makes the time and duration accessors
            // throw when they read shift.ID.
            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            requiredCount = 0.0;
            date = DateTime.Today;
            isOnCall = false;
            isShiftAdjusted = false;
            adjustedStartTime = TimeSpan.Zero;
            adjustedDuration = 0;
            adjustedUnpaidDuration = 0;
            notes = string.Empty;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            openShiftAssignmentBids = new List<OpenShiftAssignmentBid>();

            SetDefaults();

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the shift and definitions are fresh empty
        /// objects and the bid list exists before the id is set.
        /// </summary>
        public OpenShiftAssignment(int id)
            : this()
        {
            // The field is written directly rather than through ID, which would mark the entity
            // dirty.
            this.id = id;

            // Mark as not dirty.
            this.IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the bid list is always created; the
        /// passed values then overwrite the defaults, including whatever SetDefaults chose.
        /// </summary>
        public OpenShiftAssignment(
            int id,
            bool isActive,
            Shift shift,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition position,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition skill,
            TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition assignmentReason,
            double requiredCount,
            DateTime date,
            bool isOnCall,
            bool isShiftAdjusted,
            TimeSpan adjustedStartTime,
            int adjustedDuration,
            int adjustedUnpaidDuration,
            string notes,
            DateTime dateCreated,
            DateTime lastUpdated)
            : this()
        {
            // Fields are assigned directly so loading a stored record does not mark it dirty.
            this.id = id;

            this.isActive = isActive;

            this.shift = shift;
            this.position = position;
            this.skill = skill;
            this.assignmentReason = assignmentReason;
            this.requiredCount = requiredCount;
            this.date = date;
            this.isOnCall = isOnCall;
            this.isShiftAdjusted = isShiftAdjusted;
            this.adjustedStartTime = adjustedStartTime;
            this.adjustedDuration = adjustedDuration;
            this.adjustedUnpaidDuration = adjustedUnpaidDuration;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // Mark as not dirty.
            this.IsDirty = false;
        }

        #endregion

        #region Accessors

        ///<summary>
        ///A read-only property to obtain the start time based on shift adjustment status
        ///</summary>
        public TimeSpan StartTime
        {
            get
            {
                // When adjusted, the shift's own times are ignored entirely, even if a populated
                // shift is attached.
                if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedStartTime;
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        return shift.StartTime;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        // This is reached only if ArgumentValidation.Fail returns instead of
                        // throwing; callers then get zero and cannot tell it apart from a real
                        // midnight start.
                        return new TimeSpan();
                    }
                }
            }
        }

        ///<summary>
        ///A read-only property to obtain the end time based on shift adjustment status
        ///</summary>
        public TimeSpan EndTime
        {
            get
            {
                // End time is start plus duration in minutes. Example: start 22:00 with duration
                // 480 gives 1.06:00:00, one day and six hours, so no wrap back to 06:00 is
                // applied.
                if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedStartTime.Add(new TimeSpan(0, this.adjustedDuration, 0));
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        return shift.EndTime;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return new TimeSpan();
                    }
                }
            }
        }

        ///<summary>
        ///A read-only property to obtain the duration based on shift adjustment status
        ///</summary>
        public int Duration
        {
            get
            {
                // Durations are whole minutes, as EndTime treats adjustedDuration as the minutes
                // part of a TimeSpan.
                if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedDuration;
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        return shift.Duration;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        ///<summary>
        ///A read-only property to obtain the unpaid-duration based on shift adjustment status
        ///</summary>
        public int UnpaidDuration
        {
            get
            {
                if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedUnpaidDuration;
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        return shift.UnpaidDuration;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        ///<summary>
        ///A read-only property to obtain the paid-duration based on shift adjustment status
        ///</summary>
        public int PaidDuration
        {
            get
            {
                // On-call is checked before adjustment, so an on-call assignment has zero regular
                // paid time whether or not it is adjusted; PaidOnCallDuration is the exact mirror.
                if (this.isOnCall)
                {
                    // Not paid as a regular shift
                    return 0;
                }
                else if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedDuration - this.adjustedUnpaidDuration;
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        return shift.PaidDuration;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        ///<summary>
        ///A read-only property to obtain the paid on call duration based on shift adjustment status
        ///</summary>
        public int PaidOnCallDuration
        {
            get
            {
                // Only one of PaidDuration and PaidOnCallDuration can be nonzero for a given
                // assignment, decided by isOnCall.
                if (!this.isOnCall)
                {
                    // Not paid as an on-call shift
                    return 0;
                }
                else if (this.isShiftAdjusted)
                {
                    // Shift is adjusted, so return the adjusted value
                    return this.adjustedDuration - this.adjustedUnpaidDuration;
                }
                else
                {
                    // Not adjusted, so use normal shift object if it has been populated
                    if (shift.ID > 0)
                    {
                        // The non-adjusted on-call value reuses the shift's regular paid duration,
                        // since a shift has no separate on-call figure.
                        return shift.PaidDuration;
                    }
                    else
                    {
                        // Shift object has not been populated! Cannot return a good value.
                        TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                        return 0;
                    }
                }
            }
        }

        ///<summary>
        ///Determines whether the shift start time is adjusted
        ///</summary>
        public bool IsShiftAdjustedStartTime
        {
            get
            {
                // The shift must be loaded even when not adjusted, because the comparison needs
                // its values; an unloaded shift fails here before isShiftAdjusted is checked.
                if (shift.ID > 0)
                {
                    // Being adjusted is not enough on its own: the adjusted start must differ from
                    // the shift's start for this to be true.
                    return this.isShiftAdjusted && this.StartTime != shift.StartTime;
                }
                else
                {
                    // Shift object has not been populated! Cannot return a good value.
                    TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        ///<summary>
        ///Determines whether the shift end time is adjusted
        ///</summary>
        public bool IsShiftAdjustedEndTime
        {
            get
            {
                if (shift.ID > 0)
                {
                    return this.isShiftAdjusted && this.EndTime != shift.EndTime;
                }
                else
                {
                    // Shift object has not been populated! Cannot return a good value.
                    TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        ///<summary>
        ///Determines whether the shift paid duration is adjusted
        ///</summary>
        public bool IsShiftAdjustedPaidDuration
        {
            get
            {
                if (shift.ID > 0)
                {
                    // For an on-call adjusted assignment PaidDuration is 0, so this reports a
                    // change whenever the shift's paid duration is nonzero.
                    return this.isShiftAdjusted && this.PaidDuration != shift.PaidDuration;
                }
                else
                {
                    // Shift object has not been populated! Cannot return a good value.
                    TORSATRA.Framework.SDK.ArgumentValidation.Fail("Shift data has not been populated for the shift assignment record.");
                    return false;
                }
            }
        }

        ///<summary>
        ///Determines whether the shift assignment contains an open shift assignment bid ID field in its child collection
        ///</summary>
        ///<returns>true if the id exists in the open shift assignment bid entity associated
        ///with this shift assignment, false if not</returns>
        public bool ContainsOpenShiftAssignmentBidID(int openShiftAssignmentBidID)
        {
            // Compares against every bid, including ones marked for deletion.
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in this.openShiftAssignmentBids)
            {
                if (openShiftAssignmentBid.ID == openShiftAssignmentBidID)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Calculated Properties

        ///<summary>
        ///A method used to calculate the still needed count
        ///</summary>
        ///<remarks>
        ///This method calculates the still needed count by taking the required count less the approved bid count.
        ///</remarks>
        public int CalculateStillNeededCount()
        {
            // The double required count is truncated toward zero before subtracting, so 2.7
            // required with 1 approved gives 1. The result can be negative when more bids are
            // approved than required.
            return (int)requiredCount - CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Approved);
        }

        ///<summary>
        ///An overloaded method used to calculate the bid count
        ///</summary>
        ///<remarks>
        ///This method of calculating the bid count is more inclusive, as it takes all of the bids
        ///regardless of status that haven't been marked for deletion.
        ///</remarks>
        public int CalculateBidCount()
        {
            int bidCount = 0;

            // Count up all bids that are not marked for deletion.
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
            {
                // Bids marked for deletion stay in the list until saved but must not be counted.
                if (!openShiftAssignmentBid.MarkedForDeletion)
                {
                    bidCount++;
                }
            }

            return bidCount;
        }

        ///<summary>
        ///An overloaded method used to calculate the bid count of specific status
        ///</summary>
        ///<remarks>
        ///This method of calculating the bid count is more focused, as it takes only the particular bid status
        ///requested and bids that haven't been marked for deletion.
        ///</remarks>
        public int CalculateBidCount(OpenShiftAssignmentBid.StatusEnum status)
        {
            int bidCount = 0;

            // Count up all bids that are not marked for deletion and whose status matches the passed in status.
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in openShiftAssignmentBids)
            {
                if (!openShiftAssignmentBid.MarkedForDeletion)
                {
                    // Deleted bids are skipped before the status is compared, so a deleted
                    // approved bid does not reduce the still needed count.
                    bidCount += (openShiftAssignmentBid.Status == status) ? 1 : 0;
                }
            }

            return bidCount;
        }

        ///<summary>
        ///A method used to find out if this open shift assignment is closed
        ///</summary>
        ///<remarks>
        ///The assignment is closed when it has a required count, no more employees are still needed
        ///and there are no pending bids.
        ///</remarks>
        public bool CalculateIsClosed()
        {
            // Return true if required count is more than 0, still needed count is 0 or less, and there are no pending
            // bids.
            return (int)requiredCount > 0 && CalculateStillNeededCount() <= 0
                && CalculateBidCount(OpenShiftAssignmentBid.StatusEnum.Pending) == 0;
        }

        ///<summary>
        ///A method used to find an employee bid for this open shift assignment
        ///</summary>
        ///<param name="employeeID">An employee ID to find the employee bid for</param>
        public OpenShiftAssignmentBid FindEmployeeBid(int employeeID)
        {
            // Returns the first match, including a bid marked for deletion; null when the employee
            // has no bid. Each bid's Employee must be non-null.
            foreach (OpenShiftAssignmentBid openShiftAssignmentBid in OpenShiftAssignmentBids)
            {
                if (openShiftAssignmentBid.Employee.ID == employeeID)
                {
                    return openShiftAssignmentBid;
                }
            }
            return null;
        }

        #endregion Calculated Properties

        #region Methods

        ///<summary>
        ///Returns a clone of this entity
        ///</summary>
        ///<remarks>
        ///Clone an entity to create a logically equivalent entity.
        ///</remarks>
        public OpenShiftAssignment Clone()
        {
            // The constructor arguments are replaced by clones just below; passing them only
            // avoids building throwaway empty definitions.
            OpenShiftAssignment clonedEntity = new OpenShiftAssignment(this.shift, this.position, this.skill, this.assignmentReason);

            clonedEntity.ID = this.id;

            clonedEntity.IsActive = this.isActive;
            // Shift and definitions are deep-cloned so the copy can be edited without touching
            // this assignment; a null in any of them throws here.
            clonedEntity.Shift = this.shift.Clone();
            clonedEntity.Position = this.position.Clone();
            clonedEntity.Skill = this.skill.Clone();
            clonedEntity.AssignmentReason = this.assignmentReason.Clone();
            clonedEntity.RequiredCount = this.requiredCount;
            clonedEntity.Date = this.date;
            clonedEntity.IsOnCall = this.isOnCall;
            clonedEntity.IsShiftAdjusted = this.isShiftAdjusted;
            clonedEntity.AdjustedStartTime = this.adjustedStartTime;
            clonedEntity.AdjustedDuration = this.adjustedDuration;
            clonedEntity.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
            clonedEntity.Notes = this.notes;
            clonedEntity.DateCreated = this.dateCreated;
            clonedEntity.LastUpdated = this.lastUpdated;

            foreach(OpenShiftAssignmentBid openShiftAssignmentBid in this.OpenShiftAssignmentBids)
            {
                // Bids are cloned one by one, keeping their IDs, so the new list holds separate
                // bid objects.
                clonedEntity.OpenShiftAssignmentBids.Add(openShiftAssignmentBid.Clone());
            }

            // Mark as not dirty.
            clonedEntity.IsDirty = false;

            return clonedEntity;
        }

        ///<summary>
        ///Returns a copy of this entity with a new ID
        ///</summary>
        ///<remarks>
        ///Copy an entity to create a logically new entity based on existing entity settings.
        ///</remarks>
        public OpenShiftAssignment CopyNew()
        {
            OpenShiftAssignment newEntity = new OpenShiftAssignment(this.shift, this.position, this.skill, this.assignmentReason);

            // An ID of 0 marks the copy as a new record to be inserted rather than updated.
            newEntity.ID = 0;

            newEntity.IsActive = this.isActive;
            // Shift and definitions are cloned, not copied new, so the copy still refers to the
            // same stored shift, position, skill and reason.
            newEntity.Shift = this.shift.Clone();
            newEntity.Position = this.position.Clone();
            newEntity.Skill = this.skill.Clone();
            newEntity.AssignmentReason = this.assignmentReason.Clone();
            newEntity.RequiredCount = this.requiredCount;
            newEntity.Date = this.date;
            newEntity.IsOnCall = this.isOnCall;
            newEntity.IsShiftAdjusted = this.isShiftAdjusted;
            newEntity.AdjustedStartTime = this.adjustedStartTime;
            newEntity.AdjustedDuration = this.adjustedDuration;
            newEntity.AdjustedUnpaidDuration = this.adjustedUnpaidDuration;
            newEntity.Notes = this.notes;
            newEntity.DateCreated = this.dateCreated;
            newEntity.LastUpdated = this.lastUpdated;

            foreach(OpenShiftAssignmentBid openShiftAssignmentBid in this.OpenShiftAssignmentBids)
            {
                // Bids use CopyNew rather than Clone, so they too get new identities under the new
                // assignment.
                newEntity.OpenShiftAssignmentBids.Add(openShiftAssignmentBid.CopyNew());
            }

            // Mark as not dirty.
            newEntity.IsDirty = false;

            return newEntity;
        }

        #endregion

        #region Public Properties

        ///<summary>
        ///A property used to manipulate the ID property
        ///</summary>
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                // Assigning the same value leaves the dirty flag alone, so reloading unchanged
                // data does not trigger a save.
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the IsActive property
        ///</summary>
        ///<remarks>
        ///Inactive assignments are not considered to actually exist
        ///</remarks>
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Shift property
        ///</summary>
        public Shift Shift
        {
            get
            {
                return shift;
            }
            set
            {
                // This compares references unless Shift overloads the operator, so swapping in an
                // equal but separate shift object still marks the entity dirty.
                if (this.shift != value)
                {
                    this.shift = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Position property
        ///</summary>
        public TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition Position
        {
            get
            {
                return position;
            }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Skill property
        ///</summary>
        public TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition Skill
        {
            get
            {
                return skill;
            }
            set
            {
                if (this.skill != value)
                {
                    this.skill = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the AssignmentReason property
        ///</summary>
        public TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.Definition AssignmentReason
        {
            get
            {
                return assignmentReason;
            }
            set
            {
                if (this.assignmentReason != value)
                {
                    this.assignmentReason = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the RequiredCount property
        ///</summary>
        public double RequiredCount
        {
            get
            {
                return requiredCount;
            }
            set
            {
                // Exact floating-point comparison; any difference in the stored double counts as a
                // change.
                if (this.requiredCount != value)
                {
                    this.requiredCount = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Date property
        ///</summary>
        ///<remarks>
        ///While the start time is stored separately, a date is necessary to identify which day the shift falls on.
        ///</remarks>
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                if (this.date != value)
                {
                    this.date = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the IsOnCall property
        ///</summary>
        ///<remarks>
        ///On call assignments are still assignments but are not counted as regular paid duration.
        ///</remarks>
        public bool IsOnCall
        {
            get
            {
                return isOnCall;
            }
            set
            {
                if (this.isOnCall != value)
                {
                    this.isOnCall = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the IsShiftAdjusted property
        ///</summary>
        ///<remarks>
        ///Shift adjusted assignments use the adjusted start time and durations instead of the shift's own values.
        ///</remarks>
        public bool IsShiftAdjusted
        {
            get
            {
                return isShiftAdjusted;
            }
            set
            {
                if (this.isShiftAdjusted != value)
                {
                    this.isShiftAdjusted = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the AdjustedStartTime property
        ///</summary>
        public TimeSpan AdjustedStartTime
        {
            get
            {
                return adjustedStartTime;
            }
            set
            {
                if (this.adjustedStartTime != value)
                {
                    this.adjustedStartTime = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the AdjustedDuration property
        ///</summary>
        public int AdjustedDuration
        {
            get
            {
                return adjustedDuration;
            }
            set
            {
                if (this.adjustedDuration != value)
                {
                    this.adjustedDuration = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the AdjustedUnpaidDuration property
        ///</summary>
        public int AdjustedUnpaidDuration
        {
            get
            {
                return adjustedUnpaidDuration;
            }
            set
            {
                if (this.adjustedUnpaidDuration != value)
                {
                    this.adjustedUnpaidDuration = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the Notes property
        ///</summary>
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                // String comparison is by value, so assigning an equal string does not mark the
                // entity dirty.
                if (this.notes != value)
                {
                    this.notes = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the DateCreated property
        ///</summary>
        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property used to manipulate the LastUpdated property
        ///</summary>
        public DateTime LastUpdated
        {
            get
            {
                return lastUpdated;
            }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    this.IsDirty = true;
                }
            }
        }

        ///<summary>
        ///A property to access the child collection of open shift assignment bids
        ///</summary>
        ///<remarks>
        ///This property does not mark the base entity as dirty, as it is
        ///a child collection.
        ///</remarks>
        public List<OpenShiftAssignmentBid> OpenShiftAssignmentBids
        {
            get
            {
                // The caller gets the live list, so adding or removing bids changes this
                // assignment directly with no dirty tracking; there is no setter, so the list is
                // never replaced.
                return this.openShiftAssignmentBids;
            }
        }

        #endregion

        #region Dirty

        ///<summary>
        ///A property to return whether this entity is dirty (modified).
        ///</summary>
        public override bool IsDirty
        {
            get
            {
                // The entity is dirty when its own fields changed or any attached shift or
                // definition reports changes; the bid collection is not included. A null child is
                // treated as clean.
                return base.IsDirty
                    || (this.shift != null && this.shift.IsDirty)
                    || (this.position != null && this.position.IsDirty)
                    || (this.skill != null && this.skill.IsDirty)
                    || (this.assignmentReason != null && this.assignmentReason.IsDirty);
            }
        }

        #endregion

        #region Overrides

        ///<summary>
        ///Overrides ToString to return strings that are of more use in the application
        ///</summary>
        public override string ToString()
        {
            string returnVal = string.Empty;

            // Relies on the shift's own ToString; a null shift formats as an empty string.
            returnVal += string.Format("{0}", this.shift);
            returnVal += string.Format(", {0}", this.date.ToShortDateString());

            return returnVal;
        }

        #endregion
    }
}
