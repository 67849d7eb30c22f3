/*
 * Maps ShiftAssignmentSummary entities to and from rows of the ShiftAssignmentSummary view. Read
 * runs a parameterized select by ID, takes the single resulting row and hands it to Populate,
 * which copies the row's columns onto the entity and loads its definition through a separate read
 * on the same connection. CreateDataset goes the other way. It builds an in-memory table with the
 * same six view columns and adds one row per entity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema.View;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	/// <summary>
	/// Handles the persistence of ShiftAssignmentSummary entities
	/// </summary>
	internal static class ShiftAssignmentSummaryPersistence
	{
		#region Read
		internal static ShiftAssignmentSummary Read(ConnectionWrapper connection, int id)
		{
			ShiftAssignmentSummary entity = null;

			// Create the command object which will read in the record
			String commandText = "SELECT * FROM [ShiftAssignmentSummary] WHERE ID = @id";
			CommandWrapper command = Sql.CreateCommand(commandText, connection);
			Sql.SetParameter(command, "@id", TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ID, id);

			// Execute the command and get the data set containing the record[s]
			DataSet dataSet = Sql.ExecuteDataSet(command);
			DataRow row = Sql.GetSingleRow(dataSet);
			// An entity is returned even when no row matches. It then keeps whatever its
			// parameterless constructor set, so callers never get null on a miss.
			entity = new ShiftAssignmentSummary();
			if (row != null)
			{
				ShiftAssignmentSummaryPersistence.Populate(entity, connection, row);
			}
			return entity;
		}
		#endregion

		#region Populate
		internal static void Populate(ShiftAssignmentSummary entity,
				ConnectionWrapper connection, DataRow row)
		{
			// Check that all parameters passed are valid
			ArgumentValidation.CheckNull(row, "row");

			entity.Date = Sql.ReadDateTime(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Date);
			// Only the shift ID from the row is passed to the Shift constructor; no other shift
			// columns are read here.
			entity.Shift = new Shift(Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ShiftID));
			entity.ID = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ID);
			// Every populated row leads to a further DefinitionPersistence read on the same
			// connection, so callers that populate many rows pay for one extra lookup each.
			entity.Definition = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Definition_DefID));
			entity.TotalCount = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalCount);
			entity.TotalDuration = Sql.ReadInt(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalDuration);

			// Set after all assignments above, so a freshly loaded entity reports no pending
			// changes.
			entity.IsDirty = false;
		}
		#endregion

		#region Create Dataset
		internal static DataSet CreateDataset(
				List<ShiftAssignmentSummary> entities)
		{
			DataSet dataSet = new DataSet();
			DataTable table = new DataTable("Table");

			// Add in all the columns of the summary view
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Date);
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ShiftID);
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ID);
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Definition_DefID);
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalCount);
			Sql.AddColumn(table, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalDuration);

			foreach (ShiftAssignmentSummary entity in entities)
			{
				DataRow row = table.NewRow();

				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Date, entity.Date);
				// Shift and Definition must be non-null on every entity, since their IDs are
				// written directly; an empty list yields a table with columns and no rows.
				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ShiftID, entity.Shift.ID);
				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.ID, entity.ID);
				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.Definition_DefID, entity.Definition.ID);
				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalCount, entity.TotalCount);
				Sql.Write(row, TORSATRA.SnapSchedule.SDK.Schema.View.ShiftAssignmentSummary.TotalDuration, entity.TotalDuration);
				table.Rows.Add(row);
			}

			dataSet.Tables.Add(table);
			return dataSet;
		}
		#endregion
	}
}
