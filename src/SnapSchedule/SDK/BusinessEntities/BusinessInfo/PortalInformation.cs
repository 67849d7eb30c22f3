/*
 * Holds one portal settings record: company identifiers, six feature switches, seven integer
 * limits and two timestamps, with change tracking through the IsDirty flag inherited from
 * BaseEntity. Every public setter raises IsDirty only when the new value differs from the stored
 * one. Constructors and the copy methods clear the flag as their last step, so a freshly built or
 * copied object starts clean. Clone keeps the ID, while CopyNew resets it to 0 so the copy reads
 * as a new record.
 */
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>
	/// Field values reach the object either through constructors, which assign fields directly and
	/// bypass dirty tracking, or through property setters, which mark the object dirty on a real
	/// change.
	/// </summary>
	public class PortalInformation : BaseEntity
	{
		# region Private Variables
		/// <summary>
		/// Zero is the default until a value is assigned; CopyNew also produces 0 here.
		/// </summary>
		private int id;
		/// <summary>
		/// The three company strings start as empty strings rather than null, so a new object never
		/// holds null for them unless a caller sets null.
		/// </summary>
		private string companyCode = string.Empty;
		private string companyResource = string.Empty;
		private string companyPassword = string.Empty;
		/// <summary>
		/// All six feature switches default to true for a new instance.
		/// </summary>
		private bool allowScheduleView = true;
		private bool allowEmployeeDirectoryView = true;
		private bool allowOpenShiftRequest = true;
		private bool allowTimeOffRequest = true;
		private bool allowPunchRequest = true;
		private bool allowUpdateEmployee = true;
		/// <summary>
		/// These seven integers are the defaults a new instance carries until a constructor or
		/// setter replaces them.
		/// </summary>
		private int scheduleViewPeriodLookAhead = 2;
		private int openShiftRequestPeriodLookAhead = 2;
		private int timeOffRequestPeriodLookAhead = 12;
		private int maxEarlyPunchInDuration = 60;
		private int maxLatePunchInDuration = 120;
		private int maxEarlyPunchOutDuration = 480;
		private int maxLatePunchOutDuration = 120;
		/// <summary>
		/// DateTime.Today gives the current local date at midnight, so both timestamps start with
		/// no time-of-day part.
		/// </summary>
		private System.DateTime dateCreated = System.DateTime.Today;
		private System.DateTime lastUpdated = System.DateTime.Today;
		# endregion Private Variables 

		# region Constructors
		public PortalInformation()
		{
			// this handles the case where we have a newly instantiated instance
			SetDefaults();

			// Runs after SetDefaults, so any property changes that call makes do not leave the new
			// object marked dirty.
			this.IsDirty = false;
		}
		/// <summary>
		/// Chains to the parameterless constructor first, so SetDefaults runs before the id is
		/// stored.
		/// </summary>
		public PortalInformation(int id) : this()
		{
			this.id = id;

			this.IsDirty = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor, so SetDefaults runs first and every passed
		/// value then overwrites the corresponding field.
		/// </summary>
		public PortalInformation(int id, string companyCode, string companyResource, string companyPassword, bool allowScheduleView, bool allowEmployeeDirectoryView, bool allowOpenShiftRequest, bool allowTimeOffRequest, bool allowPunchRequest, bool allowUpdateEmployee, int scheduleViewPeriodLookAhead, int openShiftRequestPeriodLookAhead, int timeOffRequestPeriodLookAhead, int maxEarlyPunchInDuration, int maxLatePunchInDuration, int maxEarlyPunchOutDuration, int maxLatePunchOutDuration, System.DateTime dateCreated, System.DateTime lastUpdated) : this()  
		{
			// Fields are assigned directly rather than through the properties, so these writes
			// never touch IsDirty.
			this.id = id;
			this.companyCode = companyCode;
			this.companyResource = companyResource;
			this.companyPassword = companyPassword;
			this.allowScheduleView = allowScheduleView;
			this.allowEmployeeDirectoryView = allowEmployeeDirectoryView;
			this.allowOpenShiftRequest = allowOpenShiftRequest;
			this.allowTimeOffRequest = allowTimeOffRequest;
			this.allowPunchRequest = allowPunchRequest;
			this.allowUpdateEmployee = allowUpdateEmployee;
			this.scheduleViewPeriodLookAhead = scheduleViewPeriodLookAhead;
			this.openShiftRequestPeriodLookAhead = openShiftRequestPeriodLookAhead;
			this.timeOffRequestPeriodLookAhead = timeOffRequestPeriodLookAhead;
			this.maxEarlyPunchInDuration = maxEarlyPunchInDuration;
			this.maxLatePunchInDuration = maxLatePunchInDuration;
			this.maxEarlyPunchOutDuration = maxEarlyPunchOutDuration;
			this.maxLatePunchOutDuration = maxLatePunchOutDuration;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			
			// Still needed in case the chained constructor left the flag set.
			this.IsDirty = false;
		}

		/// <summary>
		/// Returns an independent object with the same ID and field values, so changes to the copy
		/// do not alter this instance.
		/// </summary>
		public PortalInformation Clone()
		{
			// The initializer runs after the constructor and assigns through the setters, which
			// raise IsDirty wherever a value differs from the defaults. IsDirty = false must
			// therefore stay the last entry; moving it earlier would leave clones marked dirty.
			return new PortalInformation()
			{
				ID = this.id,
				CompanyCode = this.companyCode,
				CompanyResource = this.companyResource,
				CompanyPassword = this.companyPassword,
				AllowScheduleView = this.allowScheduleView,
				AllowEmployeeDirectoryView = this.allowEmployeeDirectoryView,
				AllowOpenShiftRequest = this.allowOpenShiftRequest,
				AllowTimeOffRequest = this.allowTimeOffRequest,
				AllowPunchRequest = this.allowPunchRequest,
				AllowUpdateEmployee = this.allowUpdateEmployee,
				ScheduleViewPeriodLookAhead = this.scheduleViewPeriodLookAhead,
				OpenShiftRequestPeriodLookAhead = this.openShiftRequestPeriodLookAhead,
				TimeOffRequestPeriodLookAhead = this.timeOffRequestPeriodLookAhead,
				MaxEarlyPunchInDuration = this.maxEarlyPunchInDuration,
				MaxLatePunchInDuration = this.maxLatePunchInDuration,
				MaxEarlyPunchOutDuration = this.maxEarlyPunchOutDuration,
				MaxLatePunchOutDuration = this.maxLatePunchOutDuration,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false
			};
		}
		
		/// <summary>
		/// Differs from Clone only in setting ID to 0, so the copy reads as a record without an ID.
		/// Both timestamps are still copied from this instance.
		/// </summary>
		public PortalInformation CopyNew()
		{
			return new PortalInformation()
			{
				ID = 0,
				CompanyCode = this.companyCode,
				CompanyResource = this.companyResource,
				CompanyPassword = this.companyPassword,
				AllowScheduleView = this.allowScheduleView,
				AllowEmployeeDirectoryView = this.allowEmployeeDirectoryView,
				AllowOpenShiftRequest = this.allowOpenShiftRequest,
				AllowTimeOffRequest = this.allowTimeOffRequest,
				AllowPunchRequest = this.allowPunchRequest,
				AllowUpdateEmployee = this.allowUpdateEmployee,
				ScheduleViewPeriodLookAhead = this.scheduleViewPeriodLookAhead,
				OpenShiftRequestPeriodLookAhead = this.openShiftRequestPeriodLookAhead,
				TimeOffRequestPeriodLookAhead = this.timeOffRequestPeriodLookAhead,
				MaxEarlyPunchInDuration = this.maxEarlyPunchInDuration,
				MaxLatePunchInDuration = this.maxLatePunchInDuration,
				MaxEarlyPunchOutDuration = this.maxEarlyPunchOutDuration,
				MaxLatePunchOutDuration = this.maxLatePunchOutDuration,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false
			};
		}
		# endregion Constructors

		# region Public Methods
		# endregion Public Methods

		# region Properties
		/// <summary>
		/// All settable properties below use the same pattern: compare with the stored field and,
		/// only when it differs, store the value and set IsDirty.
		/// </summary>
		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{
				// Assigning the value already held leaves IsDirty unchanged, so redundant writes
				// do not mark the object for saving. For strings, != compares contents, not
				// references.
				if (id != value)
				{
					id = value;

					// The flag is only ever set here, never cleared; clearing happens in the
					// constructors, in the copy methods, or by whatever code assigns IsDirty =
					// false.
					IsDirty = true;
				}
			}
		}

		public string CompanyCode
		{
			get
			{
				return this.companyCode;
			}
			set
			{
				if (companyCode != value)
				{
					companyCode = value;

					IsDirty = true;
				}
			}
		}

		public string CompanyResource
		{
			get
			{
				return this.companyResource;
			}
			set
			{
				if (companyResource != value)
				{
					companyResource = value;

					IsDirty = true;
				}
			}
		}

		public string CompanyPassword
		{
			get
			{
				return this.companyPassword;
			}
			set
			{
				if (companyPassword != value)
				{
					companyPassword = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowScheduleView
		{
			get
			{
				return this.allowScheduleView;
			}
			set
			{
				if (allowScheduleView != value)
				{
					allowScheduleView = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowEmployeeDirectoryView
		{
			get
			{
				return this.allowEmployeeDirectoryView;
			}
			set
			{
				if (allowEmployeeDirectoryView != value)
				{
					allowEmployeeDirectoryView = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowOpenShiftRequest
		{
			get
			{
				return this.allowOpenShiftRequest;
			}
			set
			{
				if (allowOpenShiftRequest != value)
				{
					allowOpenShiftRequest = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowTimeOffRequest
		{
			get
			{
				return this.allowTimeOffRequest;
			}
			set
			{
				if (allowTimeOffRequest != value)
				{
					allowTimeOffRequest = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowPunchRequest
		{
			get
			{
				return this.allowPunchRequest;
			}
			set
			{
				if (allowPunchRequest != value)
				{
					allowPunchRequest = value;

					IsDirty = true;
				}
			}
		}

		public bool AllowUpdateEmployee
		{
			get
			{
				return this.allowUpdateEmployee;
			}
			set
			{
				if (allowUpdateEmployee != value)
				{
					allowUpdateEmployee = value;

					IsDirty = true;
				}
			}
		}

		public int ScheduleViewPeriodLookAhead
		{
			get
			{
				return this.scheduleViewPeriodLookAhead;
			}
			set
			{
				if (scheduleViewPeriodLookAhead != value)
				{
					scheduleViewPeriodLookAhead = value;

					IsDirty = true;
				}
			}
		}

		public int OpenShiftRequestPeriodLookAhead
		{
			get
			{
				return this.openShiftRequestPeriodLookAhead;
			}
			set
			{
				if (openShiftRequestPeriodLookAhead != value)
				{
					openShiftRequestPeriodLookAhead = value;

					IsDirty = true;
				}
			}
		}

		public int TimeOffRequestPeriodLookAhead
		{
			get
			{
				return this.timeOffRequestPeriodLookAhead;
			}
			set
			{
				if (timeOffRequestPeriodLookAhead != value)
				{
					timeOffRequestPeriodLookAhead = value;

					IsDirty = true;
				}
			}
		}

		public int MaxEarlyPunchInDuration
		{
			get
			{
				return this.maxEarlyPunchInDuration;
			}
			set
			{
				if (maxEarlyPunchInDuration != value)
				{
					maxEarlyPunchInDuration = value;

					IsDirty = true;
				}
			}
		}

		public int MaxLatePunchInDuration
		{
			get
			{
				return this.maxLatePunchInDuration;
			}
			set
			{
				if (maxLatePunchInDuration != value)
				{
					maxLatePunchInDuration = value;

					IsDirty = true;
				}
			}
		}

		public int MaxEarlyPunchOutDuration
		{
			get
			{
				return this.maxEarlyPunchOutDuration;
			}
			set
			{
				if (maxEarlyPunchOutDuration != value)
				{
					maxEarlyPunchOutDuration = value;

					IsDirty = true;
				}
			}
		}

		public int MaxLatePunchOutDuration
		{
			get
			{
				return this.maxLatePunchOutDuration;
			}
			set
			{
				if (maxLatePunchOutDuration != value)
				{
					maxLatePunchOutDuration = value;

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
				if (dateCreated != value)
				{
					dateCreated = value;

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
				if (lastUpdated != value)
				{
					lastUpdated = value;

					IsDirty = true;
				}
			}
		}
		# endregion Properties

		# region Property Overrides 
		/// <summary>
		/// Only the getter is overridden and it returns the base value unchanged. Assignments to
		/// IsDirty in this class still go to the inherited set accessor.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				return base.IsDirty ;
			}
		}
		# endregion Property Overrides 

		# region ToString Override 
		/// <summary>
		/// Always returns an empty string, whatever the field values are.
		/// </summary>
		public override string ToString()
		{
			string displayString = string.Empty;

			return displayString;
		}
		# endregion ToString Override 
    }
}
