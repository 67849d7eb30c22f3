CREATE TABLE AppUser (
    ID int IDENTITY(1,1) NOT NULL,
    IsActive bit NOT NULL,
    UseWindowsAuthentication bit NOT NULL,
    AppUserRoleID int NULL,
    EmployeeID int NULL,
    Name nvarchar(60) NULL,
    Password nvarchar(60) NULL,
    ContactInfoID int NOT NULL,
    Notes nvarchar(1024) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_APPUSER_ID ON AppUser (ID)
GO
CREATE TABLE AppUserLogin (
    ID int IDENTITY(1,1) NOT NULL,
    IsLoggedIn bit NOT NULL,
    AppUserID int NOT NULL,
    MachineName nvarchar(60) NULL,
    MachineHash nvarchar(128) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_APPUSERLOGIN_ID ON AppUserLogin (ID)
GO
CREATE TABLE AppUserPreference (
    ID int IDENTITY(1,1) NOT NULL,
    AppUserPreferenceCategoryID int NOT NULL,
    Description nvarchar(60) NULL,
    ShortDescription nvarchar(12) NULL,
    Value1 ntext NULL,
    Value2 nvarchar(60) NULL,
    Value3 nvarchar(60) NULL,
    Value4 nvarchar(60) NULL,
    AppUserID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_APPUSERPREFERENCE_ID ON AppUserPreference (ID)
GO
CREATE TABLE AppUserPreferenceCategory (
    ID int IDENTITY(1,1) NOT NULL,
    Category nvarchar(40) NOT NULL,
    Description nvarchar(60) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_APPUSERPREFERENCECATEGORY_ID ON AppUserPreferenceCategory (ID)
GO
CREATE TABLE AppUserRole (
    ID int IDENTITY(1,1) NOT NULL,
    Description nvarchar(50) NULL,
    Privileges1 int NOT NULL,
    Privileges2 int NOT NULL,
    Privileges3 int NOT NULL,
    Privileges4 int NOT NULL,
    Privileges5 int NOT NULL,
    Notes ntext NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_APPUSERROLE_ID ON AppUserRole (ID)
GO
CREATE TABLE AvailabilitySchedule (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    ExceptionDate datetime NULL,
    DayValue int NOT NULL,
    StartTime datetime NULL,
    EndTime datetime NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_AVAILABILITYSCHEDULE_ID ON AvailabilitySchedule (ID)
GO
CREATE TABLE BusinessInformation (
    ID int IDENTITY(1,1) NOT NULL,
    Name nvarchar(60) NULL,
    ContactInfoID int NOT NULL,
    OvertimePayPolicyID int NOT NULL,
    FederalTaxIDNumber nvarchar(20) NULL,
    WorkWeekStartDay int NOT NULL,
    CalendarWeekStartDay int NOT NULL,
    VisibleDayMask int NOT NULL,
    MinimumRestDuration int NOT NULL,
    NotesColorValue int NULL,
    ScheduleValidationOptionsXML ntext NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_BUSINESSINFORMATION_ID ON BusinessInformation (ID)
GO
CREATE TABLE Configuration (
    ID int IDENTITY(1,1) NOT NULL,
    LastEmployeeCode nvarchar(20) NULL,
    FromName nvarchar(60) NULL,
    FromEmailAddress nvarchar(80) NULL,
    SmtpHost nvarchar(80) NULL,
    SmtpPort int NOT NULL,
    SmtpUseCredentials bit NOT NULL,
    SmtpUseSsl bit NOT NULL,
    SmtpUserName nvarchar(80) NULL,
    SmtpPassword nvarchar(60) NULL,
    EmailScheduleTemplate_DefID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_CONFIGURATION_ID ON Configuration (ID)
GO
CREATE TABLE ContactInfo (
    ID int IDENTITY(1,1) NOT NULL,
    LastName nvarchar(35) NOT NULL,
    FirstName nvarchar(25) NOT NULL,
    MiddleName nvarchar(25) NULL,
    Salutation nvarchar(10) NULL,
    NameSuffix nvarchar(10) NULL,
    BusinessName nvarchar(60) NULL,
    Address nvarchar(128) NULL,
    City nvarchar(30) NULL,
    State nvarchar(20) NULL,
    PostalCode nvarchar(15) NULL,
    CountryCode nvarchar(3) NULL,
    MailingAddress nvarchar(256) NULL,
    HomePhone nvarchar(20) NULL,
    WorkPhone nvarchar(20) NULL,
    MobilePhone nvarchar(20) NULL,
    OtherPhone nvarchar(20) NULL,
    Fax nvarchar(20) NULL,
    EmailAddress nvarchar(80) NULL,
    DoNotFax bit NOT NULL,
    DoNotPhone bit NOT NULL,
    DoNotEmail bit NOT NULL,
    DoNotBulkEmail bit NOT NULL,
    DoNotPostalMail bit NOT NULL,
    DoNotBulkPostalMail bit NOT NULL,
    CommunicationType_DefID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_CONTACTINFO_ID ON ContactInfo (ID)
GO
CREATE TABLE CustomInfo (
    ID int IDENTITY(1,1) NOT NULL,
    CustomText1 nvarchar(256) NULL,
    CustomText2 nvarchar(256) NULL,
    CustomText3 nvarchar(256) NULL,
    CustomText4 nvarchar(256) NULL,
    CustomText5 nvarchar(256) NULL,
    CustomText6 nvarchar(256) NULL,
    CustomText7 nvarchar(256) NULL,
    CustomText8 nvarchar(256) NULL,
    CustomText9 nvarchar(256) NULL,
    CustomText10 nvarchar(256) NULL,
    CustomDate1 datetime NULL,
    CustomDate2 datetime NULL,
    CustomDate3 datetime NULL,
    CustomDate4 datetime NULL,
    CustomDate5 datetime NULL,
    CustomNumber1 float NULL,
    CustomNumber2 float NULL,
    CustomNumber3 float NULL,
    CustomNumber4 float NULL,
    CustomNumber5 float NULL,
    CustomCheckBox1 bit NOT NULL,
    CustomCheckBox2 bit NOT NULL,
    CustomCheckBox3 bit NOT NULL,
    CustomCheckBox4 bit NOT NULL,
    CustomCheckBox5 bit NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_CUSTOMINFO_ID ON CustomInfo (ID)
GO
CREATE TABLE DatabaseUpdateLog (
    ID int IDENTITY(1,1) NOT NULL,
    TableName nvarchar(40) NOT NULL,
    PrimaryKey int NOT NULL,
    DateUpdated datetime NOT NULL,
    IsDeleteAction bit NOT NULL,
    OldRecordData ntext NULL,
    NewRecordData ntext NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_DATABASEUPDATELOG_ID ON DatabaseUpdateLog (ID)
GO
CREATE TABLE Definition (
    ID int IDENTITY(1,1) NOT NULL,
    DefinitionCategoryID int NOT NULL,
    DisplayOrder int NOT NULL,
    Description nvarchar(60) NULL,
    ShortDescription nvarchar(12) NULL,
    Value1 ntext NULL,
    Value2 nvarchar(60) NULL,
    Value3 nvarchar(60) NULL,
    Value4 nvarchar(60) NULL,
    ColorValue int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_DEFINITION_ID ON Definition (ID)
GO
CREATE TABLE DefinitionCategory (
    ID int IDENTITY(1,1) NOT NULL,
    Category nvarchar(40) NOT NULL,
    CategoryType nvarchar(1) NOT NULL,
    Description nvarchar(50) NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_DEFINITIONCATEGORY_ID ON DefinitionCategory (ID)
GO
CREATE TABLE Employee (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Name nvarchar(60) NULL,
    IsActive bit NOT NULL,
    IsPortalAllowed bit NOT NULL,
    IsInPortalDirectory bit NOT NULL,
    PortalPassword nvarchar(60) NULL,
    Position_DefID int NULL,
    HourlyCost money NOT NULL,
    ContactInfoID int NOT NULL,
    CustomInfoID int NULL,
    DesiredWorkWeekDuration int NOT NULL,
    MaxWorkDurationPerDay int NOT NULL,
    MinWorkDurationPerDay int NOT NULL,
    MaxWorkDurationPerWeek int NOT NULL,
    MinWorkDurationPerWeek int NOT NULL,
    MaxOvertimeDurationPerDay int NOT NULL,
    MaxOvertimeDurationPerWeek int NOT NULL,
    MaxConsecutiveWorkDays int NOT NULL,
    IsOvertimeExempt bit NOT NULL,
    DateStarted datetime NULL,
    DateTerminated datetime NULL,
    Gender_DefID int NULL,
    Team_DefID int NULL,
    PictureInfoID int NULL,
    Notes nvarchar(1024) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_EMPLOYEE_ID ON Employee (ID)
GO
CREATE TABLE EmployeeAssignmentReason (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    AssignmentReason_DefID int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_EMPLOYEEASSIGNMENTREASON_ID ON EmployeeAssignmentReason (ID)
GO
CREATE TABLE EmployeeLocation (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    LocationID int NOT NULL,
    IsHome bit NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_EMPLOYEELOCATION_ID ON EmployeeLocation (ID)
GO
CREATE TABLE EmployeeSkill (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    Skill_DefID int NOT NULL,
    ExpirationDate datetime NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_EMPLOYEESKILL_ID ON EmployeeSkill (ID)
GO
CREATE TABLE EmployeeTask (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    TaskID int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_EMPLOYEETASK_ID ON EmployeeTask (ID)
GO
CREATE TABLE Filter (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    FilterType_DefID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_FILTER_ID ON Filter (ID)
GO
CREATE TABLE FilterEntry (
    ID int IDENTITY(1,1) NOT NULL,
    FilterID int NOT NULL,
    ShiftID int NULL,
    ShiftLocationID int NULL,
    ShiftCategory_DefID int NULL,
    ApplyShiftIsActive bit NOT NULL,
    ShiftIsActive bit NOT NULL,
    EmployeeID int NULL,
    Position_DefID int NULL,
    Team_DefID int NULL,
    EmployeeLocationID int NULL,
    EmployeeHomeLocationID int NULL,
    Skill_DefID int NULL,
    ApplyEmployeeIsActive bit NOT NULL,
    EmployeeIsActive bit NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_FILTERENTRY_ID ON FilterEntry (ID)
GO
CREATE TABLE Location (
    ID int IDENTITY(1,1) NOT NULL,
    IsActive bit NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    ContactInfoID int NOT NULL,
    CustomInfoID int NULL,
    Notes nvarchar(1024) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_LOCATION_ID ON Location (ID)
GO
CREATE TABLE NonWorkingDay (
    ID int IDENTITY(1,1) NOT NULL,
    BusinessInformationID int NOT NULL,
    Description nvarchar(30) NULL,
    Date datetime NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_NONWORKINGDAY_ID ON NonWorkingDay (ID)
GO
CREATE TABLE OpenShiftAssignment (
    ID int IDENTITY(1,1) NOT NULL,
    IsActive bit NOT NULL,
    ShiftID int NOT NULL,
    Position_DefID int NOT NULL,
    Skill_DefID int NULL,
    AssignmentReason_DefID int NULL,
    RequiredCount float NOT NULL,
    Date datetime NOT NULL,
    IsOnCall bit NOT NULL,
    IsShiftAdjusted bit NOT NULL,
    AdjustedStartTime datetime NULL,
    AdjustedDuration int NULL,
    AdjustedUnpaidDuration int NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_OPENSHIFTASSIGNMENT_ID ON OpenShiftAssignment (ID)
GO
CREATE TABLE OpenShiftAssignmentBid (
    ID int IDENTITY(1,1) NOT NULL,
    OpenShiftAssignmentID int NOT NULL,
    StatusValue int NOT NULL,
    EmployeeID int NOT NULL,
    DateOffset int NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_OPENSHIFTASSIGNMENTBID_ID ON OpenShiftAssignmentBid (ID)
GO
CREATE TABLE OvertimePayPolicy (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    DailyDurationBeforeOvertime1 int NOT NULL,
    DailyDurationBeforeOvertime2 int NOT NULL,
    DailyDurationBeforeOvertime3 int NOT NULL,
    DailyOvertimePayMultiplier1 float NOT NULL,
    DailyOvertimePayMultiplier2 float NOT NULL,
    DailyOvertimePayMultiplier3 float NOT NULL,
    OvertimeResetFrequency int NOT NULL,
    ReferenceOvertimePeriodStartDate datetime NULL,
    PeriodDurationBeforeOvertime1 int NOT NULL,
    PeriodDurationBeforeOvertime2 int NOT NULL,
    PeriodDurationBeforeOvertime3 int NOT NULL,
    PeriodOvertimePayMultiplier1 float NOT NULL,
    PeriodOvertimePayMultiplier2 float NOT NULL,
    PeriodOvertimePayMultiplier3 float NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_OVERTIMEPAYPOLICY_ID ON OvertimePayPolicy (ID)
GO
CREATE TABLE PictureInfo (
    ID int IDENTITY(1,1) NOT NULL,
    Picture image NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_PICTUREINFO_ID ON PictureInfo (ID)
GO
CREATE TABLE PortalInformation (
    ID int IDENTITY(1,1) NOT NULL,
    CompanyCode nvarchar(60) NULL,
    CompanyResource nvarchar(60) NULL,
    CompanyPassword nvarchar(60) NULL,
    AllowScheduleView bit NOT NULL,
    AllowEmployeeDirectoryView bit NOT NULL,
    AllowOpenShiftRequest bit NOT NULL,
    AllowTimeOffRequest bit NOT NULL,
    AllowPunchRequest bit NOT NULL,
    AllowUpdateEmployee bit NOT NULL,
    ScheduleViewPeriodLookAhead int NOT NULL,
    OpenShiftRequestPeriodLookAhead int NOT NULL,
    TimeOffRequestPeriodLookAhead int NOT NULL,
    MaxEarlyPunchInDuration int NOT NULL,
    MaxLatePunchInDuration int NOT NULL,
    MaxEarlyPunchOutDuration int NOT NULL,
    MaxLatePunchOutDuration int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_PORTALINFORMATION_ID ON PortalInformation (ID)
GO
CREATE TABLE Punch (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftID int NULL,
    EmployeeID int NOT NULL,
    SnapshotAssignmentDate datetime NOT NULL,
    SnapshotAssignmentStartTime datetime NULL,
    SnapshotAssignmentDuration int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_PUNCH_ID ON Punch (ID)
GO
CREATE TABLE PunchEntry (
    ID int IDENTITY(1,1) NOT NULL,
    PunchID int NOT NULL,
    PunchTypeValue int NOT NULL,
    PunchDate datetime NULL,
    DeviceIdentifier nvarchar(20) NULL,
    DeviceLatitude float NULL,
    DeviceLongitude float NULL,
    PunchReason_DefID int NULL,
    Notes nvarchar(80) NULL,
    IsAdjusted bit NOT NULL,
    DateOffset int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_PUNCHENTRY_ID ON PunchEntry (ID)
GO
CREATE TABLE ReportTemplate (
    ID int IDENTITY(1,1) NOT NULL,
    Name nvarchar(50) NOT NULL,
    Description nvarchar(80) NOT NULL,
    TemplateType_DefID int NOT NULL,
    IsActive bit NOT NULL,
    IsDefault bit NOT NULL,
    FileData ntext NULL,
    DefaultFileData ntext NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_REPORTTEMPLATE_ID ON ReportTemplate (ID)
GO
CREATE TABLE Shift (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    LocationID int NULL,
    ShiftCategory_DefID int NULL,
    StartTime datetime NULL,
    Duration int NOT NULL,
    ApplicableDayMask int NOT NULL,
    UnpaidDuration int NOT NULL,
    ShortcutKey nvarchar(10) NULL,
    ForegroundColorValue int NULL,
    BackgroundColorValue int NULL,
    Notes nvarchar(1024) NULL,
    AssociationDateOffset int NOT NULL,
    IsActive bit NOT NULL,
    CustomInfoID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFT_ID ON Shift (ID)
GO
CREATE TABLE ShiftAssignment (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftID int NOT NULL,
    EmployeeID int NOT NULL,
    Date datetime NOT NULL,
    IsOnCall bit NOT NULL,
    AssignmentReason_DefID int NULL,
    IsShiftAdjusted bit NOT NULL,
    AdjustedStartTime datetime NULL,
    AdjustedDuration int NULL,
    AdjustedUnpaidDuration int NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTASSIGNMENT_ID ON ShiftAssignment (ID)
GO
CREATE TABLE ShiftPattern (
    ID int IDENTITY(1,1) NOT NULL,
    Description nvarchar(60) NULL,
    DayCount int NOT NULL,
    PatternCount int NOT NULL,
    Notes nvarchar(1024) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTPATTERN_ID ON ShiftPattern (ID)
GO
CREATE TABLE ShiftPatternEntry (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftPatternID int NOT NULL,
    PatternNumber int NULL,
    DayNumber int NULL,
    ShiftID int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTPATTERNENTRY_ID ON ShiftPatternEntry (ID)
GO
CREATE TABLE ShiftPremiumPolicy (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    IsShiftRate bit NOT NULL,
    ShiftRate money NOT NULL,
    IsHourlyRate bit NOT NULL,
    HourlyRate money NOT NULL,
    IsRateMulitiplier bit NOT NULL,
    RateMultiplier float NOT NULL,
    ApplicableDayMask int NOT NULL,
    ApplicableStartTime datetime NULL,
    ApplicableDuration int NOT NULL,
    IncludeOvertimeExempt bit NOT NULL,
    IncludeInOvertimeCalculation bit NOT NULL,
    IsOnCallShiftRate bit NOT NULL,
    OnCallShiftRate money NOT NULL,
    IsOnCallHourlyRate bit NOT NULL,
    OnCallHourlyRate money NOT NULL,
    IsOnCallRateMulitiplier bit NOT NULL,
    OnCallRateMultiplier float NOT NULL,
    IncludeOnCallInOvertimeCalculation bit NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTPREMIUMPOLICY_ID ON ShiftPremiumPolicy (ID)
GO
CREATE TABLE ShiftPremiumPolicyDate (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftPremiumPolicyID int NOT NULL,
    Date datetime NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTPREMIUMPOLICYDATE_ID ON ShiftPremiumPolicyDate (ID)
GO
CREATE TABLE ShiftPremiumPolicyShift (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftPremiumPolicyID int NOT NULL,
    ShiftID int NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTPREMIUMPOLICYSHIFT_ID ON ShiftPremiumPolicyShift (ID)
GO
CREATE TABLE ShiftRequirement (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftID int NOT NULL,
    Position_DefID int NOT NULL,
    Skill_DefID int NULL,
    AssignmentReason_DefID int NULL,
    Date datetime NOT NULL,
    RequiredCount float NOT NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SHIFTREQUIREMENT_ID ON ShiftRequirement (ID)
GO
CREATE TABLE SoftwareVersionHistory (
    ID int IDENTITY(1,1) NOT NULL,
    Version nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    ReleaseDate datetime NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SOFTWAREVERSIONHISTORY_ID ON SoftwareVersionHistory (ID)
GO
CREATE TABLE SynchronizationLog (
    ID int IDENTITY(1,1) NOT NULL,
    Description nvarchar(60) NULL,
    CPUIdHash nvarchar(128) NULL,
    AutoSynchMinutes int NOT NULL,
    ExternalSourceType_DefID int NULL,
    ExternalOptions ntext NULL,
    LastSynchronized datetime NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SYNCHRONIZATIONLOG_ID ON SynchronizationLog (ID)
GO
CREATE TABLE SynchronizationLogEntry (
    ID int IDENTITY(1,1) NOT NULL,
    SynchronizationLogID int NOT NULL,
    SynchronizationEntityType_DefID int NULL,
    SynchronizationAction_DefID int NULL,
    LocalKey int NOT NULL,
    LocalDescription nvarchar(256) NULL,
    LocalLastUpdatedTicks bigint NOT NULL,
    RemoteKey int NOT NULL,
    RemoteGuid nvarchar(40) NULL,
    RemoteDescription nvarchar(256) NULL,
    RemoteLastUpdatedTicks bigint NOT NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_SYNCHRONIZATIONLOGENTRY_ID ON SynchronizationLogEntry (ID)
GO
CREATE TABLE Task (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    TaskCategory_DefID int NULL,
    WindowStartTime datetime NULL,
    WindowDuration int NOT NULL,
    Duration int NOT NULL,
    AllowMultipleAssignments bit NOT NULL,
    ForegroundColorValue int NULL,
    BackgroundColorValue int NULL,
    Notes nvarchar(1024) NULL,
    IsActive bit NOT NULL,
    CustomInfoID int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TASK_ID ON Task (ID)
GO
CREATE TABLE TaskAssignment (
    ID int IDENTITY(1,1) NOT NULL,
    ShiftAssignmentID int NOT NULL,
    TaskID int NOT NULL,
    StartTime datetime NULL,
    Duration int NOT NULL,
    DateOffset int NULL,
    Notes nvarchar(256) NULL
)
GO
CREATE UNIQUE INDEX PK_TASKASSIGNMENT_ID ON TaskAssignment (ID)
GO
CREATE TABLE TeamRotation (
    ID int IDENTITY(1,1) NOT NULL,
    Description nvarchar(60) NULL,
    ShiftPatternID int NOT NULL,
    WeekStartDay int NOT NULL,
    RotationCount int NOT NULL,
    Notes nvarchar(1024) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TEAMROTATION_ID ON TeamRotation (ID)
GO
CREATE TABLE TeamRotationEntry (
    ID int IDENTITY(1,1) NOT NULL,
    TeamRotationID int NOT NULL,
    Team_DefID int NOT NULL,
    RotationNumber int NULL,
    PatternNumber int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TEAMROTATIONENTRY_ID ON TeamRotationEntry (ID)
GO
CREATE TABLE TimeOffReason (
    ID int IDENTITY(1,1) NOT NULL,
    Code nvarchar(20) NULL,
    Description nvarchar(60) NULL,
    IsPaid bit NULL,
    AllDayDuration int NULL,
    ForegroundColorValue int NULL,
    BackgroundColorValue int NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TIMEOFFREASON_ID ON TimeOffReason (ID)
GO
CREATE TABLE TimeOffRequest (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    StatusValue int NOT NULL,
    Date datetime NOT NULL,
    StartTime datetime NULL,
    TimeOffReasonID int NOT NULL,
    Duration int NOT NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TIMEOFFREQUEST_ID ON TimeOffRequest (ID)
GO
CREATE TABLE TimeOffSchedule (
    ID int IDENTITY(1,1) NOT NULL,
    EmployeeID int NOT NULL,
    Date datetime NOT NULL,
    StartTime datetime NULL,
    TimeOffReasonID int NOT NULL,
    Duration int NOT NULL,
    Notes nvarchar(256) NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TIMEOFFSCHEDULE_ID ON TimeOffSchedule (ID)
GO
CREATE TABLE ToDo (
    ID int IDENTITY(1,1) NOT NULL,
    ToDoType_DefID int NULL,
    ToDoStatus_DefID int NULL,
    EmployeeID int NULL,
    Description nvarchar(60) NULL,
    Notes nvarchar(1024) NULL,
    DateDue datetime NULL,
    IsActive bit NOT NULL,
    DateCompleted datetime NULL,
    DateCreated datetime NOT NULL,
    LastUpdated datetime NULL
)
GO
CREATE UNIQUE INDEX PK_TODO_ID ON ToDo (ID)
GO
INSERT INTO SoftwareVersionHistory (Version, DateCreated) VALUES ('5', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('Position', 'U', 'Position', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('Team', 'U', 'Team', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('Gender', 'U', 'Gender', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('Skill', 'U', 'Skill', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('AssignmentReason', 'U', 'Assignment Reason', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('CommunicationType', 'U', 'Communication Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('PunchReason', 'U', 'Punch Reason', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('ShiftCategory', 'U', 'Shift Category', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('TaskCategory', 'U', 'Task Category', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('FilterType', 'U', 'Filter Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('TemplateType', 'U', 'Template Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('ToDoType', 'U', 'To Do Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('ToDoStatus', 'U', 'To Do Status', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('SynchronizationAction', 'U', 'Synchronization Action', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('SynchronizationEntityType', 'U', 'Synchronization Entity Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('ExternalSourceType', 'U', 'External Source Type', '2020-01-01 00:00:00.000')
GO
INSERT INTO DefinitionCategory (Category, CategoryType, Description, DateCreated) VALUES ('EmailScheduleTemplate', 'U', 'Email Schedule Template', '2020-01-01 00:00:00.000')
GO
