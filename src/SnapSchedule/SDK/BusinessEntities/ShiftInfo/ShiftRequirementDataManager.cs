using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
    public class ShiftRequirementDataManager : BaseDataManager
    {
        #region Public Methods

        /// <summary>
        /// Class constructor.
        /// </summary>
        internal ShiftRequirementDataManager()
            : base()
        {
        }

        /// <summary>
        /// Reads ShiftRequirements from the database based on the specified parameters.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>The ShiftRequirements.</returns>
        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate)
        {
            return ReadShiftRequirements(startDate, endDate, null, 0);
        }

        /// <summary>
        /// Reads ShiftRequirements from the database based on the specified parameters.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="shiftDictionary">Dictionary of shifts.</param>
        /// <returns>The ShiftRequirements.</returns>
        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate, Dictionary<int, Shift> shiftDictionary)
        {
            return ReadShiftRequirements(startDate, endDate, shiftDictionary, 0);
        }

        /// <summary>
        /// Reads ShiftRequirements from the database based on the specified parameters.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="shiftDictionary">Dictionary of shifts.</param>
        /// <param name="shiftID">The shift ID.</param>
        /// <returns>The ShiftRequirements.</returns>
        public List<ShiftRequirement> ReadShiftRequirements(DateTime startDate, DateTime endDate,
            Dictionary<int, Shift> shiftDictionary, int shiftID)
        {
            // The connection is disposed when the block ends, so the returned entities must not
            // rely on it staying open.
            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
                List<ShiftRequirement> shiftRequirementList = new List<ShiftRequirement>();

                // Both date bounds are inclusive; rows dated exactly startDate or endDate are
                // returned.
                string sqlQuery = @"SELECT ShiftRequirement.* FROM ShiftRequirement WHERE ShiftRequirement.Date >= @startDate AND ShiftRequirement.Date <= @endDate " ;
				// A shiftID of 0 means no shift filter, so 0 can never be used to select a real
				// shift with that ID.
				if( shiftID != 0 )
                {
                    sqlQuery +="AND ShiftRequirement.ShiftID = @shiftID " ;
                }
                
                CommandWrapper selectCommand = Sql.CreateCommand( sqlQuery , connectionWrapper );
                Sql.SetParameter( selectCommand , "@startDate" , Schema.ShiftRequirement.Date , startDate );
                Sql.SetParameter( selectCommand , "@endDate" , Schema.ShiftRequirement.Date , endDate );

				// This parameter is only added when the clause above was appended, keeping the SQL
				// text and parameter set in step.
				if ( shiftID != 0 )
                {
					Sql.SetParameter( selectCommand , "@shiftID" , Schema.ShiftRequirement.ShiftID, shiftID );
				}
                DataTable dataTable = Sql.GetSingleTable( Sql.ExecuteDataSet( selectCommand ) );
                foreach ( DataRow dataRow in dataTable.Rows )
                {
					ShiftRequirement shiftRequirement = new ShiftRequirement();
					ShiftRequirementPersistence.Instance.Populate( shiftRequirement, connectionWrapper, dataRow );
					// Shifts found in the dictionary replace the loaded one so that requirements
					// share the caller's Shift instances; IDs not in the dictionary keep the shift
					// that Populate set.
					if ( shiftDictionary != null && shiftDictionary.ContainsKey( shiftRequirement.Shift.ID ) )
					{
						shiftRequirement.Shift = shiftDictionary[shiftRequirement.Shift.ID];
					}
					// Populating sets properties, which marks the entity dirty; a freshly read row
					// is reset to clean here.
					shiftRequirement.IsDirty = false;
					shiftRequirementList.Add(shiftRequirement);
                }

                return shiftRequirementList;
            }
        }

		/// <summary>
		/// Reads a ShiftRequirement from the database based on the specified parameters.
		/// </summary>
		/// <param name="shiftRequirementID">The ID of the ShiftRequirement.</param>
		/// <returns>The ShiftRequirement.</returns>
		public ShiftRequirement ReadShiftRequirement(int shiftRequirementID)
		{
            ShiftRequirement shiftRequirement = null;

            using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
            {
				shiftRequirement = ShiftRequirementPersistence.Instance.Read(connectionWrapper, shiftRequirementID);
			}
			return shiftRequirement;
		}

		/// <summary>
		/// Save the ShiftRequirement.
		/// </summary>
		/// <param name="shiftRequirement">The ShiftRequirement to save.</param>
		/// <returns>True if the save was successful.</returns>
        public bool SaveShiftRequirement(ShiftRequirement shiftRequirement)
        {
            // Starts true so the AND below reports only the persistence result.
            bool result = true;

            ArgumentValidation.CheckNull( shiftRequirement, "ShiftRequirement" );

            // The transaction scope is opened before the connection so the save runs inside it;
            // leaving the scope without Complete discards the save.
            using ( TransactionWrapper transactionWrapper = Sql.GetTransaction())
            {
                using (ConnectionWrapper connectionWrapper = Sql.GetConnection())
                {
					result &= ShiftRequirementPersistence.Instance.Save(connectionWrapper, shiftRequirement);
                }

                // Only a successful save commits; a false result returns false with nothing
                // committed.
                if (result)
                {
					transactionWrapper.Complete();
                }
            }
            return result;
        }
      #endregion
    }
}
