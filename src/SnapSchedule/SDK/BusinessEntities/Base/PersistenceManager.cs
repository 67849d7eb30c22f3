/*
 * Offers one static call that first releases the SQL connection and then calls KillInstance on
 * each persistence type for the business entities. Those types cover contacts, definitions,
 * employees, schedules, shifts, tasks, punches, patterns, filters, users, logs, configuration and
 * report templates. The calls run one after another in the listed order, so an exception from any
 * call leaves the later ones uncalled.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base {
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.FilterInfo;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.PatternInfo;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
    using TORSATRA.SqlDriver.SDK;

    public static class PersistenceManager {
        /// <summary>
        /// The connection is released before any persistence type is reached, and only the types
        /// named in this list are included. A persistence type left out here keeps whatever
        /// instance it holds.
        /// </summary>
        public static void KillPersistenceInstances() {
            Sql.ReleaseConnection();
            ContactInfoPersistence.KillInstance();
            CustomInfoPersistence.KillInstance();
            DefinitionCategoryPersistence.KillInstance();
            DefinitionPersistence.KillInstance();
            PictureInfoPersistence.KillInstance();
            EmployeePersistence.KillInstance();
            EmployeeSkillPersistence.KillInstance();
            EmployeeTaskPersistence.KillInstance();
            EmployeeLocationPersistence.KillInstance();
            EmployeeAssignmentReasonPersistence.KillInstance();
            AvailabilitySchedulePersistence.KillInstance();
            TimeOffSchedulePersistence.KillInstance();
            TimeOffReasonPersistence.KillInstance();
            ShiftPersistence.KillInstance();
            ShiftPremiumPolicyPersistence.KillInstance();
            ShiftPremiumPolicyShiftPersistence.KillInstance();
            ShiftPremiumPolicyDatePersistence.KillInstance();
            ShiftAssignmentPersistence.KillInstance();
            ShiftRequirementPersistence.KillInstance();
            TaskPersistence.KillInstance();
            TaskAssignmentPersistence.KillInstance();
            OpenShiftAssignmentPersistence.KillInstance();
            OpenShiftAssignmentBidPersistence.KillInstance();
            PunchPersistence.KillInstance();
            PunchEntryPersistence.KillInstance();
            ShiftPatternPersistence.KillInstance();
            ShiftPatternEntryPersistence.KillInstance();
            TeamRotationPersistence.KillInstance();
            TeamRotationEntryPersistence.KillInstance();
            FilterPersistence.KillInstance();
            FilterEntryPersistence.KillInstance();
            BusinessInformationPersistence.KillInstance();
            PortalInformationPersistence.KillInstance();
            OvertimePayPolicyPersistence.KillInstance();
            NonWorkingDayPersistence.KillInstance();
            AppUserPersistence.KillInstance();
            AppUserRolePersistence.KillInstance();
            AppUserPreferencePersistence.KillInstance();
            AppUserPreferenceCategoryPersistence.KillInstance();
            LocationPersistence.KillInstance();
            ToDoPersistence.KillInstance();
            DatabaseUpdateLogPersistence.KillInstance();
            SoftwareVersionHistoryPersistence.KillInstance();
            SynchronizationLogPersistence.KillInstance();
            SynchronizationLogEntryPersistence.KillInstance();
            ConfigurationPersistence.KillInstance();
            ReportTemplatePersistence.KillInstance();
        }
    }
}
