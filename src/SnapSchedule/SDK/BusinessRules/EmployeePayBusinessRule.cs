/*
 * Works out per-employee, per-day pay figures (regular, time-off, on-call, shift premium and
 * tiered overtime) for a date range widened to whole work periods. LoadDailyPayData must run
 * before any getter. It rebuilds the per-day records through InitializeData and
 * PopulateActivityData, which sort shift assignments and time off into each record, and then calls
 * ComputePay once per work-period chunk. ComputePay makes two passes per employee: the first fills
 * in time-off, on-call and premium pay and derives an effective hourly rate, and the second uses
 * that rate for daily-limit and period-limit overtime. The getters only read the stored records.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.DataAccessLayer.DataManagers;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

using TORSATRA.Framework;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    public class EmployeePayBusinessRule : BaseBusinessRule
    {
        private Session session;
        /// <summary>
        /// Maps employee ID to day to pay record. It is rebuilt on each load, with one record per
        /// employee for every day of the widened range.
        /// </summary>
        private Dictionary<int, Dictionary<DateTime, EmployeeDailyPayData>> dailyPayData;
        /// <summary>
        /// These ID-keyed lookups are read again by InitializeData on each load. The pay steps
        /// index employees and shifts directly, so a missing ID throws KeyNotFoundException, while
        /// a shift whose premium policy is not loaded is just skipped.
        /// </summary>
        private Dictionary<int, Employee> employees;
        private Dictionary<int, Shift> shifts;
        private Dictionary<int, Task> tasks;
        private Dictionary<int, ShiftPremiumPolicy> shiftPremiumPolicies;
        /// <summary>
        /// Supplies the work-period boundaries and the all-day time-off duration that each new
        /// record is built with.
        /// </summary>
        private BusinessInformation businessInformation;
        private OvertimePayPolicy overtimePolicy;

        public EmployeePayBusinessRule(Session session)
        {
            this.session = session;

            // The business information and overtime policy are read only here, and
            // LoadDailyPayData does not read them again.
            this.businessInformation = session.BusinessInformationDataManager.ReadBusinessInformation();
            this.overtimePolicy = businessInformation.OvertimePayPolicy;
        }

        public void LoadDailyPayData(DateTime startDate, DateTime endDate)
        {
            DateRange selectedDateRange = new DateRange(startDate, endDate);
            // The selection is widened to whole work periods, so overtime that depends on earlier
            // days of a period is counted from the period start even when the selection begins
            // mid-period.
            DateRange fromDateRange = new DateRange(businessInformation.GetWorkPeriodStartDate(selectedDateRange.StartDate.Date), businessInformation.GetWorkPeriodEndDate(selectedDateRange.EndDate.Date));

            InitializeData(fromDateRange);

            // The range is cut into consecutive chunks whose length the overtime policy gives for
            // each chunk's first day. With 7-day periods, a 10-day range gives chunks of 7 and 3
            // days, with the last one clipped at the range end. The length must be positive for
            // the loop to advance.
            DateTime date = fromDateRange.StartDate;
            while (date <= fromDateRange.EndDate)
            {
                int daysInWorkPeriod = this.overtimePolicy.GetDaysInWorkPeriod(date);
                DateTime dayRangeEnd = date.AddDays(daysInWorkPeriod - 1);
                if (dayRangeEnd > fromDateRange.EndDate)
                {
                    dayRangeEnd = fromDateRange.EndDate;
                }
                // Each chunk is priced on its own, so the period running totals in ComputePay
                // start again for every chunk.
                ComputePay(new DateRange(date, dayRangeEnd));
                date = date.AddDays(daysInWorkPeriod);
            }
        }

        public EmployeeDailyPayData GetEmployeeDailyPayData(int employeeID, DateTime date)
        {
            // Lookup is by exact DateTime key. An unloaded day, an unknown employee or a date that
            // does not match a stored key gets a fresh record built with zero, and that record is
            // not stored.
            if (this.dailyPayData.ContainsKey(employeeID) && this.dailyPayData[employeeID].ContainsKey(date))
            {
                return this.dailyPayData[employeeID][date];
            }
            else
            { 
                return new EmployeeDailyPayData(0); 
            }
        }

        /// <summary>
        /// Sums each day's TotalWorkDuration from the start of the work period containing date
        /// through date itself, inclusive. Days missing from the loaded data come from the fallback
        /// record of GetEmployeeDailyPayData.
        /// </summary>
        public Int32 GetPeriodTotalWorkDurationToDate(int employeeID, DateTime date) 
        {
            DateTime workPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(date);

            int totalWorkDuration = 0;

            for (DateTime iterate = workPeriodStartDate; iterate <= date; iterate = iterate.AddDays(1))
            {
                totalWorkDuration += GetEmployeeDailyPayData(employeeID, iterate).TotalWorkDuration;
            }

            return totalWorkDuration;
        }

        /// <summary>
        /// Follows the same walk as GetPeriodTotalWorkDurationToDate, but sums
        /// OvertimeWorkDuration.
        /// </summary>
        public Int32 GetPeriodOvertimeWorkDurationToDate(int employeeID, DateTime date) 
        {
            DateTime workPeriodStartDate = this.businessInformation.GetWorkPeriodStartDate(date);

            int totalOvertimeWorkDuration = 0;

            for (DateTime iterate = workPeriodStartDate; iterate <= date; iterate = iterate.AddDays(1))
            {
                totalOvertimeWorkDuration += GetEmployeeDailyPayData(employeeID, iterate).OvertimeWorkDuration;
            }

            return totalOvertimeWorkDuration;
        }

        private void InitializeData(DateRange dateRange)
        {
            // The old dictionary is replaced, so records from an earlier load are dropped rather
            // than merged.
            this.dailyPayData = new Dictionary<int, Dictionary<DateTime, EmployeeDailyPayData>>();

            this.employees = session.EmployeeDataManager.ReadEmployeeDictionary();
            this.shifts = session.ShiftDataManager.ReadShiftDictionary();
            this.tasks = session.TaskDataManager.ReadTaskDictionary();
            this.shiftPremiumPolicies = session.ShiftPremiumPolicyDataManager.ReadShiftPremiumPolicyDictionary();

            // Every employee gets a record for every day, even with no activity, so later indexing
            // by employee and day works for any day in range.
            foreach (Employee employee in this.employees.Values)
            {
                this.dailyPayData.Add(employee.ID, new Dictionary<DateTime, EmployeeDailyPayData>());
                for (DateTime iterate = dateRange.StartDate; iterate <= dateRange.EndDate; iterate = iterate.AddDays(1))
                {
                    this.dailyPayData[employee.ID].Add(iterate, new EmployeeDailyPayData(businessInformation.AllDayTimeOffDuration));
                }
            }

            // Activity must be attached before ComputePay runs, because the pay steps read only
            // these lists.
            PopulateActivityData(dateRange);
        }

        private void PopulateActivityData(DateRange dateRange)
        {
            #region Populate Shift Data

            // Each assignment must belong to a loaded employee and a day in the range, or indexing
            // the pay dictionary throws.
            List<ShiftAssignment> shiftAssignments = session.ShiftAssignmentDataManager.ReadShiftAssignments(dateRange.StartDate, dateRange.EndDate, shifts, employees, tasks);
            EmployeeDailyPayData employeeDailyPayData;
            foreach (ShiftAssignment shiftAssignment in shiftAssignments)
            {
                employeeDailyPayData = this.dailyPayData[shiftAssignment.Employee.ID][shiftAssignment.Date.Date];

                if (shiftAssignment.IsOnCall)
                {
                    employeeDailyPayData.OnCallShiftAssignments.Add(shiftAssignment);
                }
                else
                {
                    employeeDailyPayData.WorkShiftAssignments.Add(shiftAssignment);
                }
            }

            #endregion

            #region Populate Time Off Data

            EmployeeDailyPayData payData;
            // Paid status comes from the freshly read reason dictionary by ID, not from the reason
            // object held on the schedule.
            Dictionary<int, TimeOffReason> timeOffReasons = this.session.TimeOffReasonDataManager.ReadTimeOffReasonDictionary();
            List<TimeOffSchedule> timeOffSchedules = this.session.TimeOffScheduleDataManager.ReadTimeOffSchedules(dateRange.StartDate, dateRange.EndDate);
            foreach (TimeOffSchedule timeOffSchedule in timeOffSchedules)
            {
                payData = this.dailyPayData[timeOffSchedule.EmployeeID][timeOffSchedule.Date.Date];
                if (timeOffReasons[timeOffSchedule.TimeOffReason.ID].IsPaid)
                {
                    payData.PaidTimeOffSchedules.Add(timeOffSchedule);
                }
                else
                {
                    payData.UnpaidTimeOffSchedules.Add(timeOffSchedule);
                }
            }

            #endregion
        }

        /// <summary>
        /// Each on-call assignment whose shift has a loaded premium policy adds up to three parts:
        /// a flat rate, an hourly rate times the paid on-call duration, and the employee's hourly
        /// cost times the multiplier times that duration. No weekday check applies here. The out
        /// value returns only the part flagged for overtime.
        /// </summary>
        private void UpdateOnCallPay(Employee employee, EmployeeDailyPayData payData, out decimal amountSubjectToOvertimeRule)
        {
            amountSubjectToOvertimeRule = 0;

            Shift shift;
            ShiftPremiumPolicy policy;
            decimal amount;

            foreach (ShiftAssignment shiftAssignment in payData.OnCallShiftAssignments)
            {
                shift = this.shifts[shiftAssignment.Shift.ID];
                if (this.shiftPremiumPolicies.ContainsKey(shift.ShiftPremiumPolicy.ID))
                {
                    policy = this.shiftPremiumPolicies[shift.ShiftPremiumPolicy.ID];
                    amount = 0;

                    if (policy.IsOnCallShiftRate)
                    {
                        amount += policy.OnCallShiftRate;
                    }
                    if (policy.IsOnCallHourlyRate)
                    {
                        amount += MathUtility.GetPayAmount(policy.OnCallHourlyRate, shiftAssignment.PaidOnCallDuration);
                    }
                    if (policy.IsOnCallRateMulitiplier)
                    {
                        amount += MathUtility.GetPayAmount(employee.HourlyCost, policy.OnCallRateMultiplier, shiftAssignment.PaidOnCallDuration);
                    }

                    // All on-call pay is added to OnCallPay, but only the flagged part raises the
                    // effective rate used for overtime.
                    payData.OnCallPay += amount;

                    if (policy.IncludeOnCallInOvertimeCalculation)
                    {
                        amountSubjectToOvertimeRule = amountSubjectToOvertimeRule + amount;
                    }
                }
            }
        }

        /// <summary>
        /// Works like UpdateOnCallPay over work shifts, with two differences. A premium counts only
        /// on the policy's applicable weekdays, and for overtime-exempt employees it counts only
        /// when the policy includes them.
        /// </summary>
        private void UpdateShiftPremiumPay(Employee employee, EmployeeDailyPayData payData, out decimal amountSubjectToOvertimeRule)
        {
            amountSubjectToOvertimeRule = 0;

            Shift shift;
            ShiftPremiumPolicy policy;
            decimal amount;

            foreach (ShiftAssignment shiftAssignment in payData.WorkShiftAssignments)
            {
                shift = this.shifts[shiftAssignment.Shift.ID];
                if (this.shiftPremiumPolicies.ContainsKey(shift.ShiftPremiumPolicy.ID))
                {
                    policy = this.shiftPremiumPolicies[shift.ShiftPremiumPolicy.ID];

                    if (policy.IsApplicableDay(shiftAssignment.Date.DayOfWeek))
                    {
                        if (policy.IncludeOvertimeExempt || !employee.IsOvertimeExempt)
                        {
                            amount = 0;

                            if (policy.IsShiftRate)
                            {
                                amount += policy.ShiftRate;
                            }
                            if (policy.IsHourlyRate)
                            {
                                amount += MathUtility.GetPayAmount(policy.HourlyRate, shiftAssignment.PaidDuration);
                            }
                            if (policy.IsRateMulitiplier)
                            {
                                amount += MathUtility.GetPayAmount(employee.HourlyCost, policy.RateMultiplier, shiftAssignment.PaidDuration);
                            }

                            payData.RegularPayData.ShiftPremiumPay += amount;

                            if (policy.IncludeInOvertimeCalculation)
                            {
                                amountSubjectToOvertimeRule = amountSubjectToOvertimeRule + amount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The overtime rate is the base hourly cost plus (multiplier − 1) times the effective
        /// rate, so the overtime premium also reflects flagged on-call and premium pay. With base
        /// 20, effective 24 and multiplier 1.5, the rate is 20 + 0.5 × 24 = 32. A multiplier of 1
        /// gives just the base cost.
        /// </summary>
        private decimal ComputeOvertimeAmount(Employee employee, decimal effectiveRegularHourlyCost, double overtimeRateMultiplier, int overtimeDuration)
        {
            decimal overtimePayInterest = (decimal)((overtimeRateMultiplier - 1) * (double)effectiveRegularHourlyCost);

            return MathUtility.GetPayAmount(employee.HourlyCost + overtimePayInterest, overtimeDuration);
        }

        private void UpdateDailyLimitOvertimeData(Employee employee, EmployeeDailyPayData payData, decimal effectiveRegularHourlyCost)
        {
            // Exempt employees get no daily overtime figures written.
            if (!employee.IsOvertimeExempt)
            {
                // Daily overtime
                EmployeeDailyPayData.OverTimePayDetail overtimeData = payData.OvertimePayData;

                int[] durationBeforeOvertimes = new int[] { this.overtimePolicy.DailyDurationBeforeOvertime1, this.overtimePolicy.DailyDurationBeforeOvertime2, this.overtimePolicy.DailyDurationBeforeOvertime3 };

                double[] overtimeMultipliers = { this.overtimePolicy.DailyOvertimePayMultiplier1, this.overtimePolicy.DailyOvertimePayMultiplier2, this.overtimePolicy.DailyOvertimePayMultiplier3 };

                int remainingWorkDuration = payData.TotalWorkDuration;

                // Tiers are taken from highest to lowest, so each one takes only the work above
                // its own threshold. With thresholds of 8, 10 and 12 hours and 13 hours worked,
                // tier 3 gets 1, tier 2 gets 2 and tier 1 gets 2, which leaves 8 hours. A tier
                // whose threshold is zero or less is skipped.
                for (int i = 2; i >= 0; i--)
                {
                    if (durationBeforeOvertimes[i] > 0)
                    {
                        overtimeData.DailyLimitOvertimeDuration[i] = Math.Max(0, remainingWorkDuration - durationBeforeOvertimes[i]);

                        // A pay is written only for a positive duration, and otherwise the pay
                        // entry keeps its earlier value.
                        if (overtimeData.DailyLimitOvertimeDuration[i] > 0)
                        {
                            overtimeData.DailyLimitOvertimePays[i] = ComputeOvertimeAmount(employee, effectiveRegularHourlyCost, overtimeMultipliers[i], overtimeData.DailyLimitOvertimeDuration[i]);

                            remainingWorkDuration = remainingWorkDuration - overtimeData.DailyLimitOvertimeDuration[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds how much new period-limit overtime today adds in each tier. The running work total
        /// is split into tiers the same way as daily overtime. Then the daily overtime so far is
        /// taken out, and then the period overtime already given to earlier days. What is left is
        /// today's share, which is also added to cumulativePeriodLimitOvertimeDuration.
        /// </summary>
        private void UpdatePeriodLimitOvertimeData(Employee employee, EmployeeDailyPayData payData, decimal effectiveRegularHourlyCost, Int32 cumulativeDailyLimitOvertimeDuration, ref Int32 cumulativePeriodLimitOvertimeDuration, ref Int32 cumulativePeriodTotalWorkDuration)
        {
            if (!employee.IsOvertimeExempt)
            {
                // Period overtime
                EmployeeDailyPayData.OverTimePayDetail overtimeData = payData.OvertimePayData;

                int[] durationBeforeOvertimes = new int[] { this.overtimePolicy.PeriodDurationBeforeOvertime1, this.overtimePolicy.PeriodDurationBeforeOvertime2, this.overtimePolicy.PeriodDurationBeforeOvertime3 };

                double[] overtimeMultipliers = { this.overtimePolicy.PeriodOvertimePayMultiplier1, this.overtimePolicy.PeriodOvertimePayMultiplier2, this.overtimePolicy.PeriodOvertimePayMultiplier3 };

                // Today's work is added first, so the tiers below reflect the period total through
                // today.
                cumulativePeriodTotalWorkDuration += payData.TotalWorkDuration;

                int remainingWorkDuration = cumulativePeriodTotalWorkDuration;

                int[] periodOvertimeDurations = new int[3];

                for (int i = 2; i >= 0; i--)
                {
                    if (durationBeforeOvertimes[i] > 0)
                    {
                        periodOvertimeDurations[i] = Math.Max(0, remainingWorkDuration - durationBeforeOvertimes[i]);
                        remainingWorkDuration -= periodOvertimeDurations[i];
                    }
                }

                // Exclude already overtime.
                remainingWorkDuration = cumulativeDailyLimitOvertimeDuration;

                // Daily overtime so far uses up the period tiers from the lowest tier upward, and
                // what is left of each tier is overtime not already counted as daily. With 3 units
                // of daily overtime and tiers of 5, 2 and 0, tier 1 keeps 2 and tier 2 keeps 2.
                for (int i = 0; i <= 2; i++)
                {
                    remainingWorkDuration -= periodOvertimeDurations[i];

                    periodOvertimeDurations[i] = Math.Max(0, -remainingWorkDuration);

                    remainingWorkDuration = Math.Max(remainingWorkDuration, 0); // Can't be negative
                }

                remainingWorkDuration = cumulativePeriodLimitOvertimeDuration;

                // Period overtime already given to earlier days is removed the same way, which
                // leaves only today's new share. Continuing with tiers of 2, 2 and 0 and 3 units
                // given before, tier 1 gets 0 and tier 2 gets 1, and the cumulative total grows to
                // 4.
                for (int i = 0; i <= 2; i++)
                {
                    remainingWorkDuration -= periodOvertimeDurations[i];

                    overtimeData.PeriodLimitOvertimeDuration[i] = Math.Max(0, -remainingWorkDuration);

                    cumulativePeriodLimitOvertimeDuration += overtimeData.PeriodLimitOvertimeDuration[i];

                    remainingWorkDuration = Math.Max(remainingWorkDuration, 0); // Can't be negative
                    // A pay is written for every tier, including tiers with zero duration.
                    overtimeData.PeriodLimitOvertimePays[i] = ComputeOvertimeAmount(employee, effectiveRegularHourlyCost, overtimeMultipliers[i], overtimeData.PeriodLimitOvertimeDuration[i]);
                }
            }
        }

        /// <summary>
        /// Prices one chunk for every loaded employee in two passes. The second pass needs the
        /// whole chunk's totals from the first before it can set overtime rates.
        /// </summary>
        private void ComputePay(DateRange payPeriod)
        {
            int totalWorkDuration;
            decimal totalOnCallPay;
            decimal totalShiftPremiumPay;
            decimal effectiveRegularHourlyCost;

            Employee employee;

            foreach (int employeeID in this.dailyPayData.Keys)
            {
                totalWorkDuration = 0;
                totalOnCallPay = 0;
                totalShiftPremiumPay = 0;

                employee = employees[employeeID];

                // First iteration for time off, on call and shift premium pay
                for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date; date = date.AddDays(1))
                {
                    EmployeeDailyPayData payData = this.dailyPayData[employeeID][date];

                    totalWorkDuration += payData.TotalWorkDuration;

                    // Paid time off is priced at the base hourly cost, with no premium.
                    payData.TimeOffPay = MathUtility.GetPayAmount(employee.HourlyCost, payData.TotalPaidTimeOffDuration);

                    decimal amountSubjectToOvertimeRule;
                    UpdateOnCallPay(employee, payData, out amountSubjectToOvertimeRule);
                    totalOnCallPay += amountSubjectToOvertimeRule;

                    UpdateShiftPremiumPay(employee, payData, out amountSubjectToOvertimeRule);
                    totalShiftPremiumPay += amountSubjectToOvertimeRule;
                }

                // The effective rate spreads the overtime-flagged on-call and premium pay over the
                // hours worked: base 20 with 160 flagged over 40 hours gives 24. With no work it
                // stays at the base cost, which also avoids dividing by zero.
                effectiveRegularHourlyCost = employee.HourlyCost;
                if (totalWorkDuration != 0)
                {
                    effectiveRegularHourlyCost += (decimal)((double)(totalOnCallPay + totalShiftPremiumPay) / Formatter.DurationToHours(totalWorkDuration));
                }

                // These running totals start again for each employee and each chunk.
                int cumulativeDailyLimitOvertimeDuration = 0, cumulativePeriodLimitOvertimeDuration = 0, cumulativeTotalWorkDuration = 0;

                // Compute the overtime durations and pays
                for (DateTime date = payPeriod.StartDate.Date; date <= payPeriod.EndDate.Date; date = date.AddDays(1))
                {
                    EmployeeDailyPayData payData = this.dailyPayData[employeeID][date];

                    // Days without work shifts get no overtime or regular pay figures, and their
                    // work does not enter the period running total.
                    if (payData.WorkShiftAssignments.Count > 0)
                    {
                        UpdateDailyLimitOvertimeData(employee, payData, effectiveRegularHourlyCost);

                        for (int i = 0; i < payData.OvertimePayData.DailyLimitOvertimeDuration.Length; i++)
                        {
                            // Today's daily overtime is added before the period step, which needs
                            // the daily total through today.
                            cumulativeDailyLimitOvertimeDuration += payData.OvertimePayData.DailyLimitOvertimeDuration[i];
                        }

                        UpdatePeriodLimitOvertimeData(employee, payData, effectiveRegularHourlyCost, cumulativeDailyLimitOvertimeDuration, ref cumulativePeriodLimitOvertimeDuration, ref cumulativeTotalWorkDuration);

                        // Regular pay uses the base hourly cost, while premiums are kept
                        // separately in ShiftPremiumPay.
                        payData.RegularPayData.PayAtRegularRate = MathUtility.GetPayAmount(employee.HourlyCost, payData.RegularWorkDuration);
                    }
                }
            }
        }
    }
}
