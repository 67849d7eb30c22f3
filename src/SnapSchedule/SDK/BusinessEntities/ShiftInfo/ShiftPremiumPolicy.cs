#region Using Directives
using System;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// A pay premium for the shifts it lists, earned on the applicable days (weekday mask or
	/// listed dates) inside a daily time window, for work and for on-call time.
	/// </summary>
	public class ShiftPremiumPolicy : BaseEntity
	{
		/// <summary>
		/// A new policy applies all day (00:00 for 1440 minutes) on every day, and lists no
		/// shifts or dates.
		/// </summary>
		public ShiftPremiumPolicy()
		{
			this.SetDefaults();

			this.IsDirty = false;
		}

		/// <summary>
		/// The shift and date lists are copied with clones of their entries, so the copy shares
		/// no child objects with this policy.
		/// </summary>
		public ShiftPremiumPolicy Clone()
		{
			ShiftPremiumPolicy policy = new ShiftPremiumPolicy();

			policy.ID = this.id;
			policy.Code = this.code;
			policy.Description = this.description;
			policy.IsShiftRate = this.isShiftRate;
			policy.ShiftRate = this.shiftRate;
			policy.IsHourlyRate = this.isHourlyRate;
			policy.HourlyRate = this.hourlyRate;
			policy.IsRateMulitiplier = this.isRateMulitiplier;
			policy.RateMultiplier = this.rateMultiplier;
			policy.ApplicableDayMask = this.applicableDayMask;
			policy.ApplicableStartTime = this.applicableStartTime;
			policy.ApplicableDuration = this.applicableDuration;
			policy.IncludeOvertimeExempt = this.includeOvertimeExempt;
			policy.IncludeInOvertimeCalculation = this.includeInOvertimeCalculation;
			policy.IsOnCallShiftRate = this.isOnCallShiftRate;
			policy.OnCallShiftRate = this.onCallShiftRate;
			policy.IsOnCallHourlyRate = this.isOnCallHourlyRate;
			policy.OnCallHourlyRate = this.onCallHourlyRate;
			policy.IsOnCallRateMulitiplier = this.isOnCallRateMulitiplier;
			policy.OnCallRateMultiplier = this.onCallRateMultiplier;
			policy.IncludeOnCallInOvertimeCalculation = this.includeOnCallInOvertimeCalculation;
			policy.DateCreated = this.dateCreated;
			policy.LastUpdated = this.lastUpdated;

			foreach (ShiftPremiumPolicyShift policyShift in this.shiftPremiumPolicyShifts)
			{
				policy.ShiftPremiumPolicyShifts.Add(policyShift.Clone());
			}
			foreach (ShiftPremiumPolicyDate policyDate in this.shiftPremiumPolicyDates)
			{
				policy.ShiftPremiumPolicyDates.Add(policyDate.Clone());
			}

			// The setters above mark the copy dirty, so the flag is cleared at the end.
			policy.IsDirty = false;

			return policy;
		}

		#region Properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					IsDirty = true;
				}
			}
		}

		public string Code
		{
			get { return this.code; }
			set
			{
				if (this.code != value)
				{
					this.code = value;
					IsDirty = true;
				}
			}
		}

		public string Description
		{
			get { return this.description; }
			set
			{
				if (this.description != value)
				{
					this.description = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// When set, ShiftRate is paid once per shift.
		/// </summary>
		public bool IsShiftRate
		{
			get { return this.isShiftRate; }
			set
			{
				if (this.isShiftRate != value)
				{
					this.isShiftRate = value;
					IsDirty = true;
				}
			}
		}

		public decimal ShiftRate
		{
			get { return this.shiftRate; }
			set
			{
				if (this.shiftRate != value)
				{
					this.shiftRate = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// When set, HourlyRate is paid for each hour inside the applicable window.
		/// </summary>
		public bool IsHourlyRate
		{
			get { return this.isHourlyRate; }
			set
			{
				if (this.isHourlyRate != value)
				{
					this.isHourlyRate = value;
					IsDirty = true;
				}
			}
		}

		public decimal HourlyRate
		{
			get { return this.hourlyRate; }
			set
			{
				if (this.hourlyRate != value)
				{
					this.hourlyRate = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// When set, the employee's hourly cost times RateMultiplier is paid for each hour inside the
		/// applicable window. The name keeps the spelling of the database column.
		/// </summary>
		public bool IsRateMulitiplier
		{
			get { return this.isRateMulitiplier; }
			set
			{
				if (this.isRateMulitiplier != value)
				{
					this.isRateMulitiplier = value;
					IsDirty = true;
				}
			}
		}

		public double RateMultiplier
		{
			get { return this.rateMultiplier; }
			set
			{
				if (this.rateMultiplier != value)
				{
					this.rateMultiplier = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// One bit per DayOfWeek, Sunday = bit 0; 255 applies on every day.
		/// </summary>
		public int ApplicableDayMask
		{
			get { return this.applicableDayMask; }
			set
			{
				if (this.applicableDayMask != value)
				{
					this.applicableDayMask = value;
					IsDirty = true;
				}
			}
		}

		public TimeSpan ApplicableStartTime
		{
			get { return this.applicableStartTime; }
			set
			{
				if (this.applicableStartTime != value)
				{
					this.applicableStartTime = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Length of the applicable window in minutes.
		/// </summary>
		public int ApplicableDuration
		{
			get { return this.applicableDuration; }
			set
			{
				if (this.applicableDuration != value)
				{
					this.applicableDuration = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// When set, overtime exempt employees earn the premium too.
		/// </summary>
		public bool IncludeOvertimeExempt
		{
			get { return this.includeOvertimeExempt; }
			set
			{
				if (this.includeOvertimeExempt != value)
				{
					this.includeOvertimeExempt = value;
					IsDirty = true;
				}
			}
		}

		public bool IncludeInOvertimeCalculation
		{
			get { return this.includeInOvertimeCalculation; }
			set
			{
				if (this.includeInOvertimeCalculation != value)
				{
					this.includeInOvertimeCalculation = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The OnCall members pay on-call assignments the same way as the members above pay work.
		/// </summary>
		public bool IsOnCallShiftRate
		{
			get { return this.isOnCallShiftRate; }
			set
			{
				if (this.isOnCallShiftRate != value)
				{
					this.isOnCallShiftRate = value;
					IsDirty = true;
				}
			}
		}

		public decimal OnCallShiftRate
		{
			get { return this.onCallShiftRate; }
			set
			{
				if (this.onCallShiftRate != value)
				{
					this.onCallShiftRate = value;
					IsDirty = true;
				}
			}
		}

		public bool IsOnCallHourlyRate
		{
			get { return this.isOnCallHourlyRate; }
			set
			{
				if (this.isOnCallHourlyRate != value)
				{
					this.isOnCallHourlyRate = value;
					IsDirty = true;
				}
			}
		}

		public decimal OnCallHourlyRate
		{
			get { return this.onCallHourlyRate; }
			set
			{
				if (this.onCallHourlyRate != value)
				{
					this.onCallHourlyRate = value;
					IsDirty = true;
				}
			}
		}

		public bool IsOnCallRateMulitiplier
		{
			get { return this.isOnCallRateMulitiplier; }
			set
			{
				if (this.isOnCallRateMulitiplier != value)
				{
					this.isOnCallRateMulitiplier = value;
					IsDirty = true;
				}
			}
		}

		public double OnCallRateMultiplier
		{
			get { return this.onCallRateMultiplier; }
			set
			{
				if (this.onCallRateMultiplier != value)
				{
					this.onCallRateMultiplier = value;
					IsDirty = true;
				}
			}
		}

		public bool IncludeOnCallInOvertimeCalculation
		{
			get { return this.includeOnCallInOvertimeCalculation; }
			set
			{
				if (this.includeOnCallInOvertimeCalculation != value)
				{
					this.includeOnCallInOvertimeCalculation = value;
					IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					IsDirty = true;
				}
			}
		}

		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set
			{
				if (this.lastUpdated != value)
				{
					this.lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The shifts the policy applies to. Changes to the list do not mark the policy dirty.
		/// </summary>
		public List<ShiftPremiumPolicyShift> ShiftPremiumPolicyShifts
		{
			get { return this.shiftPremiumPolicyShifts; }
		}

		/// <summary>
		/// Dates on which the policy applies whatever ApplicableDayMask says.
		/// </summary>
		public List<ShiftPremiumPolicyDate> ShiftPremiumPolicyDates
		{
			get { return this.shiftPremiumPolicyDates; }
		}

		#endregion

		#region Applicability

		/// <summary>
		/// ApplicableStartTime plus ApplicableDuration minutes, not wrapped at midnight: 22:00 plus
		/// 480 minutes gives 1.06:00, like Shift.EndTime.
		/// </summary>
		public TimeSpan ApplicableEndTime
		{
			get { return this.applicableStartTime.Add(new TimeSpan(0, this.applicableDuration, 0)); }
		}

		/// <summary>
		/// A window of a whole day (1440 minutes) or more covers every time of day, whatever its
		/// start, so all the paid or worked time earns the premium.
		/// </summary>
		public bool IsApplicableAllDay
		{
			get { return this.applicableDuration >= 1440; }
		}

		public bool IsApplicableDay(DayOfWeek dayOfWeek)
		{
			// The bit index is the DayOfWeek value, where Sunday is bit 0 and Saturday is bit 6.
			return MathUtility.TestBit(this.applicableDayMask, (int)dayOfWeek);
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{0}", this.description);
		}

		#region Private Members
		private int id;
		private string code = string.Empty;
		private string description = string.Empty;
		private bool isShiftRate;
		private decimal shiftRate;
		private bool isHourlyRate;
		private decimal hourlyRate;
		private bool isRateMulitiplier;
		private double rateMultiplier;
		private int applicableDayMask = 255;
		private TimeSpan applicableStartTime;
		private int applicableDuration = 1440;
		private bool includeOvertimeExempt;
		private bool includeInOvertimeCalculation;
		private bool isOnCallShiftRate;
		private decimal onCallShiftRate;
		private bool isOnCallHourlyRate;
		private decimal onCallHourlyRate;
		private bool isOnCallRateMulitiplier;
		private double onCallRateMultiplier;
		private bool includeOnCallInOvertimeCalculation;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;

		private List<ShiftPremiumPolicyShift> shiftPremiumPolicyShifts = new List<ShiftPremiumPolicyShift>();
		private List<ShiftPremiumPolicyDate> shiftPremiumPolicyDates = new List<ShiftPremiumPolicyDate>();
		#endregion
	}
}
