namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using TORSATRA.Framework.SDK;
	using TORSATRA.Framework.SDK.Localization;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
	
	/// <summary>
	/// Provides validation rules for shift assignments.
	/// </summary>
	public class ShiftAssignmentBusinessRule:BaseBusinessRule
	{
		/// <summary>
		/// Validation outcome.
		/// </summary>
		public enum Validation
		{
			/// <summary>
			/// Shift assignment passes all validation rules.
			/// </summary>
			OK,

			/// <summary>
			/// Shift assignment conflicts with employee's time off.
			/// </summary>
			AssignmentConflictsWithEmployeeTimeOff,

			/// <summary>
			/// Shift assignment conflicts with a scheduled non-working day.
			/// </summary>
			AssignmentConflictsWithNonWorkingDay,

			/// <summary>
			/// Shift assignment for this employee is duplicated or repeated.
			/// </summary>
			AssignmentIsDuplicated,

			/// <summary>
			/// Shift assignment for this employee overlaps another shift assignment.
			/// </summary>
			AssignmentIsOverlapped,

			/// <summary>
			/// Shift assignment conflicts with employee's availability.
			/// </summary>
			AssignmentConflictsWithEmployeeAvailability,

			/// <summary>
			/// At the start of a shift assignment, this employee has not had enough rest from a previous shift assignment.
			/// </summary>
			AssignmentHasNotEnoughRest,
			
			/// <summary>
			/// Employee is not authorized to work at this shift's location.
			/// </summary>
			EmployeeNotAuthorizedForLocation,

			/// <summary>
			/// Employee does not have this reason for doing this shift assignment.
			/// </summary>
			EmployeeNotAuthorizedForAssignmentReason,

			/// <summary>
			/// Employee has a skill that has expired.
			/// </summary>
			EmployeeSkillExpired,

			/// <summary>
			/// Employee has a skill that will expire very soon.
			/// </summary>
			EmployeeSkillAboutToExpire,

			/// <summary>
			/// This shift is not applicable on this day of the week.
			/// </summary>
			ShiftNotApplicableForDayOfWeek,

			/// <summary>
			/// Employee has work shifts longer than his/er maximum daily hours.
			/// </summary>
			EmployeeDailyHoursAboveMaximum,

			/// <summary>
			/// Employee has work shifts shorter than his/er minimum daily hours.
			/// </summary>
			EmployeeDailyHoursBelowMinimum,

			/// <summary>
			/// Employee has work shifts longer than his/er maximum period hours.
			/// </summary>
			EmployeePeriodHoursAboveMaximum,

			/// <summary>
			/// Employee has work shifts shorter than his/er minimum period hours.
			/// </summary>
			EmployeePeriodHoursBelowMinimum,

			/// <summary>
			/// Employee has overtime hours longer than his/er maximum daily overtime hours.
			/// </summary>
			EmployeeDailyOvertimeHoursAboveMaximum,

			/// <summary>
			/// Employee has overtime hours longer than his/er maximum period overtime hours.
			/// </summary>
			EmployeePeriodOvertimeHoursAboveMaximum,

			/// <summary>
			/// Employee has more consecutive work days than his/er maximum consecutive days.
			/// </summary>
			EmployeeConsecutiveWorkDaysAboveMaximum,
		}

		/// <summary>
		/// Encapsulated business information.
		/// </summary>
		protected BusinessInformation businessInformation;

		/// <summary>
		/// Employee pay data.
		/// </summary>
		private PayData employeePayData;

		/// <summary>
		/// Initializes a new instance of the <b>ShiftAssignmentBusinessRule</b> class.
		/// </summary>
		/// <param name="businessInformation">Business information.</param>
		public ShiftAssignmentBusinessRule(BusinessInformation businessInformation)
		{
			this.businessInformation = businessInformation;
		}

		/// <summary>
		/// Initializes a new instance of the <b>ShiftAssignmentBusinessRule</b> class.
		/// </summary>
		/// <param name="employeePayData">Employee pay data.</param>
		public ShiftAssignmentBusinessRule(PayData employeePayData)
		{
			this.employeePayData = employeePayData;
			this.businessInformation = this.employeePayData.GetBusinessInformation();
		}

		/// <summary>
		/// Validates a set of many shift assignments against the business rule.
		/// </summary>
		/// <param name="shiftAssignments">Shift assignments.</param>
		/// <returns>Collection of validation objects for each shift assignment.</returns>
		public Dictionary<ShiftAssignment, List<Validation>> Validate(List<ShiftAssignment> shiftAssignments)
		{
			// Entries are keyed by the assignment object, so an assignment listed twice is
			// validated once and keeps its first result; the single-assignment overload runs with
			// performAllTests false, so only tests enabled in the schedule validation options run.
			Dictionary<ShiftAssignment, List<Validation>> vlds = new Dictionary<ShiftAssignment, List<Validation>>();
			foreach (ShiftAssignment sa in shiftAssignments)
			{
				if (!vlds.ContainsKey(sa))
				{
					vlds.Add(sa, this.Validate(sa));
				}
			}
			return vlds;
		}

		/// <summary>
		/// Validates a single shift assignment against the business rule.
		/// Returns only the first validation outcome.
		/// </summary>
		/// <param name="shiftAssignment">Shift assignment.</param>
		/// <returns>First validation test that failed, not exhaustive.</returns>
		public Validation ValidateFirstOnly(ShiftAssignment shiftAssignment)
		{
			List<Validation> vlds = this.Validate(shiftAssignment, false);
			// Index 0 is always present because the list gets an OK entry when nothing failed;
			// otherwise it holds the first failed test in check order, not the most severe one.
			return vlds[0];
		}

		/// <summary>
		/// Validates a single shift assignment against the business rule.
		/// Only enabled validation tests are performed.
		/// </summary>
		/// <param name="shiftAssignment">Shift assignment.</param>
		/// <returns>Validation object.</returns>
		public List<Validation> Validate(ShiftAssignment shiftAssignment)
		{
			return this.Validate(shiftAssignment, false);
		}

		/// <summary>
		/// Validates a single shift assignment against the business rule.
		/// </summary>
		/// <param name="shiftAssignment">Shift assignment.</param>
		/// <param name="performAllTests">Perform all tests, and return multiple validation codes.</param>
		/// <returns>Validation object.</returns>
		public List<Validation> Validate(ShiftAssignment shiftAssignment, bool performAllTests)
		{
			List<Validation> vlds = new List<Validation>();

			// Every test reads planned pay data, so all checks are skipped when the rule was built
			// from business information alone, and the result is then only OK.
			if (ArgumentValidation.CheckNull(employeePayData, "this.employeePayData"))
			{
				Employee employee = shiftAssignment.Employee;
				DateTime date = shiftAssignment.Date;
				// The daily pay data is fetched once here and shared by the daily checks below, so
				// they judge the day's planned totals, not just this one assignment.
				PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(employee.ID, date);
				// Period totals are summed from the start of the work period up to this date, so
				// an assignment early in the period is compared against a partial total.
				int totalWorkDurationToDate = this.employeePayData.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date);
				int totalOvertimeDurationToDate = this.employeePayData.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date);

				//note the day offset on this test for checking overlap
				if (GetValidationIsEnabled(Validation.AssignmentConflictsWithEmployeeTimeOff, performAllTests))
				{
					// Time off on the previous and next day is also checked, so a night shift
					// crossing midnight is caught by time off recorded on either side.
					if (!this.IsShiftAssignmentOutsideTimeOff(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentConflictsWithEmployeeTimeOff);
					}
				}

				if (GetValidationIsEnabled(Validation.AssignmentConflictsWithNonWorkingDay, performAllTests))
				{
					if (this.IsShiftAssignmentOnNonWorkingDay(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentConflictsWithNonWorkingDay);
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeNotAuthorizedForLocation, performAllTests))
				{
					if (!this.IsShiftAssignmentAtAuthorizedLocation(shiftAssignment))
					{
						vlds.Add(Validation.EmployeeNotAuthorizedForLocation);
					}
				}

				if (GetValidationIsEnabled(Validation.ShiftNotApplicableForDayOfWeek, performAllTests))
				{
					if (!this.IsShiftApplicable(shiftAssignment))
					{
						vlds.Add(Validation.ShiftNotApplicableForDayOfWeek);
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeNotAuthorizedForAssignmentReason, performAllTests))
				{
					if (!this.IsAssignmentReasonApplicableToEmployee(shiftAssignment))
					{
						vlds.Add(Validation.EmployeeNotAuthorizedForAssignmentReason);
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeSkillExpired, performAllTests))
				{
					if (this.IsEmployeeSkillExpired(shiftAssignment))
					{
						vlds.Add(Validation.EmployeeSkillExpired);
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeSkillAboutToExpire, performAllTests))
				{
					if (this.IsEmployeeSkillNearlyExpired(shiftAssignment))
					{
						vlds.Add(Validation.EmployeeSkillAboutToExpire);
					}
				}

				if (GetValidationIsEnabled(Validation.AssignmentConflictsWithEmployeeAvailability, performAllTests))
				{
					if (!this.IsShiftAssignmentWithinAvailability(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentConflictsWithEmployeeAvailability);
					}
				}

				if (GetValidationIsEnabled(Validation.AssignmentIsDuplicated, performAllTests))
				{
					if (this.IsShiftAssignmentDuplicated(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentIsDuplicated);
					}
				}

				if (GetValidationIsEnabled(Validation.AssignmentIsOverlapped, performAllTests))
				{
					if (this.IsShiftAssignmentOverlapped(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentIsOverlapped);
					}
				}

				//note the day offset on this test for checking minimum rest between shifts
				if (GetValidationIsEnabled(Validation.AssignmentHasNotEnoughRest, performAllTests))
				{
					// A true result here means another shift falls inside the minimum rest window,
					// despite the method name.
					if (this.IsShiftAssignmentOverMinimumRest(shiftAssignment))
					{
						vlds.Add(Validation.AssignmentHasNotEnoughRest);
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeDailyHoursAboveMaximum, performAllTests))
				{
					// A limit of zero or less turns this check off; durations here use the same
					// integer duration units as the pay data.
					if (employee.MaxWorkDurationPerDay > 0)
					{
						if (employeeDailyPayData.Planned.TotalWorkDuration > employee.MaxWorkDurationPerDay)
						{
							vlds.Add(Validation.EmployeeDailyHoursAboveMaximum);
						}
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeDailyHoursBelowMinimum, performAllTests))
				{
					if (employee.MinWorkDurationPerDay > 0)
					{
						// Days with no work shifts are skipped so that days off are never reported
						// as below the minimum.
						if (employeeDailyPayData.Planned.WorkShiftAssignments.Count > 0)
						{
							if (employeeDailyPayData.Planned.TotalWorkDuration < employee.MinWorkDurationPerDay)
							{
								vlds.Add(Validation.EmployeeDailyHoursBelowMinimum);
							}
						}
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeePeriodHoursAboveMaximum, performAllTests))
				{
					if (employee.MaxWorkDurationPerWeek > 0)
					{
						if (totalWorkDurationToDate > employee.MaxWorkDurationPerWeek)
						{
							vlds.Add(Validation.EmployeePeriodHoursAboveMaximum);
						}
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeePeriodHoursBelowMinimum, performAllTests))
				{
					if (employee.MinWorkDurationPerWeek > 0)
					{
						// The period minimum is judged only on the employee's last worked day of
						// the period, when the period total is final; judging earlier days would
						// flag every partial week.
						if (this.IsLastWorkDayInWorkPeriod(employee, date))
						{
							// A zero total means nothing was planned in the period, and that is
							// not reported as a shortfall.
							if (totalWorkDurationToDate > 0)
							{
								if (totalWorkDurationToDate < employee.MinWorkDurationPerWeek)
								{
									vlds.Add(Validation.EmployeePeriodHoursBelowMinimum);
								}
							}
						}
					}
				}

				//note overtime work hours validation is based on the overtime limits established by business information
				if (GetValidationIsEnabled(Validation.EmployeeDailyOvertimeHoursAboveMaximum, performAllTests))
				{
					if (employee.MaxOvertimeDurationPerDay > 0)
					{
						int ot = 0;
						// The daily overtime buckets produced by the business's overtime limits
						// are summed into one figure; for example buckets of 30 and 60 give 90,
						// which fails against a maximum of 60.
						for (int i = 0; i < employeeDailyPayData.Planned.OvertimePayData.DailyLimitOvertimeDuration.Length; i++)
						{
							ot += employeeDailyPayData.Planned.OvertimePayData.DailyLimitOvertimeDuration[i];
						}
						if (ot > employee.MaxOvertimeDurationPerDay)
						{
							vlds.Add(Validation.EmployeeDailyOvertimeHoursAboveMaximum);
						}
					}
				}

				//note overtime work hours validation is based on the overtime limits established by business information
				if (GetValidationIsEnabled(Validation.EmployeePeriodOvertimeHoursAboveMaximum, performAllTests))
				{
					if (employee.MaxOvertimeDurationPerWeek > 0)
					{
						if (totalOvertimeDurationToDate > employee.MaxOvertimeDurationPerWeek)
						{
							vlds.Add(Validation.EmployeePeriodOvertimeHoursAboveMaximum);
						}
					}
				}

				if (GetValidationIsEnabled(Validation.EmployeeConsecutiveWorkDaysAboveMaximum, performAllTests))
				{
					if (employee.MaxConsecutiveWorkDays > 0)
					{
						bool ok = true;
						// This walks back from the date through MaxConsecutiveWorkDays earlier
						// days, MaxConsecutiveWorkDays + 1 days in all, and stops at the first day
						// with no work shifts. With a maximum of 5, the check fails only when this
						// day and the 5 days before it all have work.
						for (DateTime d = date; d >= date.AddDays(-employee.MaxConsecutiveWorkDays); d = d.AddDays(-1))
						{
							if (this.employeePayData.GetPayDataDaily(employee.ID, d).Planned.WorkShiftAssignments.Count == 0)
							{
								ok = false;
								break;
							}
						}
						if (ok)
						{
							vlds.Add(Validation.EmployeeConsecutiveWorkDaysAboveMaximum);
						}
					}
				}
			}

			// An empty result always becomes a single OK, so callers never get an empty list.
			if (vlds.Count == 0)
			{
				vlds.Add(Validation.OK);
			}

			return vlds;
		}

		/// <summary>
		/// Gets friendly text for a validation object.
		/// </summary>
		/// <param name="validation">Validation to get friendly text form.</param>
		/// <returns>Validation text.</returns>
		public string ValidationToString(Validation validation)
		{
			string messageText = string.Empty;

			switch (validation)
			{
				case Validation.AssignmentConflictsWithEmployeeTimeOff:
					messageText = Localizer.Localize("This shift assignment conflicts with the employee's time off.");
					break;
				case Validation.AssignmentConflictsWithNonWorkingDay:
					messageText = Localizer.Localize("This shift assignment conflicts with a non-working day.");
					break;
				case Validation.AssignmentIsDuplicated:
					messageText = Localizer.Localize("This employee is already scheduled to work this same shift on this same day.");
					break;
				case Validation.AssignmentIsOverlapped:
					messageText = Localizer.Localize("This employee has another shift assignment that overlaps with this shift assignment.");
					break;
				case Validation.AssignmentHasNotEnoughRest:
					messageText = Localizer.Localize("This employee does not have enough rest between shifts.");
					break;
				case Validation.EmployeeNotAuthorizedForLocation:
					messageText = Localizer.Localize("This employee is not authorized to work at this shift location.");
					break;
				case Validation.ShiftNotApplicableForDayOfWeek:
					messageText = Localizer.Localize("This shift is not applicable on this day of the week.");
					break;
				case Validation.EmployeeNotAuthorizedForAssignmentReason:
					messageText = Localizer.Localize("This assignment reason does not apply to this employee.");
					break;
				case Validation.EmployeeSkillExpired:
					messageText = Localizer.Localize("This employee has a skill that has expired.");
					break;
				case Validation.EmployeeSkillAboutToExpire:
					messageText = Localizer.Localize("This employee has a skill that will expire soon.");
					break;
				case Validation.AssignmentConflictsWithEmployeeAvailability:
					messageText = Localizer.Localize("This shift assignment conflicts with this employee's availability.");
					break;
				case Validation.OK:
					messageText = Localizer.Localize("OK");
					break;
				default:
					// Daily, period, overtime and consecutive-day codes have no case here, so they
					// reach this branch; the overload that takes a shift assignment handles them
					// first.
					ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
					messageText = "Internal logic error.";
					break;
			}

			return messageText;
		}

		/// <summary>
		/// Gets friendly text for a validation object.
		/// </summary>
		/// <param name="validation">Validation to get friendly text form.</param>
		/// <param name="shiftAssignment">Shift assignment.</param>
		/// <returns>Validation text.</returns>
		public string ValidationToString(Validation validation, ShiftAssignment shiftAssignment)
		{
			string messageText = string.Empty;

			Employee employee = shiftAssignment.Employee;
			DateTime date = shiftAssignment.Date;
			// Figures are recomputed from current pay data at the time of the call, so the message
			// reflects the schedule as it is now, which can differ from when validation ran. This
			// overload needs the pay-data constructor.
			PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(employee.ID, date);
			TimeSpan dailyWork = Formatter.DurationToTimeSpan(employeeDailyPayData.Planned.TotalWorkDuration);
			TimeSpan periodWork = Formatter.DurationToTimeSpan(this.employeePayData.GetPeriodTotalWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date));
			// The message shows the day's planned overtime total, while the check sums the
			// overtime limit buckets, so the two figures can differ.
			TimeSpan dailyOvertime = Formatter.DurationToTimeSpan(employeeDailyPayData.Planned.OvertimeWorkDuration);
			TimeSpan periodOvertime = Formatter.DurationToTimeSpan(this.employeePayData.GetPeriodOvertimeWorkDurationToDate(PayData.PayDataType.Planned, employee.ID, date));

			switch (validation)
			{
				case Validation.EmployeeDailyHoursAboveMaximum:
					messageText = Localizer.Localize("Daily work hours ({0}) exceed the maximum hours ({1}) allowed for this employee.", Formatter.FormatHours(dailyWork), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxWorkDurationPerDay)));
					break;
				case Validation.EmployeeDailyHoursBelowMinimum:
					messageText = Localizer.Localize("Daily work hours ({0}) are below the minimum hours ({1}) required for this employee.", Formatter.FormatHours(dailyWork), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MinWorkDurationPerDay)));
					break;
				case Validation.EmployeePeriodHoursAboveMaximum:
					messageText = Localizer.Localize("Work period to date work hours ({0}) exceed the work period maximum hours ({1}) allowed for this employee.", Formatter.FormatHours(periodWork), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxWorkDurationPerWeek)));
					break;
				case Validation.EmployeePeriodHoursBelowMinimum:
					messageText = Localizer.Localize("Work period to date work hours ({0}) are below the work period minimum hours ({1}) required for this employee.", Formatter.FormatHours(periodWork), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MinWorkDurationPerWeek)));
					break;
				case Validation.EmployeeDailyOvertimeHoursAboveMaximum:
					messageText = Localizer.Localize("Daily overtime hours ({0}) exceed the maximum overtime hours ({1}) allowed for this employee.", Formatter.FormatHours(dailyOvertime), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxOvertimeDurationPerDay)));
					break;
				case Validation.EmployeePeriodOvertimeHoursAboveMaximum:
					messageText = Localizer.Localize("Work period to date overtime hours ({0}) exceed the work period maximum overtime hours ({1}) allowed for this employee.", Formatter.FormatHours(periodOvertime), Formatter.FormatHours(Formatter.DurationToTimeSpan(employee.MaxOvertimeDurationPerWeek)));
					break;
				case Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
					messageText = Localizer.Localize("Consecutive work days exceed the maximum limit ({0}) for this employee.", employee.MaxConsecutiveWorkDays);
					break;
				default:
					// Codes that need no figures fall back to the plain message.
					messageText = this.ValidationToString(validation);
					break;
			}

			return messageText;
		}

		/// <summary>
		/// Gets short friendly text for a validation object.
		/// </summary>
		/// <param name="validation">Validation to get friendly text form.</param>
		/// <returns>Validation text.</returns>
		public string ValidationToShortString(Validation validation)
		{
			string messageText = string.Empty;

			switch (validation)
			{
				case Validation.AssignmentConflictsWithEmployeeTimeOff:
					messageText = Localizer.Localize("Time off conflict");
					break;
				case Validation.AssignmentConflictsWithNonWorkingDay:
					messageText = Localizer.Localize("Non working day");
					break;
				case Validation.AssignmentIsDuplicated:
					messageText = Localizer.Localize("Duplicate assignment");
					break;
				case Validation.AssignmentIsOverlapped:
					messageText = Localizer.Localize("Assignment overlapped");
					break;
				case Validation.AssignmentHasNotEnoughRest:
					messageText = Localizer.Localize("Not enough rest");
					break;
				case Validation.EmployeeNotAuthorizedForLocation:
					messageText = Localizer.Localize("Not authorized at location");
					break;
				case Validation.ShiftNotApplicableForDayOfWeek:
					messageText = Localizer.Localize("Shift not applicable");
					break;
				case Validation.EmployeeNotAuthorizedForAssignmentReason:
					messageText = Localizer.Localize("Assignment reason not applicable");
					break;
				case Validation.EmployeeSkillExpired:
					messageText = Localizer.Localize("Employee skill has expired");
					break;
				case Validation.EmployeeSkillAboutToExpire:
					messageText = Localizer.Localize("Employee skill expires soon");
					break;
				case Validation.AssignmentConflictsWithEmployeeAvailability:
					messageText = Localizer.Localize("Availability conflict");
					break;
				case Validation.EmployeeDailyHoursAboveMaximum:
					messageText = Localizer.Localize("Above maximum daily hours");
					break;
				case Validation.EmployeeDailyHoursBelowMinimum:
					messageText = Localizer.Localize("Below minimum daily hours");
					break;
				case Validation.EmployeePeriodHoursAboveMaximum:
					messageText = Localizer.Localize("Above maximum period hours");
					break;
				case Validation.EmployeePeriodHoursBelowMinimum:
					messageText = Localizer.Localize("Below minimum period hours");
					break;
				case Validation.EmployeeDailyOvertimeHoursAboveMaximum:
					messageText = Localizer.Localize("Above maximum daily overtime hours");
					break;
				case Validation.EmployeePeriodOvertimeHoursAboveMaximum:
					messageText = Localizer.Localize("Above maximum period overtime hours");
					break;
				case Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
					messageText = Localizer.Localize("Above maximum consecutive days");
					break;
				case Validation.OK:
					messageText = Localizer.Localize("OK");
					break;
				default:
					ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
					messageText = "Internal logic error.";
					break;
			}

			return messageText;
		}

		/// <summary>
		/// Gets a collection of validations to perform in this business rule, for use in exhaustive validation.
		/// </summary>
		/// <returns>Collection of validations.</returns>
		public List<Validation> GetValidationList()
		{
			return new List<Validation>()
			{
				Validation.AssignmentConflictsWithEmployeeTimeOff,
				Validation.AssignmentConflictsWithNonWorkingDay,
				Validation.AssignmentIsDuplicated,
				Validation.AssignmentIsOverlapped,
				Validation.AssignmentConflictsWithEmployeeAvailability,
				Validation.AssignmentHasNotEnoughRest,
				Validation.EmployeeNotAuthorizedForLocation,
				Validation.EmployeeNotAuthorizedForAssignmentReason,
				Validation.EmployeeSkillExpired,
				Validation.EmployeeSkillAboutToExpire,
				Validation.ShiftNotApplicableForDayOfWeek,
				Validation.EmployeeDailyHoursAboveMaximum,
				Validation.EmployeeDailyHoursBelowMinimum,
				Validation.EmployeePeriodHoursAboveMaximum,
				Validation.EmployeePeriodHoursBelowMinimum,
				Validation.EmployeeDailyOvertimeHoursAboveMaximum,
				Validation.EmployeePeriodOvertimeHoursAboveMaximum,
				Validation.EmployeeConsecutiveWorkDaysAboveMaximum,
			};
		}

		/// <summary>
		/// Employee is not available.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>False if employee is not available.</returns>
		private bool IsShiftAssignmentWithinAvailability(ShiftAssignment shiftAssignment)
		{
			// The span is the assignment date plus its start and end offsets; an end time past 24
			// hours runs into the next day.
			return shiftAssignment.Employee.IsAvailable(new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime)));
		}

		/// <summary>
		/// Employee not assigned to this location.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>False if employee not assigned to this location.</returns>
		private bool IsShiftAssignmentAtAuthorizedLocation(ShiftAssignment shiftAssignment)
		{
			bool validationFail = false;
			// The result is true when a matching location is found, despite the variable name; an
			// employee with no locations always fails this check.
			foreach (EmployeeLocation location in shiftAssignment.Employee.EmployeeLocations)
			{
				if (location.Location.ID == shiftAssignment.Shift.Location.ID)
				{
					validationFail = true;
					break;
				}
			}
			return validationFail;
		}

		/// <summary>
		/// Employee not assigned to this assignment reason.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>False if employee not assigned to this assignment reason.</returns>
		private bool IsAssignmentReasonApplicableToEmployee(ShiftAssignment shiftAssignment)
		{
			bool found = false;

			// An assignment reason ID of zero is accepted for every employee.
			if (shiftAssignment.AssignmentReason.ID == 0)
			{
				return true;
			}

			foreach (EmployeeAssignmentReason eas in shiftAssignment.Employee.EmployeeAssignmentReasons)
			{
				if (eas.AssignmentReason.ID == shiftAssignment.AssignmentReason.ID)
				{
					found = true;
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// Employee Skill is expired.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if employee skill is expired.</returns>
		private bool IsEmployeeSkillExpired(ShiftAssignment shiftAssignment)
		{
			bool validationFail = false;
			foreach (EmployeeSkill es in shiftAssignment.Employee.EmployeeSkills)
			{
				if (es.IsExpired(shiftAssignment.Date))
				{
					validationFail = true;
					break;
				}
			}
			return validationFail;
		}

		/// <summary>
		/// Employee Skill is about to expire.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if employee skill expires soon.</returns>
		private bool IsEmployeeSkillNearlyExpired(ShiftAssignment shiftAssignment)
		{
			bool validationFail = false;
			foreach (EmployeeSkill es in shiftAssignment.Employee.EmployeeSkills)
			{
				int days = 0;
				// Value2 of the skill is read as a warning window in days; if it does not parse,
				// days stays 0 and this repeats the expired test for the shift date.
				Formatter.StringToInteger(es.Skill.Value2, out days);
				if (es.IsExpired(shiftAssignment.Date.AddDays(days)))
				{
					validationFail = true;
					break;
				}
			}
			return validationFail;
		}

		/// <summary>
		/// A shift assignment with the same employee and shift exists.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if a shift assignment with the same employee and shift exists.</returns>
		private bool IsShiftAssignmentDuplicated(ShiftAssignment shiftAssignment)
		{
			PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date);

			foreach (ShiftAssignment sa in employeeDailyPayData.Planned.ShiftAssignments)
			{
				// Only the same shift ID on the same day counts as a duplicate; the assignment
				// itself and assignments marked for deletion are ignored, so comparison is by
				// reference, not by value.
				if (object.ReferenceEquals(shiftAssignment, sa) == false
					&& shiftAssignment.Shift.ID == sa.Shift.ID
					&& !sa.MarkedForDeletion)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Another overlapping shift assignment for the same employee exists.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if an overlapping shift assignment for the same employee exists.</returns>
		/// <remarks>Tests current day and day prior and day next to allow for night shifts.</remarks>
		private bool IsShiftAssignmentOverlapped(ShiftAssignment shiftAssignment)
		{
			//note definition of shiftDate and day offset is important to properly test for overlap
			DateRange currentShiftAssignmentSpan = new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime));
			// The previous and next days are also scanned because a shift stored on an adjacent
			// date can extend across midnight into this one.
			for (int dayOffset = -1; dayOffset <= 1; dayOffset++)
			{
				PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(dayOffset));
				foreach (ShiftAssignment sa in employeeDailyPayData.Planned.ShiftAssignments)
				{
					if (object.ReferenceEquals(shiftAssignment, sa) == false
						&& !sa.MarkedForDeletion)
					{
						DateRange shiftAssignmentSpan = new DateRange(sa.Date.Add(sa.StartTime), sa.Date.Add(sa.EndTime));
						if (currentShiftAssignmentSpan.Intersects(shiftAssignmentSpan))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Another shift assignment for the same employee overlaps with this shift assignment's rest duration.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if another shift assignment for the same employee overlaps with this shift assignment's rest duration.</returns>
		private bool IsShiftAssignmentOverMinimumRest(ShiftAssignment shiftAssignment)
		{
			DateTime curStartTime = shiftAssignment.Date.Add(shiftAssignment.StartTime);
			DateTime curEndTime = shiftAssignment.Date.Add(shiftAssignment.EndTime);
			// The scan window is in whole days around the shift date. With a 10-hour rest (600
			// minutes), 600 / 1440 is 0, so days -1 to +1 are scanned; with 36 hours, days -2 to +2
			// are scanned.
			int startOffset = -(this.businessInformation.MinimumRestDuration / Formatter.HoursToDuration(24)) - 1;
			int endOffset = (this.businessInformation.MinimumRestDuration / Formatter.HoursToDuration(24)) + 1;
			//note day offset necessary in order to properly check minimum rest
			for (int dayOffset = startOffset; dayOffset <= endOffset; dayOffset++)
			{
				PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(dayOffset));
				// Only work shifts count for rest, and unlike the overlap check, assignments
				// marked for deletion are not excluded here.
				foreach (ShiftAssignment sa in employeeDailyPayData.Planned.WorkShiftAssignments)
				{
					if (object.ReferenceEquals(shiftAssignment, sa) == false)
					{
						DateTime saEndTime = sa.Date.Add(sa.EndTime);
						double antecedingInterval = curStartTime.Subtract(saEndTime).TotalMinutes;
						// Differences are in minutes, which assumes MinimumRestDuration is stored
						// in minutes. A negative difference means the shifts overlap; overlap is a
						// separate check, so it is ignored here.
						if (antecedingInterval >= 0 && antecedingInterval < this.businessInformation.MinimumRestDuration)
						{
							return true;
						}
						DateTime succeedingStartTime = sa.Date.Add(sa.StartTime);
						double succeedingInterval = succeedingStartTime.Subtract(curEndTime).TotalMinutes;
						if (succeedingInterval >= 0 && succeedingInterval < this.businessInformation.MinimumRestDuration)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The shift assignment overlaps a time off.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>False if the shift assignment overlaps a time off.</returns>
		/// <remarks>Tests current day, day prior and day next.  Note day offsets.</remarks>
		private bool IsShiftAssignmentOutsideTimeOff(ShiftAssignment shiftAssignment)
		{
			//note definition of shiftDate and day offset is important to properly test for overlap
			DateRange currentShiftAssignmentSpan = new DateRange(shiftAssignment.Date.Add(shiftAssignment.StartTime), shiftAssignment.Date.Add(shiftAssignment.EndTime));
			for (int dayOffset = -1; dayOffset <= 1; dayOffset++)
			{
				PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(shiftAssignment.Employee.ID, shiftAssignment.Date.AddDays(dayOffset));
				foreach (TimeOffSchedule toss in employeeDailyPayData.Planned.TimeOffSchedules)
				{
					if (!toss.MarkedForDeletion)
					{
						DateRange shiftSpan = new DateRange(toss.Date.Add(toss.StartTime), toss.Date.Add(toss.EndTime));
						if (currentShiftAssignmentSpan.Intersects(shiftSpan))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The shift assignment is on a non-working day.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>True if the shift assignment is on a non-working day.</returns>
		private bool IsShiftAssignmentOnNonWorkingDay(ShiftAssignment shiftAssignment)
		{
			// Without business information there are no non-working days, so this check always
			// passes.
			if (this.businessInformation == null)
			{
				return false;
			}
			return this.businessInformation.FindNonWorkingDay(shiftAssignment.Date) != null;
		}

		/// <summary>
		/// The shift assignment is not applicable on this day of the week.
		/// </summary>
		/// <param name="shiftAssignment">Shift Assignment.</param>
		/// <returns>False if the shift assignment is not applicable on this day of the week.</returns>
		private bool IsShiftApplicable(ShiftAssignment shiftAssignment)
		{
			return shiftAssignment.Shift.IsApplicableDay(shiftAssignment.Date.DayOfWeek);
		}

		/// <summary>
		/// The date is in the last work day of the work period.
		/// </summary>
		/// <param name="employee">Employee.</param>
		/// <param name="date">Date.</param>
		/// <returns>False if the date is not the last work day of the work period.</returns>
		private bool IsLastWorkDayInWorkPeriod(Employee employee, DateTime date)
		{
			bool isLastWorkDay = false;
			if (this.employeePayData != null)
			{
				// Days after this date up to the work period end are scanned; any planned work
				// shift on them means this is not the last work day.
				DateTime workPeriodEndDate = this.businessInformation.GetWorkPeriodEndDate(date);
				PayData.PayDataDaily employeeDailyPayData = this.employeePayData.GetPayDataDaily(employee.ID, date);
				if (employeeDailyPayData.Planned.WorkShiftAssignments.Count > 0)
				{
					isLastWorkDay = true;
					DateTime d = date;
					while (d < workPeriodEndDate)
					{
						d = d.AddDays(1);
						employeeDailyPayData = this.employeePayData.GetPayDataDaily(employee.ID, d);
						if (employeeDailyPayData.Planned.WorkShiftAssignments.Count > 0)
						{
							isLastWorkDay = false;
							break;
						}
					}
				}
			}
			return isLastWorkDay;
		}

		/// <summary>
		/// Gets validation enabled status for this validation, for use in exhaustive validation.
		/// </summary>
		/// <param name="validation">Validation.</param>
		/// <param name="performAllTests">Perform all tests.</param>
		/// <returns>True if enabled.</returns>
		private bool GetValidationIsEnabled(Validation validation, bool performAllTests)
		{
			ScheduleValidationOptions.ValidationTest test = ValidationToValidationTest(validation);
			// A disabled test still runs when performAllTests is set, so an exhaustive run covers
			// every test regardless of options.
			if (!this.businessInformation.ScheduleValidationOptions.GetIsEnabled(test))
			{
				return performAllTests;
			}
			return true;
		}

		/// <summary>
		/// Creates a flag image.
		/// </summary>
		/// <param name="validation">The validation code.</param>
		/// <param name="size">Image size.</param>
		/// <returns>Image.</returns>
		public Image CreateFlagImage(Validation validation, Size size)
		{
			ScheduleValidationOptions.ValidationTest test = ValidationToValidationTest(validation);
			// The flag colour comes from the per-test colour in the schedule validation options;
			// OK maps to the None test and gets that colour.
			return BusinessRuleHelper.CreateFlagImage(size, this.businessInformation.ScheduleValidationOptions.GetColor(test).ToArgb());
		}

		/// <summary>
		/// Converts a shift assignment validation code to validation test code.
		/// </summary>
		/// <param name="validation">Shift assignment validation code.</param>
		/// <returns>Validation test code.</returns>
		private ScheduleValidationOptions.ValidationTest ValidationToValidationTest(Validation validation)
		{
			// OK has no case and maps to None without reporting an error.
			ScheduleValidationOptions.ValidationTest test = ScheduleValidationOptions.ValidationTest.None;
			switch (validation)
			{
				case Validation.AssignmentConflictsWithEmployeeTimeOff:
					test = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithEmployeeTimeOff;
					break;
				case Validation.AssignmentConflictsWithNonWorkingDay:
					test = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithNonWorkingDay;
					break;
				case Validation.AssignmentIsDuplicated:
					test = ScheduleValidationOptions.ValidationTest.AssignmentIsDuplicated;
					break;
				case Validation.AssignmentIsOverlapped:
					test = ScheduleValidationOptions.ValidationTest.AssignmentIsOverlapped;
					break;
				case Validation.EmployeeNotAuthorizedForLocation:
					test = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForLocation;
					break;
				case Validation.ShiftNotApplicableForDayOfWeek:
					test = ScheduleValidationOptions.ValidationTest.ShiftNotApplicableForDayOfWeek;
					break;
				case Validation.EmployeeNotAuthorizedForAssignmentReason:
					test = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForAssignmentReason;
					break;
				case Validation.EmployeeSkillExpired:
					test = ScheduleValidationOptions.ValidationTest.EmployeeSkillExpired;
					break;
				case Validation.EmployeeSkillAboutToExpire:
					test = ScheduleValidationOptions.ValidationTest.EmployeeSkillAboutToExpire;
					break;
				case Validation.AssignmentConflictsWithEmployeeAvailability:
					test = ScheduleValidationOptions.ValidationTest.AssignmentConflictsWithEmployeeAvailability;
					break;
				case Validation.AssignmentHasNotEnoughRest:
					test = ScheduleValidationOptions.ValidationTest.AssignmentHasNotEnoughRest;
					break;
				case Validation.EmployeeDailyHoursAboveMaximum:
					test = ScheduleValidationOptions.ValidationTest.EmployeeDailyHoursAboveMaximum;
					break;
				case Validation.EmployeeDailyHoursBelowMinimum:
					test = ScheduleValidationOptions.ValidationTest.EmployeeDailyHoursBelowMinimum;
					break;
				case Validation.EmployeePeriodHoursAboveMaximum:
					test = ScheduleValidationOptions.ValidationTest.EmployeePeriodHoursAboveMaximum;
					break;
				case Validation.EmployeePeriodHoursBelowMinimum:
					test = ScheduleValidationOptions.ValidationTest.EmployeePeriodHoursBelowMinimum;
					break;
				case Validation.EmployeeDailyOvertimeHoursAboveMaximum:
					test = ScheduleValidationOptions.ValidationTest.EmployeeDailyOvertimeHoursAboveMaximum;
					break;
				case Validation.EmployeePeriodOvertimeHoursAboveMaximum:
					test = ScheduleValidationOptions.ValidationTest.EmployeePeriodOvertimeHoursAboveMaximum;
					break;
				case Validation.EmployeeConsecutiveWorkDaysAboveMaximum:
					test = ScheduleValidationOptions.ValidationTest.EmployeeConsecutiveWorkDaysAboveMaximum;
					break;
				default:
					ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
					break;
			}
			return test;
		}
	}
}
