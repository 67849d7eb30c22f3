/*
 * Validates punch records against shift assignments and pairs the two. A punch is matched to a
 * non-on-call assignment with the same date, shift and employee whose start time is nearest the
 * punch's snapshot start. GeneratePunchShiftAssignmentList builds the pairing list that the
 * Validate overloads check, either for a punch-out lacking a punch-in or for one entry's time
 * against twelve-hour and configurable windows. Results become localized long or short text, and
 * flag images take their color from the schedule validation options in the business information
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;


namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
    public class PunchBusinessRule : BaseBusinessRule
    {
        /// <summary>
        /// Warning values mark a punch outside the configured window that the user may still
        /// accept; the twelve-hour values mark a punch outside the wider hard window.
        /// </summary>
        public enum Validation
        {
            OK,
            NoMatchingShiftAssignment,
            ContainsPunchOutWithoutPunchIn,
            PunchInOutsideTwelveHourWindow,
            PunchOutOutsideTwelveHourWindow,
            WarningPunchInOutsideAllowableWindow,
            WarningPunchOutOutsideAllowableWindow
        }

        /// <summary>
        /// Source of ScheduleValidationOptions, read for enabled flags and flag colors.
        /// </summary>
        private BusinessInformation businessInformation;


        public PunchBusinessRule( BusinessInformation businessInformation )
        {
            this.businessInformation = businessInformation;
        }

        /// <summary>
        /// Checks only that a punch holding a punch-out entry also holds a punch-in entry; a null
        /// punch, or one without a punch-out, yields OK. Times and the assignment are not examined
        /// here.
        /// </summary>
        public Validation Validate( PunchShiftAssignment punchShiftAssignment )
        {
            Validation result = Validation.OK;

            if ( punchShiftAssignment.Punch != null && punchShiftAssignment.Punch.FindPunchEntry( PunchEntry.Type.PunchOut ) != null )
            {
                if ( punchShiftAssignment.Punch.FindPunchEntry( PunchEntry.Type.PunchIn ) == null )
                {
                    result = Validation.ContainsPunchOutWithoutPunchIn;
                }
            }

            return result;
        }

        public Validation Validate( PunchShiftAssignment punchShiftAssignment, PortalInformation portalInformation, PunchEntry punchEntry )
        {
            // Each entry type has a hard window from twelve hours before shift start to twelve
            // hours after shift end, tested first so it takes precedence over the allowable
            // window. Example: shift 09:00–17:00 with MaxEarlyPunchInDuration 15 and
            // MaxLatePunchInDuration 10 gives a punch-in window of 08:45–09:10; a punch-in at
            // 08:30 returns the punch-in warning, while one thirteen hours before 09:00 returns
            // PunchInOutsideTwelveHourWindow.
            if ( punchEntry.PunchType == PunchEntry.Type.PunchIn )
            {
                DateRange twelveHourWindow =
                    new DateRange( punchShiftAssignment.StartDateTime.AddHours( -12 ), punchShiftAssignment.EndDateTime.AddHours( 12 ) );
                // Portal durations are minutes; the early one is negated to move the window start
                // before the shift start.
                DateRange allowablePunchInWindow =
                    new DateRange( punchShiftAssignment.StartDateTime.AddMinutes( portalInformation.MaxEarlyPunchInDuration * -1 ), punchShiftAssignment.StartDateTime.AddMinutes( portalInformation.MaxLatePunchInDuration ) );

                if ( !twelveHourWindow.Contains( punchEntry.PunchDate ) )
                {
                    return PunchBusinessRule.Validation.PunchInOutsideTwelveHourWindow;
                }
                else if ( !allowablePunchInWindow.Contains( punchEntry.PunchDate ) )
                {
                    return PunchBusinessRule.Validation.WarningPunchInOutsideAllowableWindow;
                }
            }
            else if ( punchEntry.PunchType == PunchEntry.Type.PunchOut )
            {
                DateRange twelveHourWindow =
                    new DateRange( punchShiftAssignment.StartDateTime.AddHours( -12 ), punchShiftAssignment.EndDateTime.AddHours( 12 ) );
                DateRange allowablePunchOutWindow =
                    new DateRange( punchShiftAssignment.EndDateTime.AddMinutes( portalInformation.MaxEarlyPunchOutDuration * -1 ), punchShiftAssignment.EndDateTime.AddMinutes( portalInformation.MaxLatePunchOutDuration ) );

                if ( !twelveHourWindow.Contains( punchEntry.PunchDate ) )
                {
                    return PunchBusinessRule.Validation.PunchOutOutsideTwelveHourWindow;
                }
                else if ( !allowablePunchOutWindow.Contains( punchEntry.PunchDate ) )
                {
                    return PunchBusinessRule.Validation.WarningPunchOutOutsideAllowableWindow;
                }
            }

            // Entries of any other type, or inside both windows, are OK.
            return PunchBusinessRule.Validation.OK;
        }

        public string ValidationToString( Validation validation )
        {
            string result = string.Empty;

            // Maps each value to a full localized sentence; the two warning texts are phrased as
            // questions for a confirmation prompt.
            switch ( validation )
            {
                case Validation.NoMatchingShiftAssignment:
                    result = Localizer.Localize( "This punch record has no associated shift assignment." );
                    break;
                case Validation.ContainsPunchOutWithoutPunchIn:
                    result = Localizer.Localize( "This punch record contains a punch out, but no punch in was found." );
                    break;
                case Validation.PunchInOutsideTwelveHourWindow:
                    result = Localizer.Localize( "This punch record is outside the maximum twelve-hour punch-in window." );
                    break;
                case Validation.PunchOutOutsideTwelveHourWindow:
                    result = Localizer.Localize( "This punch record is outside the maximum twelve-hour punch-out window." );
                    break;
                case Validation.WarningPunchInOutsideAllowableWindow:
                    result = Localizer.Localize( "This punch record is outside the allowable punch-in window.  Would you like to proceed anyway?" );
                    break;
                case Validation.WarningPunchOutOutsideAllowableWindow:
                    result = Localizer.Localize( "This punch record is outside the allowable punch-out window.  Would you like to proceed anyway?" );
                    break;
                case Validation.OK:
                    result = Localizer.Localize( "OK" );
                    break;
                // For an unlisted value UnexpectedEnum is called and, if it returns, a fixed
                // unlocalized message is used.
                default:
                    ArgumentValidation.UnexpectedEnum( typeof( Validation ), validation );
                    result = "Internal logic error.";
                    break;
            }

            return result;
        }

        public string ValidationToShortString( Validation validation )
        {
            string result = string.Empty;

            switch ( validation )
            {
                case Validation.NoMatchingShiftAssignment:
                    result = Localizer.Localize( "No shift assignment found" );
                    break;
                case Validation.ContainsPunchOutWithoutPunchIn:
                    result = Localizer.Localize( "No punch in found" );
                    break;
                case Validation.PunchInOutsideTwelveHourWindow:
                    result = Localizer.Localize( "Outside twelve-hour punch-in window" );
                    break;
                case Validation.PunchOutOutsideTwelveHourWindow:
                    result = Localizer.Localize( "Outside twelve-hour punch-out window" );
                    break;
                case Validation.WarningPunchInOutsideAllowableWindow:
                    result = Localizer.Localize( "Outside punch-in window" );
                    break;
                case Validation.WarningPunchOutOutsideAllowableWindow:
                    result = Localizer.Localize( "Outside punch-out window" );
                    break;
                case Validation.OK:
                    result = Localizer.Localize( "OK" );
                    break;
                // Same fallback as ValidationToString.
                default:
                    ArgumentValidation.UnexpectedEnum( typeof( Validation ), validation );
                    result = "Internal logic error.";
                    break;
            }

            return result;
        }

        public string PunchTypeToString( PunchEntry.Type punchType )
        {
            string result = string.Empty;

            // Unlisted punch types fall through and return an empty string.
            switch ( punchType )
            {
                case PunchEntry.Type.None:
                    result = Localizer.Localize( "None" );
                    break;
                case PunchEntry.Type.PunchIn:
                    result = Localizer.Localize( "Punch In" );
                    break;
                case PunchEntry.Type.PunchOut:
                    result = Localizer.Localize( "Punch Out" );
                    break;
            }

            return result;
        }

        /// <summary>
        /// Pairs punches with assignments greedily in punch order: each punch takes the nearest
        /// matching assignment still unmatched, so an assignment is paired at most once and earlier
        /// punches win contested ones. Punches without a match are still returned, with no
        /// assignment. The result lists all punches first, then one entry per leftover non-on-call
        /// assignment without a punch.
        /// </summary>
        public List<PunchShiftAssignment> GeneratePunchShiftAssignmentList
            ( List<ShiftAssignment> masterShiftAssignments, List<Punch> masterPunches )
        {
            List<PunchShiftAssignment> result = new List<PunchShiftAssignment>();
            List<ShiftAssignment> unmatchedShiftAssignments = new List<ShiftAssignment>();
            List<Punch> unmatchedPunches = new List<Punch>();

            // Copies keep the caller's lists unchanged while matched assignments are removed
            // below.
            unmatchedShiftAssignments.AddRange( masterShiftAssignments );
            unmatchedPunches.AddRange( masterPunches );

            foreach ( Punch punch in unmatchedPunches )
            {
                PunchShiftAssignment punchShiftAssignment = new PunchShiftAssignment();

                punchShiftAssignment.Punch = punch;

                ShiftAssignment correspondingShiftAssignment = FindCorrespondingShiftAssignment( unmatchedShiftAssignments, punch );

                if ( correspondingShiftAssignment != null )
                {
                    punchShiftAssignment.ShiftAssignment = correspondingShiftAssignment;
                    // Removing the match keeps a later punch from claiming the same assignment.
                    unmatchedShiftAssignments.Remove( correspondingShiftAssignment );
                }

                result.Add( punchShiftAssignment );
            }

            foreach ( ShiftAssignment shiftAssignment in unmatchedShiftAssignments )
            {
                // Unmatched on-call assignments are left out, and matching skips on-call
                // assignments, so none appear in the result.
                if ( !shiftAssignment.IsOnCall )
                {
                    PunchShiftAssignment punchShiftAssignment = new PunchShiftAssignment();
                    punchShiftAssignment.ShiftAssignment = shiftAssignment;
                    result.Add( punchShiftAssignment );
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the assignment by ID and the punches for its date, employee and shift, then
        /// resolves its shift and employee from the master dictionaries. With no punch, a new one
        /// is built from the assignment and is not saved here. With one punch, that punch is
        /// returned. With several, the nearest by start time is returned, which can be null.
        /// </summary>
        public Punch FindOrCreateCorrespondingPunch( Session session, int shiftAssignmentID )
        {
            Dictionary<int, Employee> masterEmployees = session.EmployeeDataManager.ReadEmployeeDictionary();
            Dictionary<int, Shift> masterShifts = session.ShiftDataManager.ReadShiftDictionary();
            ShiftAssignment shiftAssignment = session.ShiftAssignmentDataManager.ReadShiftAssignment( shiftAssignmentID );

            List<Punch> punches = session.PunchDataManager.ReadPunches( shiftAssignment.Date, shiftAssignment.Date,
                shiftAssignment.Employee.ID, shiftAssignment.Shift.ID, masterShifts, masterEmployees );
            
            // This runs after ReadPunches, which used the IDs originally on the assignment.
            // Missing IDs are replaced by blank objects.
            shiftAssignment.Shift = masterShifts.ContainsKey( shiftAssignment.Shift.ID ) ? masterShifts[ shiftAssignment.Shift.ID ] : new Shift();
            shiftAssignment.Employee = masterEmployees.ContainsKey( shiftAssignment.Employee.ID ) ? masterEmployees[ shiftAssignment.Employee.ID ] : new Employee();

            Punch punch = null;

            if ( punches.Count == 0 )
            {
                punch = new Punch();

                // Snapshots the assignment's date, start and duration so the punch can later be
                // matched back to it by FindCorrespondingShiftAssignment.
                punch.SnapshotAssignmentDate = shiftAssignment.Date;
                punch.SnapshotAssignmentStartTime = shiftAssignment.StartTime;
                punch.SnapshotAssignmentDuration = shiftAssignment.Duration;

                punch.Employee = shiftAssignment.Employee;
                punch.Shift = shiftAssignment.Shift;
            }
            else if ( punches.Count == 1 )
            {
                punch = punches[ 0 ];
            }
            else
            {
                punch = FindCorrespondingPunch( punches, shiftAssignment );   // Uncommon - means more than 1 punch exists
            }

            return punch;
        }

        /// <summary>
        /// Returns null for an on-call assignment or when no punch matches date, shift and
        /// employee. Among matches, the smallest absolute start-time gap in whole minutes wins, and
        /// the strict less-than keeps the first in list order on ties. For example, starts at 08:45
        /// and 09:20 against 09:00 give 15 and 20, so the 08:45 punch is chosen.
        /// </summary>
        public Punch FindCorrespondingPunch( List<Punch> punches, ShiftAssignment shiftAssignment )
        {
            Punch punch = null;

            if ( !shiftAssignment.IsOnCall )    // On Call logic is not yet defined.
            {
                int minTimeDifference = int.MaxValue;

                foreach ( Punch item in punches )
                {
                    // TotalMinutes is truncated toward zero before Math.Abs, so a 90-second gap
                    // counts as 1.
                    int currentTimeDifference = Math.Abs( (int)item.SnapshotAssignmentStartTime.Subtract( shiftAssignment.StartTime ).TotalMinutes );

                    if ( item.SnapshotAssignmentDate == shiftAssignment.Date &&
                        item.Shift.ID == shiftAssignment.Shift.ID &&
                        item.Employee.ID == shiftAssignment.Employee.ID && 
                        currentTimeDifference < minTimeDifference )
                    {
                        minTimeDifference = currentTimeDifference;
                        punch = item;
                    }
                }
            }

            return punch;
        }

        /// <summary>
        /// Reads the assignments on the punch's snapshot date for its employee, then picks among
        /// them with the list overload.
        /// </summary>
        public ShiftAssignment FindCorrespondingShiftAssignment( Session session, Punch punch )
        {
            Dictionary<int, Shift> masterShifts = session.ShiftDataManager.ReadShiftDictionary();
            Dictionary<int, Employee> masterEmployees = session.EmployeeDataManager.ReadEmployeeDictionary();
            List<ShiftAssignment> shiftAssignments = session.ShiftAssignmentDataManager.ReadShiftAssignments( punch.SnapshotAssignmentDate, punch.SnapshotAssignmentDate,
                punch.Employee.ID, 0, masterShifts, masterEmployees, null );   

            return FindCorrespondingShiftAssignment( shiftAssignments, punch );
        }

        /// <summary>
        /// Mirrors FindCorrespondingPunch: on-call assignments are skipped, the rest must match
        /// date, shift and employee, and the nearest start time wins, with ties going to the
        /// earliest in the list. Returns null when nothing matches.
        /// </summary>
        public ShiftAssignment FindCorrespondingShiftAssignment( List<ShiftAssignment> shiftAssignments, Punch punch )
        {
            ShiftAssignment shiftAssignment = null;
            int minTimeDifference = int.MaxValue;

            foreach ( ShiftAssignment item in shiftAssignments )
            {
                if ( !item.IsOnCall )    // On Call logic is not yet defined.
                {
                    int currentTimeDifference = Math.Abs( (int)item.StartTime.Subtract( punch.SnapshotAssignmentStartTime ).TotalMinutes );

                    if ( item.Date == punch.SnapshotAssignmentDate &&
                        item.Shift.ID == punch.Shift.ID &&
                        item.Employee.ID == punch.Employee.ID &&
                        currentTimeDifference < minTimeDifference )
                    {
                        minTimeDifference = currentTimeDifference;
                        shiftAssignment = item;
                    }
                }
            }

            return shiftAssignment;
        }

        /// <summary>
        /// Considers every punch, since a null assignment list turns filtering off.
        /// </summary>
        public PunchEntry FindLastPunchEntry( List<Punch> punches )
        {
            return FindLastPunchEntry( punches, null );
        }

        /// <summary>
        /// A punch's entries are included when any assignment shares its shift ID and date;
        /// employee is not compared. Included entries are sorted with
        /// PunchEntry.ComparePunchDateTime and the last is returned, or null when there are none.
        /// </summary>
        public PunchEntry FindLastPunchEntry( List<Punch> punches, List<ShiftAssignment> shiftAssignments )
        {
            List<PunchEntry> punchEntries = new List<PunchEntry>();

            foreach ( Punch punch in punches )
            {
                bool matchesFoundShiftAssignment = false;

                if ( shiftAssignments != null )
                {
                    foreach ( ShiftAssignment shiftAssignment in shiftAssignments )
                    {
                        // The OR means one matching assignment is enough; an empty assignment list
                        // includes no punch.
                        matchesFoundShiftAssignment |=
                            punch.Shift.ID == shiftAssignment.Shift.ID && punch.SnapshotAssignmentDate == shiftAssignment.Date;
                    }
                }
                else
                {
                    matchesFoundShiftAssignment = true;
                }
                
                if ( matchesFoundShiftAssignment )
                {
                    punchEntries.AddRange( punch.PunchEntries );
                }
            }

            punchEntries.Sort( PunchEntry.ComparePunchDateTime );

            if ( punchEntries.Count > 0 )
            {
                return punchEntries[ punchEntries.Count - 1 ];
            }

            return null;
        }

        /// <summary>
        /// Only an explicit true from GetIsEnabled enables the test; otherwise performAllTests
        /// decides, so passing true forces every test on.
        /// </summary>
        private bool GetValidationIsEnabled( Validation validation, bool performAllTests )
        {
            ScheduleValidationOptions.ValidationTest validationTest = ValidationToValidationTest( validation );

            return businessInformation.ScheduleValidationOptions.GetIsEnabled(validationTest) == true
                ? true
                : performAllTests;
        }

        /// <summary>
        /// The color comes from the options for the mapped test and is passed as ARGB; a value of 0
        /// is drawn black by BusinessRuleHelper.
        /// </summary>
        public System.Drawing.Image CreateFlagImage( Validation validation, System.Drawing.Size size )
        {
            ScheduleValidationOptions.ValidationTest validationTest = ValidationToValidationTest( validation );

            return BusinessRuleHelper.CreateFlagImage( size, businessInformation.ScheduleValidationOptions.GetColor( validationTest ).ToArgb() );
        }

        /// <summary>
        /// Only NoMatchingShiftAssignment has a mapped test; any other value triggers
        /// UnexpectedEnum and, if that returns, yields ValidationTest.None.
        /// </summary>
        private ScheduleValidationOptions.ValidationTest ValidationToValidationTest( Validation validation )
        {
            ScheduleValidationOptions.ValidationTest validationTest = ScheduleValidationOptions.ValidationTest.None;

            switch ( validation )
            {
                case Validation.NoMatchingShiftAssignment:
                    validationTest = ScheduleValidationOptions.ValidationTest.PunchWithNoShiftAssignment;
                    break;
                default:
                    ArgumentValidation.UnexpectedEnum( typeof( Validation ), validation );
                    break;
            }

            return validationTest;
        }
    }
}
