#region

using System;
using TORSATRA.Framework.SDK;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// This class contains an OpenShiftAssignmentID and the bidding Employee.
    /// </summary>
    public class OpenShiftAssignmentBid : TORSATRA.SnapSchedule.SDK.BusinessEntities.Base.BaseEntity
    {
        #region This region contains Public Enums
        /// <summary>
        /// IDs for the Bid's status.
        /// </summary>
        public enum StatusEnum
        {
            /// <summary>
            /// Pending.
            /// </summary>
            Pending = 1,

            /// <summary>
            /// Approved.
            /// </summary>
            Approved = 2,

            /// <summary>
            /// Rejected.
            /// </summary>
            Rejected = 3
        }
        #endregion
        
        #region This region contains Private Fields
	        /// <summary>
	        /// Backing fields are assigned directly in the constructors so the dirty flag is not
	        /// raised. The public setters raise it only on an actual change.
	        /// </summary>
	        private Int32 id;
	        private Int32 openShiftAssignmentID;
	        /// <summary>
	        /// 1 is StatusEnum.Pending, so every new bid starts as pending.
	        /// </summary>
	        private Int32 statusValue = 1;
	        private TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee employee;
	        private Int32 dateOffset;
	        private String notes = String.Empty;
	        /// <summary>
	        /// DateTime.Today has no time part, for example midnight of the current local date.
	        /// </summary>
	        private DateTime dateCreated = DateTime.Today;
	        private DateTime lastUpdated = DateTime.Today;
        #endregion
        
        /// <summary>
        /// Constructor that creates a new OpenShiftAssignmentBid.
        /// </summary>
        public OpenShiftAssignmentBid()
        {
                id = 0;
	            openShiftAssignmentID = 0;
	            statusValue = 1;
	            // Only this constructor guarantees a non-null Employee. Clone and CopyNew call
	            // employee.Clone() only when one is present.
	            this.employee = new TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee();
	            dateOffset = 0;
	            notes = String.Empty;
	            dateCreated = DateTime.Today;
	            lastUpdated = DateTime.Today;

            // SetDefaults runs after the fields are set. The dirty flag is then cleared so
            // defaults do not count as edits.
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Constructor that creates a new OpenShiftAssignmentBid.
        /// </summary>
        /// <param name="employee">The Employee placing this bid.</param>
        public OpenShiftAssignmentBid(TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee employee)
        {
                id = 0;
	            openShiftAssignmentID = 0;
	            statusValue = 1;
	            // Whatever is passed is stored as is, including null. A null employee counts as
	            // clean in IsDirty and prints as an empty string.
	            this.employee = employee;
	            dateOffset = 0;
	            notes = String.Empty;
	            dateCreated = DateTime.Today;
	            lastUpdated = DateTime.Today;

            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Constructor that creates a new OpenShiftAssignmentBid and sets it ID.
        /// </summary>
        /// <param name="id">The ID of this OpenShiftAssignmentBid.</param>
        public OpenShiftAssignmentBid(Int32 id)
            : this()
        {
            // this() runs first, so the id assigned here overrides the 0 set there.
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// Constructor that explicitly sets all fields.
        /// </summary>
        public OpenShiftAssignmentBid(Int32 id, Int32 openShiftAssignmentID, Int32 statusValue, TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee employee, Int32 dateOffset, String notes, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.openShiftAssignmentID = openShiftAssignmentID;
            // Not checked against StatusEnum, so any integer is stored. Status then casts it to a
            // value with no named member.
            this.statusValue = statusValue;
            this.employee = employee;
            this.dateOffset = dateOffset;
            this.notes = notes;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        /// <summary>
        /// Clone this OpenShiftAssignmentBid but maintains  
        /// its ID.
        /// </summary>
        /// <returns>A cloned OpenShiftAssignmentBid</returns>
        public OpenShiftAssignmentBid Clone()
        {
            // The employee passed here is replaced below by a copy, so the clone does not share an
            // Employee with the original. The dirty flag the setters raise is cleared afterwards.
            OpenShiftAssignmentBid clone = new OpenShiftAssignmentBid(this.employee);

            clone.ID = id;
                clone.OpenShiftAssignmentID = openShiftAssignmentID;
                clone.StatusValue = statusValue;
                clone.Employee = employee == null ? null : employee.Clone();
                clone.DateOffset = dateOffset;
                clone.Notes = notes;
                clone.DateCreated = dateCreated;
                clone.LastUpdated = lastUpdated;

            clone.IsDirty = false;

            return clone;
        }

        /// <summary>
        /// Create a copy of this OpenShiftAssignmentBid that has no ID.
        /// </summary>
        /// <returns>A copied OpenShiftAssignmentBid</returns>
        public OpenShiftAssignmentBid CopyNew()
        {
            OpenShiftAssignmentBid copy = new OpenShiftAssignmentBid(this.employee);

            // ID 0 marks the copy as unsaved. Everything else, including DateCreated, is copied
            // from this bid.
            copy.ID = 0;
                copy.OpenShiftAssignmentID = openShiftAssignmentID;
                copy.StatusValue = statusValue;
                copy.Employee = employee == null ? null : employee.Clone();
                copy.DateOffset = dateOffset;
                copy.Notes = notes;
                copy.DateCreated = dateCreated;
                copy.LastUpdated = lastUpdated;

            copy.IsDirty = false;

            return copy;
        }

        #region IEntity Members
        
        /// <summary>
        /// Property that get/sets this OpenShiftAssignmentBid's ID.
        /// </summary>
        public Int32 ID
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
        /// Sets the OpenShiftAssignmentID.
        /// </summary>
        public Int32 OpenShiftAssignmentID
        {
            get { return openShiftAssignmentID; }
            set
            {
                if (openShiftAssignmentID != value)
                {
                    openShiftAssignmentID = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sets the StatusValue.
        /// Three possibilities: Pending, Approved, Rejected.
        /// Use the Status property with the Enum instead of the IDs for 
        /// quick and easy access to the statuses.
        /// </summary>
        public Int32 StatusValue
        {
            get { return statusValue; }
            set
            {
                if (statusValue != value)
                {
                    statusValue = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sets the Employee.
        /// </summary>
        public TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo.Employee Employee
        {
            get { return this.employee; }
            set 
            {
                // Compares references through object, bypassing any equality overload on Employee.
                // Assigning an equal but different instance still marks the bid dirty.
                if ((object)this.employee != (object)value)
                {
                    this.employee = value;
                    IsDirty = true;
                }
            }
        }
        
        /// <summary>
        /// Sets the dateOffset.
        /// </summary>
        public Int32 DateOffset
        {
            get { return dateOffset; }
            set
            {
                if (dateOffset != value)
                {
                    dateOffset = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sets the Notes.
        /// </summary>
        public String Notes
        {
            get { return notes; }
            set
            {
                // String != compares text, so assigning the same text leaves the flag alone. Null
                // and an empty string count as different.
                if (notes != value)
                {
                    notes = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sets the DateCreated.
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
        /// Sets the LastUpdated.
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
        /// Property to determine if this instance is dirty.
        /// This instance is dirty when its own flag is set or
        /// when its Employee is dirty.
        /// </summary>
        public override bool IsDirty
        {
            // The bid is dirty if its own flag is set or its Employee is dirty. Setting IsDirty to
            // false clears only the bid's own flag.
            get
            {
                bool result = base.IsDirty;

                result |= this.employee != null && this.employee.IsDirty;

                return result;
            }
        }

        #endregion

        /// <summary>
        /// Format this entity's values as a string.
        /// </summary>
        /// <returns>A String that represents this entity.</returns>
        public override String ToString()
        {
            // String.Format writes null as an empty string, so a bid without an employee yields
            // "".
            String result = String.Empty;

            result += String.Format("{0}", employee);

            return result;
        }

        /// <summary>
        /// Sets the Enum that is associated with the status ID, which is
        /// stored here as statusValue.
        /// </summary>
        public OpenShiftAssignmentBid.StatusEnum Status
        {
            // The cast is unchecked. A stored value of 0 or above 3 comes back as an undefined
            // StatusEnum value instead of throwing.
            get { return (OpenShiftAssignmentBid.StatusEnum)statusValue; }
            set { this.StatusValue = (int)value; }
        }
    }
}
