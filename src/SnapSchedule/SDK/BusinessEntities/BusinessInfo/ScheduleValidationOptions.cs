/*
 * Stores per-check settings for schedule validation, each an enabled flag and a color, and
 * round-trips them through XML. Settings live in a public list that is filled lazily: any get or
 * set for a test that has no entry first adds a default entry, enabled and red, except for the two
 * skill-expiry tests, which start disabled. Deserialize always returns an object, falling back to
 * an empty one on any error, and then adds the default entry for every ValidationTest value that
 * is still missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
	[Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
	public class ScheduleValidationOptions
    {    
        #region Sub-Members

        /// <summary>
        /// Deserialize adds an entry for each of these 26 members by name, so a new member needs a
        /// matching call there to be filled in.
        /// </summary>
        public enum ValidationTest 
        {
            None,
            AssignmentConflictsWithEmployeeTimeOff,
            AssignmentConflictsWithNonWorkingDay,
            AssignmentIsDuplicated,
            AssignmentIsOverlapped,
            AssignmentConflictsWithEmployeeAvailability,
            AssignmentHasNotEnoughRest,
            ShiftNotApplicableForDayOfWeek,
            TaskOutsideOfWindow,
            TaskStartsBeforeShiftAssignment,
            TaskEndsAfterShiftEndAssignment,
            TaskIsDuplicated,
            TaskIsOverlapped,
            EmployeeNotAuthorizedForTask,
            EmployeeNotAuthorizedForLocation,
            EmployeeNotAuthorizedForAssignmentReason,
            EmployeeSkillExpired,
            EmployeeSkillAboutToExpire,
            EmployeeDailyHoursAboveMaximum,
            EmployeeDailyHoursBelowMinimum,
            EmployeePeriodHoursAboveMaximum,
            EmployeePeriodHoursBelowMinimum,
            EmployeeDailyOvertimeHoursAboveMaximum,
            EmployeePeriodOvertimeHoursAboveMaximum,
            EmployeeConsecutiveWorkDaysAboveMaximum,
            PunchWithNoShiftAssignment
        }

        public class ValidationSetting
        {
            public ValidationTest Test = ValidationTest.None;
            public bool IsEnabled = true;
            /// <summary>
            /// The color is kept as an ARGB integer; GetColor and SetColor convert to and from
            /// Color.
            /// </summary>
            public int ColorValue = Color.Red.ToArgb();
        
            internal ValidationSetting Clone()
            {
                return new ValidationSetting
                {
                    Test = this.Test,
                    IsEnabled = this.IsEnabled,
                    ColorValue = this.ColorValue
                };
            }
        }

        #endregion

        #region Constructors

        public ScheduleValidationOptions()
		{
        }
		
		#endregion 

		#region Validation Settings
        
        /// <summary>
        /// Public so that XmlSerializer reads and writes it; nothing prevents two entries for one
        /// test, in which case Find returns the first.
        /// </summary>
        public List<ValidationSetting> ValidationSettings = new List<ValidationSetting>();

        /// <summary>
        /// Linear search in list order; returns null when the test has no entry.
        /// </summary>
        private ValidationSetting Find(ValidationTest test)
        {
            foreach (ValidationSetting setting in this.ValidationSettings)
            {
                if (setting.Test == test)
                {
                    return setting;
                }
            }
            return null;
        }

        /// <summary>
        /// Each setting is cloned, so changing the copy leaves the original untouched.
        /// </summary>
        public ScheduleValidationOptions Clone()
        {
            ScheduleValidationOptions copy = new ScheduleValidationOptions();

            foreach (ValidationSetting setting in this.ValidationSettings)
            {
                copy.ValidationSettings.Add(setting.Clone());
            }
            return copy;
        }

        /// <summary>
        /// Get-or-create: the returned setting is always the instance stored in the list, so
        /// changes to it persist. Example: on an empty list, GetIsEnabled(EmployeeSkillExpired)
        /// adds an entry with IsEnabled false and returns false.
        /// </summary>
        private ValidationSetting GetValidationSetting(ValidationTest test)
        {
            ValidationSetting setting = Find(test);

            if (setting == null)
            {
                setting = new ValidationSetting();
                setting.Test = test;

                if (test == ValidationTest.EmployeeSkillAboutToExpire ||
                    test == ValidationTest.EmployeeSkillExpired)
                {
                    setting.IsEnabled = false;
                }
                this.ValidationSettings.Add(setting);
            }
            return setting;
        }

        /// <summary>
        /// Even a read can add an entry, so calling it can change what Serialize writes.
        /// </summary>
        public bool GetIsEnabled(ValidationTest test)
        {
            return GetValidationSetting(test).IsEnabled;
        }

        public void SetIsEnabled(ValidationTest test, bool value)
        {
            ValidationSetting setting = GetValidationSetting(test);
            setting.IsEnabled = value;
        }

        public Color GetColor(ValidationTest test)
        {
            return Color.FromArgb(GetValidationSetting(test).ColorValue);
        }

        public void SetColor(ValidationTest test, Color color)
        {
            ValidationSetting setting = GetValidationSetting(test);
            setting.ColorValue = color.ToArgb();
        }


        #endregion

        #region Serialize

        /// <summary>
        /// On failure the exception is logged and an empty string is returned; the writer is
        /// disposed after the try in both cases.
        /// </summary>
        public static string Serialize(ScheduleValidationOptions spec)
        {
            string result = string.Empty;
            StringWriter writer = new StringWriter();

            try
            {
                XmlSerializer x = new XmlSerializer(typeof(ScheduleValidationOptions));
                x.Serialize(writer, spec);
                result = writer.ToString();
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            writer.Dispose();
            return result;
        }

        #endregion

        #region Deserialize
        
        public static ScheduleValidationOptions Deserialize(string text)
        {
            ScheduleValidationOptions spec = new ScheduleValidationOptions();
            StringReader reader = new StringReader(text);

            try
            {
                XmlSerializer x = new XmlSerializer(typeof(ScheduleValidationOptions));
                // DTD processing is prohibited and external resources are not resolved, so input
                // carrying a DTD throws here, is logged, and leaves spec as the empty default.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    spec = (ScheduleValidationOptions)x.Deserialize(xmlReader);
                }
            }
            catch (Exception e)
            {
                EventManager.LogException(e);
            }

            reader.Dispose();
            // Fills in every test the XML lacked with its default, so partial or failed XML still
            // yields a complete set; entries read from the XML are kept as they are.
            spec.GetValidationSetting(ValidationTest.None);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithEmployeeTimeOff);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithNonWorkingDay);
            spec.GetValidationSetting(ValidationTest.AssignmentIsDuplicated);
            spec.GetValidationSetting(ValidationTest.AssignmentIsOverlapped);
            spec.GetValidationSetting(ValidationTest.AssignmentConflictsWithEmployeeAvailability);
            spec.GetValidationSetting(ValidationTest.AssignmentHasNotEnoughRest);
            spec.GetValidationSetting(ValidationTest.ShiftNotApplicableForDayOfWeek);
            spec.GetValidationSetting(ValidationTest.TaskOutsideOfWindow);
            spec.GetValidationSetting(ValidationTest.TaskStartsBeforeShiftAssignment);
            spec.GetValidationSetting(ValidationTest.TaskEndsAfterShiftEndAssignment);
            spec.GetValidationSetting(ValidationTest.TaskIsDuplicated);
            spec.GetValidationSetting(ValidationTest.TaskIsOverlapped);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForTask);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForLocation);
            spec.GetValidationSetting(ValidationTest.EmployeeNotAuthorizedForAssignmentReason);
            spec.GetValidationSetting(ValidationTest.EmployeeSkillExpired);
            spec.GetValidationSetting(ValidationTest.EmployeeSkillAboutToExpire);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyHoursBelowMinimum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodHoursBelowMinimum);
            spec.GetValidationSetting(ValidationTest.EmployeeDailyOvertimeHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeePeriodOvertimeHoursAboveMaximum);
            spec.GetValidationSetting(ValidationTest.EmployeeConsecutiveWorkDaysAboveMaximum);
            spec.GetValidationSetting(ValidationTest.PunchWithNoShiftAssignment);

            return spec;
        }
        #endregion
    }
}
