/*
 * Checks a task assignment against its shift assignment and returns every rule it breaks as a list
 * of Validation values, or a single OK when none fails. Validate runs six checks in a fixed order.
 * Each check runs only when the business's ScheduleValidationOptions enables it or the caller
 * passes performAllTests. The private Is* helpers each decide one rule from the assignments'
 * times, the shift's other task assignments and the employee's allowed tasks. ValidationToString
 * and ValidationToShortString turn a result into long or short localized text, and CreateFlagImage
 * looks up the flag colour in the same options through ValidationToValidationTest.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using System.Drawing;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    public class TaskAssignmentBusinessRule : BaseBusinessRule
    {
        #region Constructors

        /// <summary>
        /// The businessInformation kept here supplies ScheduleValidationOptions to
        /// GetValidationIsEnabled and CreateFlagImage, so it must be non-null before Validate or
        /// CreateFlagImage is called; the constructor does not check it.
        /// </summary>
        public TaskAssignmentBusinessRule(BusinessInformation businessInformation)
            : base()
        {
            this.businessInformation = businessInformation;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns element 0 of the list Validate builds with performAllTests false. That list is
        /// never empty, because Validate adds OK when nothing fails, so the result is OK or the
        /// first failure in check order: window, shift start, shift end, duplicate, overlap,
        /// authorization. For example, a task that both starts before the shift and overlaps
        /// another task yields TaskStartsBeforeShiftAssignment.
        /// </summary>
        public Validation ValidateFirstOnly(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            return Validate(shiftAssignment, taskAssignment, false)[0];
        }

        /// <summary>
        /// Same as the three-argument overload with performAllTests false, so only the checks
        /// enabled in the business's options run.
        /// </summary>
        public List<Validation> Validate(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            return Validate(shiftAssignment, taskAssignment, false);
        }

        /// <summary>
        /// Each enabled check appends its own failure value, so one assignment can produce several
        /// entries, in the order of the blocks below; reordering the blocks changes what
        /// ValidateFirstOnly reports.
        /// </summary>
        public List<Validation> Validate(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment, bool performAllTests)
        {
            List<Validation> validations = new List<Validation>();

            // Do all checks on all validations...
            //

            // Outside of Task Window
            if (GetValidationIsEnabled(Validation.TaskOutsideOfWindow, performAllTests))
            {
                if (!IsInsideOfTaskWindow(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.TaskOutsideOfWindow);
                }
            }

            // Starts before start of Shift Assignment
            if (GetValidationIsEnabled(Validation.TaskStartsBeforeShiftAssignment, performAllTests))
            {
                if (IsBeforeShiftStartTime(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.TaskStartsBeforeShiftAssignment);
                }
            }

            // Ends after end of Shift Assignment
            if (GetValidationIsEnabled(Validation.TaskEndsAfterShiftEndAssignment, performAllTests))
            {
                if (IsAfterShiftEndTime(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.TaskEndsAfterShiftEndAssignment);
                }
            }

            // Is Duplicated (without AllowMultipleAssignments)
            if (GetValidationIsEnabled(Validation.TaskIsDuplicated, performAllTests))
            {
                if (IsTaskDuplicated(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.TaskIsDuplicated);
                }
            }

            // Is Overlapped
            if (GetValidationIsEnabled(Validation.TaskIsOverlapped, performAllTests))
            {
                if (IsTaskOverlapped(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.TaskIsOverlapped);
                }
            }

            // Employee not Authorized
            if (GetValidationIsEnabled(Validation.EmployeeNotAuthorizedForTask, performAllTests))
            {
                if (!IsEmployeeAuthorized(shiftAssignment, taskAssignment))
                {
                    validations.Add(Validation.EmployeeNotAuthorizedForTask);
                }
            }

            // OK is added only to an empty list, so it never appears next to a failure and callers
            // can always read element 0.
            if (validations.Count == 0)
            {
                validations.Add(Validation.OK);
            }

            return validations;
        }

        /// <summary>
        /// Maps a Validation to a full localized message; every defined value, OK included, has its
        /// own case.
        /// </summary>
        public string ValidationToString(Validation validation)
        {
            string validationResult = string.Empty;

            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    validationResult = Localizer.Localize("This task assignment is starts before the task's earliest start time or ends after the task's latest end time.");
                    break;

                case Validation.TaskStartsBeforeShiftAssignment:
                    validationResult = Localizer.Localize("This task assignment starts before the shift's start time.");
                    break;

                case Validation.TaskEndsAfterShiftEndAssignment:
                    validationResult = Localizer.Localize("This task assignment ends after the shift's end time.");
                    break;

                case Validation.TaskIsDuplicated:
                    validationResult = Localizer.Localize("This employee is already scheduled for this task during the same shift assignment.");
                    break;

                case Validation.TaskIsOverlapped:
                    validationResult = Localizer.Localize("This employee is already scheduled for a task that overlaps with this task during the same shift assignment.");
                    break;

                case Validation.EmployeeNotAuthorizedForTask:
                    validationResult = Localizer.Localize("This employee is not authorized to perform this task.");
                    break;

                case Validation.OK:
                    validationResult = Localizer.Localize("OK");
                    break;

                // Only values outside the enum reach here; UnexpectedEnum reports them, and if it
                // returns, this fixed unlocalized text is the result.
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    validationResult = "Internal logic error.";
                    break;
            }

            return validationResult;
        }

        /// <summary>
        /// Same mapping as ValidationToString but with short localized labels; both switches need a
        /// case for any value added to the enum.
        /// </summary>
        public string ValidationToShortString(Validation validation)
        {
            string validationResult = string.Empty;

            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    validationResult = Localizer.Localize("Outside of task time window");
                    break;

                case Validation.TaskStartsBeforeShiftAssignment:
                    validationResult = Localizer.Localize("Before shift start time");
                    break;

                case Validation.TaskEndsAfterShiftEndAssignment:
                    validationResult = Localizer.Localize("After shift end time");
                    break;

                case Validation.TaskIsDuplicated:
                    validationResult = Localizer.Localize("Duplicate task");
                    break;

                case Validation.TaskIsOverlapped:
                    validationResult = Localizer.Localize("Overlapped task");
                    break;

                case Validation.EmployeeNotAuthorizedForTask:
                    validationResult = Localizer.Localize("Employee not authorized");
                    break;

                case Validation.OK:
                    validationResult = Localizer.Localize("OK");
                    break;

                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    validationResult = "Internal logic error.";
                    break;
            }

            return validationResult;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Windows of one day or longer accept any assignment. Shorter windows are built from the
        /// task's WindowStartTime and WindowEndTime and tried as they are, one day earlier and one
        /// day later. The results are ORed, so the assignment passes if any of the three ranges
        /// contains its whole TimeRange.
        /// </summary>
        private bool IsInsideOfTaskWindow(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            // Only test the Interval if the Duration is less than a day.
            if (taskAssignment.Task.WindowDurationTimeSpan >= new TimeSpan(1, 0, 0, 0))
            {
                result = true;
            }
            else
            {
                // Need to ignore spans that fall outside of the day.
                for (int dayOffset = -1; dayOffset <= 1; dayOffset++)
                {
                    // Offset's result is not assigned, so it changes this range itself; building a
                    // fresh range on each pass keeps the shifts at -1, 0 and +1 days instead of
                    // letting them add up.
                    TimeRange windowTimeRange = new TimeRange(taskAssignment.Task.WindowStartTime,
                            taskAssignment.Task.WindowEndTime);
                    windowTimeRange.Offset(new TimeSpan(dayOffset, 0, 0, 0));
                    result |= windowTimeRange.Contains(taskAssignment.TimeRange);
                }
            }
            return result;
        }

        /// <summary>
        /// Strict less-than: a task starting exactly at the shift's start is not flagged.
        /// </summary>
        private bool IsBeforeShiftStartTime(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            if (taskAssignment.StartTime < shiftAssignment.StartTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Strict greater-than: a task ending exactly at the shift's end is not flagged.
        /// </summary>
        private bool IsAfterShiftEndTime(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            if (taskAssignment.EndTime > shiftAssignment.EndTime)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only tasks that do not allow multiple assignments can be duplicates. The shift's task
        /// assignments are scanned for another entry with the same Task.ID that is not marked for
        /// deletion. The != test skips the assignment being validated, so it can already sit in the
        /// list without matching itself. The loop does not stop at the first hit, which leaves the
        /// result unchanged.
        /// </summary>
        private bool IsTaskDuplicated(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            if (!taskAssignment.Task.AllowMultipleAssignments)
            {
                foreach (TaskAssignment currentTaskAssignment in shiftAssignment.TaskAssignments)
                {
                    if ((taskAssignment.Task.ID == currentTaskAssignment.Task.ID)
                                && (currentTaskAssignment != taskAssignment)
                                && (!currentTaskAssignment.MarkedForDeletion))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Flags any other task assignment in the same shift that is not marked for deletion and
        /// whose TimeRange intersects this one, whatever its task. The != test keeps an assignment
        /// already in the list from overlapping itself. Whether ranges that only touch count is
        /// decided by TimeRange.Intersects.
        /// </summary>
        private bool IsTaskOverlapped(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            bool result = false;

            foreach (TaskAssignment currentTaskAssignment in shiftAssignment.TaskAssignments)
            {
                if ((taskAssignment.TimeRange.Intersects(currentTaskAssignment.TimeRange))
                            && (currentTaskAssignment != taskAssignment)
                            && (!currentTaskAssignment.MarkedForDeletion))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Authorization is asked of the shift's employee by task ID.
        /// </summary>
        private bool IsEmployeeAuthorized(ShiftAssignment shiftAssignment, TaskAssignment taskAssignment)
        {
            return shiftAssignment.Employee.IsTaskAllowed(taskAssignment.Task.ID);
        }

        /// <summary>
        /// A check runs when the options enable it; otherwise performAllTests decides. With true
        /// every check runs, and with false only the enabled ones do.
        /// </summary>
        private bool GetValidationIsEnabled(Validation validation, bool performAllTests)
        {
            ScheduleValidationOptions.ValidationTest validationTest = ValidationToValidationTest(validation);

            // By Default, we should perform All tests, unless the test is disabled.
            return ((businessInformation.ScheduleValidationOptions.GetIsEnabled(validationTest))
                        ? true : performAllTests);
        }

        /// <summary>
        /// Builds a flag image of the given size in the colour the options hold for this
        /// validation's test, passed on as an ARGB integer.
        /// </summary>
        public Image CreateFlagImage(Validation validation, Size size)
        {
            ScheduleValidationOptions.ValidationTest validationTest = ValidationToValidationTest(validation);

            return BusinessRuleHelper.CreateFlagImage(size, businessInformation.ScheduleValidationOptions.GetColor(validationTest).ToArgb());
        }

        /// <summary>
        /// Maps each of the six failure values to the ScheduleValidationOptions test of the same
        /// name. OK and unknown values reach the default branch, which reports them through
        /// UnexpectedEnum and, if that returns, yields None.
        /// </summary>
        private ScheduleValidationOptions.ValidationTest ValidationToValidationTest(Validation validation)
        {
            ScheduleValidationOptions.ValidationTest validationTest = ScheduleValidationOptions.ValidationTest.None;

            switch (validation)
            {
                case Validation.TaskOutsideOfWindow:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskOutsideOfWindow;
                    break;

                case Validation.TaskStartsBeforeShiftAssignment:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskStartsBeforeShiftAssignment;
                    break;

                case Validation.TaskEndsAfterShiftEndAssignment:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskEndsAfterShiftEndAssignment;
                    break;

                case Validation.TaskIsDuplicated:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskIsDuplicated;
                    break;

                case Validation.TaskIsOverlapped:
                    validationTest = ScheduleValidationOptions.ValidationTest.TaskIsOverlapped;
                    break;

                case Validation.EmployeeNotAuthorizedForTask:
                    validationTest = ScheduleValidationOptions.ValidationTest.EmployeeNotAuthorizedForTask;
                    break;

                default:
                    ArgumentValidation.UnexpectedEnum(typeof(Validation), validation);
                    break;
            }

            return validationTest;
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Set once by the constructor and read for enabled tests and flag colours.
        /// </summary>
        private BusinessInformation businessInformation;

        #endregion
        #region Enumerators

        /// <summary>
        /// Numbered explicitly: OK is 0, and 1 to 6 each match one check in Validate.
        /// </summary>
        public enum Validation
        {
            OK = 0,
            TaskOutsideOfWindow = 1,
            TaskStartsBeforeShiftAssignment = 2,
            TaskEndsAfterShiftEndAssignment = 3,
            TaskIsDuplicated = 4,
            TaskIsOverlapped = 5,
            EmployeeNotAuthorizedForTask = 6
        }

        #endregion
    }
}
