/*
 * Reads and saves locations. Each call opens its own connection from Sql and hands the work to
 * LocationPersistence.Instance. The lookup by code first queries for the matching ID and then
 * reuses the ID-based read. Saving runs the persistence call inside a transaction that is opened
 * before the connection.
 */
using System.Collections.Generic;
using System.Data;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK.Schema;

using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    public class LocationDataManager : BaseDataManager
    {
        internal LocationDataManager()
        {
        }        

        /// <summary>
        /// reads and returns all locations
        /// </summary>
        public List<Location> ReadLocations()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<Location> locations = LocationPersistence.Instance.ReadAll(connection);
                return locations;
            }
        }

        public Location ReadLocation(int locationID)
        {
            Location location = null;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                location = LocationPersistence.Instance.Read(connection, locationID);
            }

            return location;
        }

        public Location ReadLocation(string code)
        {
            // Stays 0 when no Location row has the given code, so the final call then reads with
            // ID 0.
            int locationID = 0;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                string sql = "SELECT ID FROM Location WHERE Code = @code";
                CommandWrapper command = Sql.CreateCommand(sql, connection);
                Sql.SetParameter(command, "@code", Schema.Location.Code, code);

                // Only the first row's ID is used; if several rows share a code, the one returned
                // first wins.
                DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
                if (table.Rows.Count > 0)
                {
                    locationID = Sql.ReadInt(table.Rows[0], Schema.Location.ID);
                }
            }

            // Called after the using block has closed the query connection, so the ID-based read
            // opens a second connection of its own.
            return this.ReadLocation(locationID);
        }

        public bool SaveLocation(Location location)
        {
            bool ret = true;

            TORSATRA.Framework.SDK.ArgumentValidation.CheckNull(location, "Location");

            // The transaction wraps the connection so that the save runs inside it; swapping the
            // two usings would open the connection outside the transaction.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    ret &= LocationPersistence.Instance.Save(connection, location);
                }

                // Complete is called only when Save returns true; otherwise the transaction is
                // disposed without it.
                if (ret) transaction.Complete();
            }

            return ret;
        }
    }
}
