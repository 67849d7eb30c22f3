using System.Collections.Generic;
using TORSATRA.SqlDriver.SDK;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    /// <summary>
    /// Implements a data manager for shifts that can read, query and save data.
    /// </summary>
    public class ShiftDataManager : BaseDataManager
    {
        /// <summary>
        /// Only code inside this assembly can create managers.
        /// </summary>
        internal ShiftDataManager()
        { }

        #region Public Methods

        /// <summary>
        /// Read all shifts from this instance.
        /// </summary>
        public List<Shift> ReadShifts()
        {
            // Each shift's Location is replaced by the full location record. That costs one extra
            // read per shift on the same connection, and ReadAll must leave Location non-null.
            List<Shift> shifts = null;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                shifts = ShiftPersistence.Instance.ReadAll(connection);
                foreach (Shift shift in shifts)
                {
                    shift.Location = BusinessInfo.LocationPersistence.Instance.Read(connection, shift.Location.ID);
                    // Setting Location marks the shift changed, so a freshly read shift is cleared here.
                    shift.IsDirty = false;
                }
            }
            return shifts;
        }

        /// <summary>
        /// Read all shifts from this instance into a dictionary.
        /// </summary>
        public Dictionary<int, Shift> ReadShiftDictionary()
        {
            Dictionary<int, Shift> result = new Dictionary<int, Shift>();

            List<Shift> shifts = ReadShifts();

            foreach (Shift shift in shifts)
                result.Add(shift.ID, shift);

            return result;
        }

        /// <summary>
        /// Read a shift given a valid shiftID.
        /// </summary>
        public Shift ReadShift(int shiftID)
        {
            Shift shift = null;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                shift = ShiftPersistence.Instance.Read(connection, shiftID);
                // Location is loaded on the same connection before it is disposed.
                shift.Location = BusinessInfo.LocationPersistence.Instance.Read(connection, shift.Location.ID);
                shift.IsDirty = false;
            }
            return shift;
        }

        /// <summary>
        /// Read a shift given a valid shift code.  
        /// The code of a shift is merely a variable length string.
        /// Valid velues might be "AM7", "PM4", "NIGHT".
        /// </summary>
        public Shift ReadShift(string code)
        {
            // Stays 0 when no shift has this code, and 0 is then passed to ReadShift. If several
            // shifts share a code, the first row returned wins.
            int shiftID = 0;

            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                const string cmdText = "SELECT ID FROM Shift WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(cmdText, connection);
                Sql.SetParameter(command, "@code", Schema.Shift.Code, code);
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

                if (table.Rows.Count > 0)
                {
                    shiftID = Sql.ReadInt(table.Rows[0], Schema.Shift.ID);
                }
            }

            // Opens a second connection after the first has been disposed.
            return ReadShift(shiftID);
        }

        /// <summary>
        /// Save the given shift.
        /// </summary>
        public bool SaveShift(Shift shift)
        {
            bool ok = true;

            // Throws before any transaction or connection is opened.
            ArgumentValidation.CheckNull(shift, "Shift");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    ok &= ShiftPersistence.Instance.Save(connection, shift);
                }
                
                // The transaction is completed only when the save reported success.
                if (ok)
                    transaction.Complete();
            }

            return ok;
        }

        #endregion
    }
}
