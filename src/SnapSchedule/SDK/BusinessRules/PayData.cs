/*
 * Loads employees, shifts, tasks, time-off reasons, business information and premium policies from
 * a Session, widens the requested date range, and reads shift assignments, open shifts, time off
 * and punches over that wider range. Calculate rebuilds a per-employee, per-day table of Planned
 * and Recorded pay figures from scratch. It buckets raw items onto their dates, prices time off,
 * credits durations to association dates, adds on-call and shift premium pay, then prices daily
 * and period overtime and regular pay for each work period. Every Add or Remove method reruns
 * Calculate, and the Get methods filter the stored lists by date, with 0 meaning any ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;


namespace TORSATRA.SnapSchedule.SDK.BusinessRules {
	public class PayData {
		#region Fields

		private DateTime firstWorkPeriodStartDate = DateTime.Today;
		/// <summary>
		/// Employee ID, then date, to that day's figures; Calculate replaces it with an entry for
		/// every employee and every date of adjustedDateRange, so it is null until the
		/// constructor's first Calculate.
		/// </summary>
		private Dictionary<int, Dictionary<DateTime, PayDataDaily>> dailyPayData;
		private Dictionary<int, Employee> employeeDictionary;
		private Dictionary<int, Shift> shiftDictionary;
		private Dictionary<int, Task> taskDictionary;
		/// <summary>
		/// Inverse of each policy's shift list: shift ID to every policy naming that shift. A
		/// policy that names the same shift twice is listed twice for it.
		/// </summary>
		private Dictionary<int, List<ShiftPremiumPolicy>> ShiftPremiumPoliciesByShiftID;
		private Dictionary<int, TimeOffReason> timeOffReasonDictionary;
		private BusinessInformation businessInformation;
		private OvertimePayPolicy overtimePolicy;
		private List<ShiftAssignment> shiftAssignments;
		private List<OpenShiftAssignment> openShiftAssignments;
		private List<TimeOffSchedule> timeOffSchedules;
		private List<TimeOffRequest> timeOffRequests;
		private List<Punch> punches;
		private Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> validationDictionary;
		/// <summary>
		/// Requested range widened backwards and forwards by CalculateAdjustedDateRange; all data
		/// is read over this range and the daily table spans it.
		/// </summary>
		private DateRange adjustedDateRange;
		/// <summary>
		/// Range exactly as passed to the constructor; only its start is used, to find the first
		/// work period priced in Calculate.
		/// </summary>
		private DateRange desiredDateRange;
		private bool includePunches;
		private bool includeOpenShifts;
		private bool includeValidations;

		#endregion
		#region Constructor

		/// <summary>
		/// Order matters: businessInformation and shiftDictionary must be loaded before
		/// CalculateAdjustedDateRange, which reads both, and all lists must be loaded before the
		/// final Calculate.
		/// </summary>
		public PayData(Session session, DateRange dateRange) {
			this.employeeDictionary = session.EmployeeDataManager.ReadEmployeeDictionary();
			this.shiftDictionary = session.ShiftDataManager.ReadShiftDictionary();
			this.timeOffReasonDictionary = session.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
			this.taskDictionary = session.TaskDataManager.ReadTaskDictionary();
			this.businessInformation = session.BusinessInformationDataManager.ReadBusinessInformation();
			this.overtimePolicy = this.businessInformation.OvertimePayPolicy;

			this.desiredDateRange = dateRange;
			// The widened range lets days before the requested start count toward consecutive-day,
			// association-date and period totals.
			this.adjustedDateRange = this.CalculateAdjustedDateRange(dateRange, this.employeeDictionary);

			this.ShiftPremiumPoliciesByShiftID = new Dictionary<int, List<ShiftPremiumPolicy>>();
			IList<ShiftPremiumPolicy> allShiftPremiumPolicies = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicies();
			// Flattens policy-to-shifts into shift-to-policies so GetShiftPremiumPolicies can look
			// up by a single shift ID.
			foreach (ShiftPremiumPolicy shiftPremiumPolicy in allShiftPremiumPolicies) {
				foreach (ShiftPremiumPolicyShift policyShift in shiftPremiumPolicy.ShiftPremiumPolicyShifts) {
					if (!this.ShiftPremiumPoliciesByShiftID.ContainsKey(policyShift.Shift.ID)) {
						this.ShiftPremiumPoliciesByShiftID.Add(policyShift.Shift.ID, new List<ShiftPremiumPolicy>());
					}
					this.ShiftPremiumPoliciesByShiftID[policyShift.Shift.ID].Add(shiftPremiumPolicy);
				}
			}

			// Each list is read over the widened range, so assignments and punches outside the
			// requested range still feed association dates and overtime periods.
			this.shiftAssignments = session.ShiftAssignmentDataManager.ReadShiftAssignments(adjustedDateRange.StartDate, adjustedDateRange.EndDate, this.shiftDictionary, this.employeeDictionary, this.taskDictionary);
			this.openShiftAssignments = session.OpenShiftAssignmentDataManager.ReadOpenShiftAssignments(adjustedDateRange.StartDate, adjustedDateRange.EndDate, this.shiftDictionary, this.employeeDictionary);
			this.timeOffSchedules = session.TimeOffScheduleDataManager.ReadTimeOffSchedules(adjustedDateRange.StartDate, adjustedDateRange.EndDate, this.timeOffReasonDictionary, this.employeeDictionary);
			this.timeOffRequests = session.TimeOffRequestDataManager.ReadTimeOffRequests(adjustedDateRange.StartDate, adjustedDateRange.EndDate, this.timeOffReasonDictionary, this.employeeDictionary);
			this.punches = session.PunchDataManager.ReadPunches(adjustedDateRange.StartDate, adjustedDateRange.EndDate, this.shiftDictionary, this.employeeDictionary);
			this.Calculate();
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// No duplicate check: adding the same assignment twice buckets and pays it twice. Each Add
		/// and Remove reruns the full Calculate, so the cost grows with every item held.
		/// </summary>
		public void AddShiftAssignment(ShiftAssignment shiftAssignment) {
			this.shiftAssignments.Add(shiftAssignment);
			this.Calculate();
		}

		/// <summary>
		/// Only an item actually held triggers a recalculation; List.Remove drops the first equal
		/// occurrence.
		/// </summary>
		public void RemoveShiftAssignment(ShiftAssignment shiftAssignment) {
			if (this.shiftAssignments.Contains(shiftAssignment)) {
				this.shiftAssignments.Remove(shiftAssignment);
				this.Calculate();
			}
		}

		public void AddOpenShiftAssignment(OpenShiftAssignment openShiftAssignment) {
			this.openShiftAssignments.Add(openShiftAssignment);
			this.Calculate();
		}

		public void RemoveOpenShiftAssignment(OpenShiftAssignment openShiftAssignment) {
			if (this.openShiftAssignments.Contains(openShiftAssignment)) {
				this.openShiftAssignments.Remove(openShiftAssignment);
				this.Calculate();
			}
		}

		public void AddTimeOffSchedule(TimeOffSchedule timeOffSchedule) {
			this.timeOffSchedules.Add(timeOffSchedule);
			this.Calculate();
		}

		public void RemoveTimeOffSchedule(TimeOffSchedule timeOffSchedule) {
			if (this.timeOffSchedules.Contains(timeOffSchedule)) {
				this.timeOffSchedules.Remove(timeOffSchedule);
				this.Calculate();
			}
		}

		public void AddTimeOffRequest(TimeOffRequest timeOffRequest) {
			this.timeOffRequests.Add(timeOffRequest);
			this.Calculate();
		}

		public void RemoveTimeOffRequest(TimeOffRequest timeOffRequest) {
			if (this.timeOffRequests.Contains(timeOffRequest)) {
				this.timeOffRequests.Remove(timeOffRequest);
				this.Calculate();
			}
		}

		public void AddPunch(Punch punch) {
			this.punches.Add(punch);
			this.Calculate();
		}

		public void RemovePunch(Punch punch) {
			if (this.punches.Contains(punch)) {
				this.punches.Remove(punch);
				this.Calculate();
			}
		}

		public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange) {
			return this.GetShiftAssignments(dateRange, 0, 0);
		}

		public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange, int shiftID) {
			return this.GetShiftAssignments(dateRange, shiftID, 0);
		}

		/// <summary>
		/// Filters by the assignment's own Date, not its AssociationDate; a shiftID or employeeID
		/// of 0 disables that filter.
		/// </summary>
		public List<ShiftAssignment> GetShiftAssignments(DateRange dateRange, int shiftID, int employeeID) {
			List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
			foreach (ShiftAssignment shiftAssignment in this.shiftAssignments) {
				if (dateRange.Contains(shiftAssignment.Date)) {
					if (shiftID == 0 || shiftID == shiftAssignment.Shift.ID) {
						if (employeeID == 0 || employeeID == shiftAssignment.Employee.ID) {
							shiftAssignments.Add(shiftAssignment);
						}
					}
				}
			}
			return shiftAssignments;
		}

		/// <summary>
		/// Returns a new list holding the same assignment objects, so changing the list does not
		/// touch internal state but changing an item does.
		/// </summary>
		public List<ShiftAssignment> GetShiftAssignments() {
			List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
			shiftAssignments.AddRange(this.shiftAssignments);
			return shiftAssignments;
		}

		/// <summary>
		/// Same as the date filter above but keyed on AssociationDate, the day that pay and
		/// durations are credited to.
		/// </summary>
		public List<ShiftAssignment> GetAssociatedShiftAssignments(DateRange dateRange) {
			List<ShiftAssignment> shiftAssignments = new List<ShiftAssignment>();
			foreach (ShiftAssignment shiftAssignment in this.shiftAssignments) {
				if (dateRange.Contains(shiftAssignment.AssociationDate)) {
					shiftAssignments.Add(shiftAssignment);
				}
			}
			return shiftAssignments;
		}

		public List<Punch> GetPunches(DateRange dateRange) {
			return this.GetPunches(dateRange, 0);
		}

		/// <summary>
		/// Punches are placed by SnapshotAssignmentDate here, matching how PopulateRawData buckets
		/// them; shiftID 0 means any shift.
		/// </summary>
		public List<Punch> GetPunches(DateRange dateRange, int shiftID) {
			List<Punch> punches = new List<Punch>();
			foreach (Punch punch in this.punches) {
				if (dateRange.Contains(punch.SnapshotAssignmentDate)) {
					if (shiftID == 0 || shiftID == punch.Shift.ID) {
						punches.Add(punch);
					}
				}
			}
			return punches;
		}

		public List<Punch> GetPunches() {
			List<Punch> punches = new List<Punch>();
			punches.AddRange(this.punches);
			return punches;
		}

		/// <summary>
		/// Keyed on AssociationDate, the day punch durations and premiums are credited to in
		/// Calculate.
		/// </summary>
		public List<Punch> GetAssociatedPunches(DateRange dateRange) {
			List<Punch> punches = new List<Punch>();
			foreach (Punch punch in this.punches) {
				if (dateRange.Contains(punch.AssociationDate)) {
					punches.Add(punch);
				}
			}
			return punches;
		}

		public List<OpenShiftAssignment> GetOpenShiftAssignments(DateRange dateRange) {
			return this.GetOpenShiftAssignments(dateRange, 0);
		}

		public List<OpenShiftAssignment> GetOpenShiftAssignments(DateRange dateRange, int shiftID) {
			List<OpenShiftAssignment> openShiftAssignments = new List<OpenShiftAssignment>();
			foreach (OpenShiftAssignment openShiftAssignment in this.openShiftAssignments) {
				if (dateRange.Contains(openShiftAssignment.Date)) {
					if (shiftID == 0 || shiftID == openShiftAssignment.Shift.ID) {
						openShiftAssignments.Add(openShiftAssignment);
					}
				}
			}
			return openShiftAssignments;
		}

		public List<OpenShiftAssignment> GetOpenShiftAssignments() {
			List<OpenShiftAssignment> openShiftAssignments = new List<OpenShiftAssignment>();
			openShiftAssignments.AddRange(this.openShiftAssignments);
			return openShiftAssignments;
		}

		public List<TimeOffSchedule> GetTimeOffSchedules(DateRange dateRange) {
			return this.GetTimeOffSchedules(dateRange, 0);
		}

		/// <summary>
		/// timeOffReasonID 0 returns every reason within the range.
		/// </summary>
		public List<TimeOffSchedule> GetTimeOffSchedules(DateRange dateRange, int timeOffReasonID) {
			List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>();
			foreach (TimeOffSchedule timeOffSchedule in this.timeOffSchedules) {
				if (dateRange.Contains(timeOffSchedule.Date)) {
					if (timeOffReasonID == 0 || timeOffReasonID == timeOffSchedule.TimeOffReason.ID) {
						timeOffSchedules.Add(timeOffSchedule);
					}
				}
			}
			return timeOffSchedules;
		}

		public List<TimeOffSchedule> GetTimeOffSchedules() {
			List<TimeOffSchedule> timeOffSchedules = new List<TimeOffSchedule>();
			timeOffSchedules.AddRange(this.timeOffSchedules);
			return timeOffSchedules;
		}

		public List<TimeOffRequest> GetTimeOffRequests(DateRange dateRange) {
			return this.GetTimeOffRequests(dateRange, 0);
		}

		public List<TimeOffRequest> GetTimeOffRequests(DateRange dateRange, int timeOffReasonID) {
			List<TimeOffRequest> timeOffRequests = new List<TimeOffRequest>();
			foreach (TimeOffRequest timeOffRequest in this.timeOffRequests) {
				if (dateRange.Contains(timeOffRequest.Date)) {
					if (timeOffReasonID == 0 || timeOffReasonID == timeOffRequest.TimeOffReason.ID) {
						timeOffRequests.Add(timeOffRequest);
					}
				}
			}
			return timeOffRequests;
		}

		public List<TimeOffRequest> GetTimeOffRequests() {
			List<TimeOffRequest> timeOffRequests = new List<TimeOffRequest>();
			timeOffRequests.AddRange(this.timeOffRequests);
			return timeOffRequests;
		}

		public List<Employee> GetEmployees() {
			List<Employee> employees = new List<Employee>();
			foreach (Employee employee in this.employeeDictionary.Values) {
				employees.Add(employee);
			}
			return employees;
		}

		public List<Shift> GetShifts() {
			List<Shift> shifts = new List<Shift>();
			shifts.AddRange(this.shiftDictionary.Values);
			return shifts;
		}

		/// <summary>
		/// Hands out the internal dictionary itself, so changes made by a caller are seen by this
		/// instance.
		/// </summary>
		public Dictionary<int, Shift> GetShiftDictionary() {
			return this.shiftDictionary;
		}

		public BusinessInformation GetBusinessInformation() {
			return this.businessInformation;
		}

		public Dictionary<ShiftAssignment, List<ShiftAssignmentBusinessRule.Validation>> GetValidationDictionary() {
			return this.validationDictionary;
		}

		/// <summary>
		/// Employees or dates outside the table, or a call before the first Calculate, yield a
		/// fresh empty PayDataDaily; anything written to that object is not kept.
		/// </summary>
		public PayDataDaily GetPayDataDaily(int employeeID, DateTime date) {
			if (this.dailyPayData != null && this.dailyPayData.ContainsKey(employeeID) && this.dailyPayData[employeeID].ContainsKey(date)) {
				return this.dailyPayData[employeeID][date];
			} else {
				return new PayDataDaily();
			}
		}

		/// <summary>
		/// Sums from the start of the work period containing toDate through toDate; only dates
		/// present in the table are added. Reads dailyPayData directly, so it needs Calculate to
		/// have run.
		/// </summary>
		public int GetPeriodTotalWorkDurationToDate(PayDataType payDataType, int employeeID, DateTime toDate) {
			DateTime fromDate = this.businessInformation.GetWorkPeriodStartDate(toDate);
			int duration = 0;
			for (DateTime date = fromDate; date <= toDate; date = date.AddDays(1)) {
				if (this.dailyPayData.ContainsKey(employeeID) && this.dailyPayData[employeeID].ContainsKey(date)) {
					duration += this.GetTotalWorkDuration(payDataType, employeeID, date);
				}
			}
			return duration;
		}

		/// <summary>
		/// Same walk as above but adds each day's OvertimeWorkDuration.
		/// </summary>
		public int GetPeriodOvertimeWorkDurationToDate(PayDataType payDataType, int employeeID, DateTime toDate) {
			DateTime fromDate = this.businessInformation.GetWorkPeriodStartDate(toDate);
			int duration = 0;
			for (DateTime date = fromDate; date <= toDate; date = date.AddDays(1)) {
				if (this.dailyPayData.ContainsKey(employeeID) && this.dailyPayData[employeeID].ContainsKey(date)) {
					duration += this.GetOvertimeWorkDuration(payDataType, employeeID, date);
				}
			}
			return duration;
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Rebuilds everything from scratch, since the later steps accumulate with += into fresh
		/// PayDataDaily objects. Step order is required: raw buckets feed durations, durations and
		/// on-call and premium pays feed the effective rate used for overtime.
		/// </summary>
		public void Calculate() {
			this.dailyPayData = new Dictionary<int, Dictionary<DateTime, PayDataDaily>>();
			foreach (Employee employee in this.employeeDictionary.Values) {
				this.dailyPayData.Add(employee.ID, new Dictionary<DateTime, PayDataDaily>());
				for (DateTime date = this.adjustedDateRange.StartDate; date <= this.adjustedDateRange.EndDate; date = date.AddDays(1)) {
					this.dailyPayData[employee.ID].Add(date, new PayDataDaily());
				}
			}
			this.PopulateRawData();
			this.UpdateTimeOffPays();
			this.UpdateOnCallAndWorkDurations();
			this.UpdateOnCallPays();
			this.UpdateShiftPremiumPays();
			// The first work period starts at the one containing the requested start, which is
			// never before adjustedDateRange.StartDate because CalculateAdjustedDateRange caps its
			// start at that period start.
			DateTime firstStartDate = this.businessInformation.GetWorkPeriodStartDate(this.desiredDateRange.StartDate);
			for (DateTime startDate = firstStartDate; startDate <= this.adjustedDateRange.EndDate;) {
				// Each period's length comes from the overtime policy, and the last one is clipped
				// to the adjusted end; the loop needs days of at least 1 to advance. Example: days
				// 7 starting Monday gives Monday to Sunday, then the next Monday.
				int days = this.overtimePolicy.GetDaysInWorkPeriod(startDate);
				DateTime endDate = startDate.AddDays(days - 1);
				if (endDate > this.adjustedDateRange.EndDate) {
					endDate = this.adjustedDateRange.EndDate;
				}
				// Planned and Recorded are priced independently over the same period.
				this.ComputePeriodPays(PayDataType.Planned, new DateRange(startDate, endDate));
				this.ComputePeriodPays(PayDataType.Recorded, new DateRange(startDate, endDate));
				startDate = startDate.AddDays(days);
			}
		}

		/// <summary>
		/// Any type other than Planned reads the Recorded half; the same rule holds for the sibling
		/// getters below.
		/// </summary>
		private int GetRegularWorkDuration(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.RegularWorkDuration;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.RegularWorkDuration;
			}
		}

		private int GetTotalWorkDuration(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.TotalWorkDuration;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.TotalWorkDuration;
			}
		}

		private int GetOvertimeWorkDuration(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.OvertimeWorkDuration;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.OvertimeWorkDuration;
			}
		}

		private PayDataDetailRegular GetRegularPayData(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.RegularPayData;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.RegularPayData;
			}
		}

		private PayDataDetailOvertime GetOvertimePayData(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.OvertimePayData;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.OvertimePayData;
			}
		}

		private decimal GetOnCallPaySubjectToOvertimeRule(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.OnCallPaySubjectToOvertimeRule;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.OnCallPaySubjectToOvertimeRule;
			}
		}

		private decimal GetShiftPremiumPaySubjectToOvertimeRule(PayDataType payDataType, int employeeID, DateTime date) {
			switch (payDataType) {
				case PayDataType.Planned:
					return this.GetPayDataDaily(employeeID, date).Planned.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule;
				default:
					return this.GetPayDataDaily(employeeID, date).Recorded.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule;
			}
		}

		/// <summary>
		/// Start is the requested start minus the largest MaxConsecutiveWorkDays across employees,
		/// moved back to the work period start if that is earlier. With no employees the maximum is
		/// 0.
		/// </summary>
		private DateRange CalculateAdjustedDateRange(DateRange dateRange, Dictionary<int, Employee> employees) {
			int maxConsecutiveWorkDays = 0;
			foreach (Employee employee in employees.Values) {
				maxConsecutiveWorkDays = Math.Max(maxConsecutiveWorkDays, employee.MaxConsecutiveWorkDays);
			}
			// Example: 6 days before a Wednesday is the previous Thursday; if the period began
			// that Monday, Thursday is earlier and is kept.
			DateTime startDate = dateRange.StartDate.AddDays(-maxConsecutiveWorkDays);
			DateTime workPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(dateRange.StartDate);
			if (startDate > workPeriodStartDate) {
				startDate = workPeriodStartDate;
			}
			int numShiftDaysBegin = 0;
			// Largest association offset across shifts, rounded up to whole days; offsets under
			// zero add nothing because the maximum starts at 0.
			foreach (Shift shift in this.shiftDictionary.Values) {
				numShiftDaysBegin = Math.Max(numShiftDaysBegin, (int)Math.Ceiling(Formatter.DurationToDays(shift.AssociationDateOffset)));
			}
			// The shift offset is only subtracted when the start landed exactly on the period
			// start or the requested start. Example: offset of 1.5 days rounds to 2, moving a
			// Monday start to the Saturday before.
			if (startDate == workPeriodStartDate || startDate == dateRange.StartDate) {
				startDate = startDate.AddDays(-numShiftDaysBegin);
			}
			// End is the end of the work period containing the requested end; if the requested end
			// is already that period end, one more day is added.
			DateTime endDate = this.businessInformation.GetWorkPeriodEndDate(dateRange.EndDate.Date);
			if (endDate == dateRange.EndDate.Date) {
				endDate = endDate.AddDays(1);
			}
			return new DateRange(startDate, endDate);
		}

		/// <summary>
		/// Places each raw item on its own date in the table; items whose employee or date has no
		/// entry, or that are MarkedForDeletion, are dropped. Must run before every other Calculate
		/// step.
		/// </summary>
		private void PopulateRawData() {
			foreach (ShiftAssignment shiftAssignment in this.shiftAssignments) {
				// Note: dailyPayData contains entries for all relevant dates, but planned pays data doesn't apply to the earliest and latest dates in the date range
				if (this.dailyPayData.ContainsKey(shiftAssignment.Employee.ID) && this.dailyPayData[shiftAssignment.Employee.ID].ContainsKey(shiftAssignment.Date.Date)) {
					PayDataDailyPlanned payDataDailyPlanned = this.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.Date).Planned;
					if (!shiftAssignment.MarkedForDeletion) {
						// On-call and work assignments go to separate lists, since on-call is
						// priced by UpdateOnCallPays and work by UpdateShiftPremiumPays.
						if (shiftAssignment.IsOnCall) {
							payDataDailyPlanned.OnCallShiftAssignments.Add(shiftAssignment);
						} else {
							payDataDailyPlanned.WorkShiftAssignments.Add(shiftAssignment);
						}
					}
				}
			}
			foreach (TimeOffSchedule timeOffSchedule in this.timeOffSchedules) {
				// Note: dailyPayData contains entries for all relevant dates, but planned pays data doesn't apply to the earliest and latest dates in the date range
				if (this.dailyPayData.ContainsKey(timeOffSchedule.Employee.ID) && this.dailyPayData[timeOffSchedule.Employee.ID].ContainsKey(timeOffSchedule.Date)) {
					PayDataDailyPlanned payDataDailyPlanned = this.GetPayDataDaily(timeOffSchedule.Employee.ID, timeOffSchedule.Date.Date).Planned;
					if (!timeOffSchedule.MarkedForDeletion) {
						// The reason's IsPaid flag decides which list a time-off schedule lands
						// in; requests below follow the same rule.
						if (timeOffSchedule.TimeOffReason.IsPaid) {
							payDataDailyPlanned.PaidTimeOffSchedules.Add(timeOffSchedule);
						} else {
							payDataDailyPlanned.UnpaidTimeOffSchedules.Add(timeOffSchedule);
						}
					}
				}
			}
			foreach (TimeOffRequest timeOffRequest in this.timeOffRequests) {
				// Note: dailyPayData contains entries for all relevant dates, but planned pays data doesn't apply to the earliest and latest dates in the date range
				if (this.dailyPayData.ContainsKey(timeOffRequest.Employee.ID) && this.dailyPayData[timeOffRequest.Employee.ID].ContainsKey(timeOffRequest.Date)) {
					PayDataDailyPlanned payDataDailyPlanned = this.GetPayDataDaily(timeOffRequest.Employee.ID, timeOffRequest.Date.Date).Planned;
					if (!timeOffRequest.MarkedForDeletion) {
						if (timeOffRequest.TimeOffReason.IsPaid) {
							payDataDailyPlanned.PaidTimeOffRequests.Add(timeOffRequest);
						} else {
							payDataDailyPlanned.UnpaidTimeOffRequests.Add(timeOffRequest);
						}
					}
				}
			}
			// Punches only feed the Recorded half, bucketed by SnapshotAssignmentDate.
			foreach (Punch punch in this.punches) {
				// Note: dailyPayData contains entries for all relevant dates, but recorded pays data doesn't apply to the earliest and latest dates in the date range
				if (this.dailyPayData.ContainsKey(punch.Employee.ID) && this.dailyPayData[punch.Employee.ID].ContainsKey(punch.SnapshotAssignmentDate) && !punch.MarkedForDeletion) {
					this.GetPayDataDaily(punch.Employee.ID, punch.SnapshotAssignmentDate).Recorded.Punches.Add(punch);
				}
			}
		}

		/// <summary>
		/// Credits each planned assignment and punch from the day it sits on to its association
		/// date; association dates outside the table are skipped. Totals use +=, so this relies on
		/// the fresh table built by Calculate.
		/// </summary>
		private void UpdateOnCallAndWorkDurations() {
			foreach (int employeeID in this.dailyPayData.Keys) {
				foreach (DateTime date in this.dailyPayData[employeeID].Keys) {
					foreach (ShiftAssignment shiftAssignment in this.GetPayDataDaily(employeeID, date).Planned.ShiftAssignments) {
						DateTime associationDate = shiftAssignment.AssociationDate;
						int shiftID = shiftAssignment.Shift.ID;
						if (this.dailyPayData[employeeID].ContainsKey(associationDate)) {
							PayDataDailyPlanned associationPayDataDailyPlanned = this.GetPayDataDaily(employeeID, associationDate).Planned;
							// Work assignments add PaidDuration to TotalWorkDuration; on-call ones
							// add PaidOnCallDuration to TotalOnCallDuration instead, so on-call
							// time never counts as work time for overtime.
							if (!shiftAssignment.IsOnCall) {
								associationPayDataDailyPlanned.AssociatedWorkShiftAssignments.Add(shiftAssignment);
								associationPayDataDailyPlanned.TotalWorkDuration += shiftAssignment.PaidDuration;
							} else {
								associationPayDataDailyPlanned.AssociatedOnCallShiftAssignments.Add(shiftAssignment);
								associationPayDataDailyPlanned.TotalOnCallDuration += shiftAssignment.PaidOnCallDuration;
							}
						}
					}
					foreach (Punch punch in this.GetPayDataDaily(employeeID, date).Recorded.Punches) {
						DateTime associationDate = punch.AssociationDate;
						int shiftID = punch.Shift.ID;
						if (this.dailyPayData[employeeID].ContainsKey(associationDate)) {
							PayDataDailyRecorded associationPayDataDailyRecorded = this.GetPayDataDaily(employeeID, associationDate).Recorded;
							associationPayDataDailyRecorded.AssociatedPunches.Add(punch);
							// Each punch's CalculateWorkDuration is added to the association day's
							// recorded total.
							associationPayDataDailyRecorded.TotalWorkDuration += punch.CalculateWorkDuration();
							// One punch still open marks the whole association day as pending
							// punch-out.
							if (!punch.IsPunchedOut) {
								this.GetPayDataDaily(employeeID, associationDate).Recorded.PunchOutPending = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each on-call assignment and each policy applicable on its association date, the
		/// amount is the flat shift rate plus hourly rate times paid on-call duration plus hourly
		/// cost times multiplier times that duration, each part only when its flag is set.
		/// </summary>
		private void UpdateOnCallPays() {
			foreach (int employeeID in this.dailyPayData.Keys) {
				// Keys of dailyPayData come from employeeDictionary, so this lookup always finds
				// the employee.
				Employee employee = this.employeeDictionary[employeeID];
				foreach (DateTime date in this.dailyPayData[employeeID].Keys) {
					foreach (ShiftAssignment shiftAssignment in this.GetPayDataDaily(employeeID, date).Planned.OnCallShiftAssignments) {
						foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(shiftAssignment.Shift.ID, shiftAssignment.AssociationDate)) {
							decimal onCallPayAmount = 0;
							if (policy.IsOnCallShiftRate) {
								onCallPayAmount += policy.OnCallShiftRate;
							}
							if (policy.IsOnCallHourlyRate) {
								onCallPayAmount += MathUtility.GetPayAmount(policy.OnCallHourlyRate, shiftAssignment.PaidOnCallDuration);
							}
							if (policy.IsOnCallRateMulitiplier) {
								onCallPayAmount += MathUtility.GetPayAmount(employee.HourlyCost, policy.OnCallRateMultiplier, shiftAssignment.PaidOnCallDuration);
							}
							DateTime associationDate = shiftAssignment.AssociationDate;
							if (this.dailyPayData[employeeID].ContainsKey(associationDate)) {
								// The same planned amount goes to both halves, so recorded on-call
								// pay follows the schedule rather than punches.
								this.GetPayDataDaily(employeeID, associationDate).Planned.OnCallPay += onCallPayAmount;
								this.GetPayDataDaily(employeeID, associationDate).Recorded.OnCallPay += onCallPayAmount;
								// Only flagged policies add to the portion folded into the
								// effective regular rate for overtime.
								if (policy.IncludeOnCallInOvertimeCalculation) {
									this.GetPayDataDaily(employeeID, associationDate).Planned.OnCallPaySubjectToOvertimeRule += onCallPayAmount;
									this.GetPayDataDaily(employeeID, associationDate).Recorded.OnCallPaySubjectToOvertimeRule += onCallPayAmount;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// All-day policies use the full PaidDuration. Otherwise the shift window on its Date
		/// overlaps the policy window on the same Date, capped at PaidDuration. Example: a
		/// 14:00–22:00 shift and an 18:00–23:00 policy overlap 18:00–22:00.
		/// </summary>
		private int CalculatePremiumDuration(ShiftPremiumPolicy policy, ShiftAssignment shiftAssignment) {
			int premiumDuration = shiftAssignment.PaidDuration;
			if (!policy.IsApplicableAllDay) {
				DateTime date = shiftAssignment.Date;
				premiumDuration = DateRange.Intersection(new DateRange(date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime)), new DateRange(shiftAssignment.Date.Add(policy.ApplicableStartTime), shiftAssignment.Date.Add(policy.ApplicableEndTime))).DurationMinutes();
				premiumDuration = Math.Min(shiftAssignment.PaidDuration, premiumDuration);
			}
			return premiumDuration;
		}

		/// <summary>
		/// Delegates to the punch's own duration logic, windowed on SnapshotAssignmentDate when the
		/// policy is not all-day.
		/// </summary>
		private int CalculatePremiumDuration(ShiftPremiumPolicy policy, Punch punch) {
			int premiumDuration;
			if (!policy.IsApplicableAllDay) {
				premiumDuration = punch.CalculateWorkDuration(punch.SnapshotAssignmentDate.Add(policy.ApplicableStartTime), punch.SnapshotAssignmentDate.Add(policy.ApplicableEndTime));
			} else {
				premiumDuration = punch.CalculateWorkDuration();
			}
			return premiumDuration;
		}

		/// <summary>
		/// Overtime-exempt employees earn no premium unless the policy includes them. Otherwise
		/// flat shift rate, hourly rate times duration, and hourly cost times multiplier times
		/// duration are summed when each flag is set.
		/// </summary>
		private decimal CalculateShiftPremiumPay(ShiftPremiumPolicy policy, Employee employee, int premiumDuration) {
			decimal shiftPremiumPay = 0;
			if (policy.IncludeOvertimeExempt || !employee.IsOvertimeExempt) {
				if (policy.IsShiftRate) {
					shiftPremiumPay += policy.ShiftRate;
				}
				if (policy.IsHourlyRate) {
					shiftPremiumPay += MathUtility.GetPayAmount(policy.HourlyRate, premiumDuration);
				}
				if (policy.IsRateMulitiplier) {
					shiftPremiumPay += MathUtility.GetPayAmount(employee.HourlyCost, policy.RateMultiplier, premiumDuration);
				}
			}
			return shiftPremiumPay;
		}

		/// <summary>
		/// A policy applies when its day-of-week rule matches the association date or one of its
		/// listed dates equals it. The break stops a policy from being added twice when several
		/// listed dates match. An unlisted shift yields an empty list.
		/// </summary>
		private List<ShiftPremiumPolicy> GetShiftPremiumPolicies(int shiftID, DateTime associationDate) {
			List<ShiftPremiumPolicy> policies = new List<ShiftPremiumPolicy>();
			if (this.ShiftPremiumPoliciesByShiftID.ContainsKey(shiftID)) {
				foreach (ShiftPremiumPolicy policy in this.ShiftPremiumPoliciesByShiftID[shiftID]) {
					if (policy.IsApplicableDay(associationDate.DayOfWeek)) {
						policies.Add(policy);
					} else {
						foreach (ShiftPremiumPolicyDate policyDate in policy.ShiftPremiumPolicyDates) {
							if (policyDate.Date == associationDate.Date) {
								policies.Add(policy);
								break;
							}
						}
					}
				}
			}
			return policies;
		}

		/// <summary>
		/// Planned premiums come from work assignments only, and recorded ones from punches; both
		/// are credited to the association date, whose absence from the table means the amount
		/// lands on a discarded empty object.
		/// </summary>
		private void UpdateShiftPremiumPays() {
			foreach (int employeeID in this.dailyPayData.Keys) {
				Employee employee = this.employeeDictionary[employeeID];
				foreach (DateTime date in this.dailyPayData[employeeID].Keys) {
					foreach (ShiftAssignment shiftAssignment in this.GetPayDataDaily(employeeID, date).Planned.WorkShiftAssignments) {
						foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(shiftAssignment.Shift.ID, shiftAssignment.AssociationDate)) {
							decimal shiftPremiumPay = this.CalculateShiftPremiumPay(policy, employee, this.CalculatePremiumDuration(policy, shiftAssignment));
							this.GetPayDataDaily(employeeID, shiftAssignment.AssociationDate).Planned.RegularPayData.ShiftPremiumPay += shiftPremiumPay;
							// Only flagged policies add to the part used by
							// CalculateEffectiveRegularHourlyCost.
							if (policy.IncludeInOvertimeCalculation) {
								this.GetPayDataDaily(employeeID, shiftAssignment.AssociationDate).Planned.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule += shiftPremiumPay;
							}
						}
					}
					foreach (Punch punch in this.GetPayDataDaily(employeeID, date).Recorded.Punches) {
						foreach (ShiftPremiumPolicy policy in this.GetShiftPremiumPolicies(punch.Shift.ID, punch.AssociationDate)) {
							decimal shiftPremiumPay = this.CalculateShiftPremiumPay(policy, employee, this.CalculatePremiumDuration(policy, punch));
							this.GetPayDataDaily(employeeID, punch.AssociationDate).Recorded.RegularPayData.ShiftPremiumPay += shiftPremiumPay;
							if (policy.IncludeInOvertimeCalculation) {
								this.GetPayDataDaily(employeeID, punch.AssociationDate).Recorded.RegularPayData.ShiftPremiumPaySubjectToOvertimeRule += shiftPremiumPay;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prices paid time off at the employee's base HourlyCost. The amount is assigned rather
		/// than added, and the same value is written to Recorded, so recorded time-off pay follows
		/// the plan.
		/// </summary>
		private void UpdateTimeOffPays() {
			foreach (int employeeID in this.dailyPayData.Keys) {
				Employee employee = this.employeeDictionary[employeeID];
				foreach (DateTime date in this.dailyPayData[employeeID].Keys) {
					PayDataDaily payDataDaily = this.GetPayDataDaily(employeeID, date);
					decimal timeOffPay = MathUtility.GetPayAmount(employee.HourlyCost, payDataDaily.Planned.TotalPaidTimeOffDuration);
					payDataDaily.Planned.TimeOffPay = timeOffPay;
					payDataDaily.Recorded.TimeOffPay = timeOffPay;
				}
			}
		}

		/// <summary>
		/// Rate is base HourlyCost plus (multiplier − 1) times the effective regular rate. Example:
		/// cost 20, effective 22, multiplier 1.5 gives a premium of 11, so 31 per hour times the
		/// duration. A multiplier of 1 pays base rate.
		/// </summary>
		private decimal ComputeOvertimePayAmount(Employee employee, decimal effectiveRegularHourlyCost, double overtimeRateMultiplier, int overtimeDuration) {
			decimal overtimePremium = (decimal)((overtimeRateMultiplier - 1) * (double)effectiveRegularHourlyCost);
			return MathUtility.GetPayAmount(employee.HourlyCost + overtimePremium, overtimeDuration);
		}

		/// <summary>
		/// Splits the day's total work into up to three tiers, highest first, each taking only what
		/// lies above its threshold; a threshold of 0 leaves that tier untouched. Exempt employees
		/// get nothing.
		/// </summary>
		private void UpdateDailyLimitOvertimeData(PayDataType payDataType, Employee employee, DateTime date, decimal effectiveRegularHourlyCost) {
			if (!employee.IsOvertimeExempt) {
				PayDataDetailOvertime overtimePayData = this.GetOvertimePayData(payDataType, employee.ID, date);
				int[] thresholds = new int[] { this.overtimePolicy.DailyDurationBeforeOvertime1, this.overtimePolicy.DailyDurationBeforeOvertime2, this.overtimePolicy.DailyDurationBeforeOvertime3 };
				double[] rateMultipliers = new double[] { this.overtimePolicy.DailyOvertimePayMultiplier1, this.overtimePolicy.DailyOvertimePayMultiplier2, this.overtimePolicy.DailyOvertimePayMultiplier3 };
				int duration = this.GetTotalWorkDuration(payDataType, employee.ID, date);
				// Example: thresholds 480, 600, 720 and a total of 800 give tier 3 = 80, tier 2 =
				// 120, tier 1 = 120, because each tier's share is removed before the next lower
				// tier is checked.
				for (int i = 2; i >= 0; i--) {
					if (thresholds[i] > 0) {
						overtimePayData.DailyLimitOvertimeDuration[i] = Math.Max(0, duration - thresholds[i]);
						if (overtimePayData.DailyLimitOvertimeDuration[i] > 0) {
							overtimePayData.DailyLimitOvertimePays[i] = this.ComputeOvertimePayAmount(employee, effectiveRegularHourlyCost, rateMultipliers[i], overtimePayData.DailyLimitOvertimeDuration[i]);
							duration -= overtimePayData.DailyLimitOvertimeDuration[i];
						}
					}
				}
			}
		}

		/// <summary>
		/// Prices only the period overtime newly earned today. The running period total is tiered,
		/// hours already paid as daily overtime are removed, then period overtime credited on
		/// earlier days is removed, leaving today's increment per tier.
		/// </summary>
		private void UpdatePeriodLimitOvertimeData(PayDataType payDataType, Employee employee, DateTime date, decimal effectiveRegularHourlyCost, int cumulativeDailyLimitOvertimeDuration, ref int cumulativePeriodLimitOvertimeDuration, ref int cumulativePeriodTotalWorkDuration) {
			if (!employee.IsOvertimeExempt) {
				PayDataDetailOvertime overtimePayData = this.GetOvertimePayData(payDataType, employee.ID, date);
				int[] thresholds = new int[] { this.overtimePolicy.PeriodDurationBeforeOvertime1, this.overtimePolicy.PeriodDurationBeforeOvertime2, this.overtimePolicy.PeriodDurationBeforeOvertime3 };
				double[] rateMultipliers = new double[] { this.overtimePolicy.PeriodOvertimePayMultiplier1, this.overtimePolicy.PeriodOvertimePayMultiplier2, this.overtimePolicy.PeriodOvertimePayMultiplier3 };
				cumulativePeriodTotalWorkDuration += this.GetTotalWorkDuration(payDataType, employee.ID, date);
				int duration = cumulativePeriodTotalWorkDuration;
				int[] totalOvertimeDurations = new int[3];
				// Same top-down tiering as the daily rule, applied to the cumulative period total
				// including today.
				for (int i = 2; i >= 0; i--) {
					if (thresholds[i] > 0) {
						totalOvertimeDurations[i] = Math.Max(0, duration - thresholds[i]);
						duration -= totalOvertimeDurations[i];
					}
				}
				// Daily overtime so far, today included, is taken from the lowest tier upward so
				// those hours are not paid twice.
				duration = cumulativeDailyLimitOvertimeDuration;
				for (int i = 0; i <= 2; i++) {
					duration -= totalOvertimeDurations[i];
					totalOvertimeDurations[i] = Math.Max(0, -duration);
					duration = Math.Max(duration, 0);
				}
				// Earlier days' period overtime is removed the same way and today's remainder is
				// added to the running count. Example: one tier at 2400, total 2600 gives 200;
				// minus 50 daily leaves 150; minus 100 already credited leaves 50 today.
				duration = cumulativePeriodLimitOvertimeDuration;
				for (int i = 0; i <= 2; i++) {
					duration -= totalOvertimeDurations[i];
					overtimePayData.PeriodLimitOvertimeDuration[i] = Math.Max(0, -duration);
					cumulativePeriodLimitOvertimeDuration += overtimePayData.PeriodLimitOvertimeDuration[i];
					duration = Math.Max(duration, 0);
					overtimePayData.PeriodLimitOvertimePays[i] = this.ComputeOvertimePayAmount(employee, effectiveRegularHourlyCost, rateMultipliers[i], overtimePayData.PeriodLimitOvertimeDuration[i]);
				}
			}
		}

		/// <summary>
		/// Base HourlyCost plus the period's on-call and shift premium pay flagged for overtime,
		/// spread over the period's work hours. Example: cost 20 with 40 of premiums over 20 hours
		/// gives 22. With no work time the base cost is returned.
		/// </summary>
		private decimal CalculateEffectiveRegularHourlyCost(PayDataType payDataType, Employee employee, DateRange payPeriod) {
			decimal periodTotalOnCallPay = 0;
			decimal periodTotalShiftPremiumPay = 0;
			int periodTotalWorkDuration = 0;
			for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date; date = date.AddDays(1)) {
				periodTotalOnCallPay += this.GetOnCallPaySubjectToOvertimeRule(payDataType, employee.ID, date);
				periodTotalShiftPremiumPay += this.GetShiftPremiumPaySubjectToOvertimeRule(payDataType, employee.ID, date);
				periodTotalWorkDuration += this.GetTotalWorkDuration(payDataType, employee.ID, date);
			}
			decimal effectiveRegularHourlyCost = employee.HourlyCost;
			if (periodTotalWorkDuration != 0) {
				effectiveRegularHourlyCost += (decimal)((double)(periodTotalOnCallPay + periodTotalShiftPremiumPay) / Formatter.DurationToHours(periodTotalWorkDuration));
			}
			return effectiveRegularHourlyCost;
		}

		/// <summary>
		/// For each employee, the effective rate is computed once per period and the running
		/// counters restart at zero for each period. Within a day, daily overtime must be priced
		/// and added to the running daily total before period overtime reads it.
		/// </summary>
		private void ComputePeriodPays(PayDataType payDataType, DateRange payPeriod) {
			foreach (int employeeID in this.dailyPayData.Keys) {
				Employee employee = this.employeeDictionary[employeeID];
				decimal effectiveRegularHourlyCost = this.CalculateEffectiveRegularHourlyCost(payDataType, employee, payPeriod);
				int cumulativePeriodLimitOvertimeDuration = 0;
				int cumulativePeriodTotalWorkDuration = 0;
				int cumulativeDailyLimitOvertimeDuration = 0;
				for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date.Date; date = date.AddDays(1)) {
					int paidDuration = this.GetTotalWorkDuration(payDataType, employee.ID, date);
					if (paidDuration != 0) { // benefeccial because it does not calculate pplanned values for earliest and latest date
						this.UpdateDailyLimitOvertimeData(payDataType, employee, date, effectiveRegularHourlyCost);
						PayDataDetailOvertime overtimePayData = this.GetOvertimePayData(payDataType, employee.ID, date);
						for (int i = 0; i < overtimePayData.DailyLimitOvertimeDuration.Length; i++) {
							cumulativeDailyLimitOvertimeDuration += overtimePayData.DailyLimitOvertimeDuration[i];
						}
						this.UpdatePeriodLimitOvertimeData(payDataType, employee, date, effectiveRegularHourlyCost, cumulativeDailyLimitOvertimeDuration, ref cumulativePeriodLimitOvertimeDuration, ref cumulativePeriodTotalWorkDuration);
						// regular pay calculation
						PayDataDetailRegular regularPayData = this.GetRegularPayData(payDataType, employee.ID, date);
						int regularWorkDuration = this.GetRegularWorkDuration(payDataType, employee.ID, date);
						// Regular pay is the day's RegularWorkDuration at base HourlyCost;
						// premiums and overtime are stored separately.
						regularPayData.PayAtRegularRate = MathUtility.GetPayAmount(employee.HourlyCost, regularWorkDuration);
					}
				}
			}
		}
		#endregion
		#region PayDataDaily Class
		/// <summary>
		/// One day's figures: the schedule-based half and the punch-based half, each created fresh
		/// with the object.
		/// </summary>
		public class PayDataDaily {
			public PayDataDailyPlanned Planned = new PayDataDailyPlanned();
			public PayDataDailyRecorded Recorded = new PayDataDailyRecorded();
		}
		#endregion
		#region PayDataType Enum
		/// <summary>
		/// Selects which half a calculation reads and writes; the private getters treat every value
		/// other than Planned as Recorded.
		/// </summary>
		public enum PayDataType {
			Planned,
			Recorded
		}
		#endregion
	}
}
