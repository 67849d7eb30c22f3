/*
 * Loads and saves time-off records through one updateable resultset over the TimeOffSchedule
 * table, with one instance per thread. UseDictionary is false, so every cache branch is skipped.
 * Read seeks one record by ID, and ReadAll scans the whole resultset on every call, building fresh
 * entities each time. Save routes each entity to Delete, Create or Update, which work on the
 * shared resultset directly. On read, each entity's Employee and TimeOffReason are built from the
 * stored ID columns. On save, their IDs are written back to those columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo
{
	internal class TimeOffSchedulePersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Opened lazily by GetResultset and shared by all reads and writes of this instance. Each
		/// SeekRecord, ReadFirst or ReadNext moves the cursor that the next operation starts from.
		/// </summary>
		private ResultsetWrapper resultset;
		/// <summary>
		/// Only GetDictionary assigns this field, and no path calls GetDictionary while
		/// UseDictionary is false.
		/// </summary>
		private Dictionary<int, TimeOffSchedule> dictionary;

		/// <summary>
		/// Each thread gets its own instance, and with it its own resultset.
		/// </summary>
		[ThreadStatic]
		private static TimeOffSchedulePersistence instance;
		public static TimeOffSchedulePersistence Instance
		{
			get
			{
				if ( instance == null )
					instance = new TimeOffSchedulePersistence();
				return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance; the next Instance access on that thread opens
		/// a new resultset on first use.
		/// </summary>
		public static void KillInstance()
		{
			if ( instance != null )
				instance = null;
		}

		/// <summary>
		/// The connection is used only when a resultset is first opened or reopened after closing;
		/// while one is open it is returned as is, whatever connection is passed. A closed one is
		/// disposed before the new one replaces it.
		/// </summary>
		private ResultsetWrapper GetResultset( 
			ConnectionWrapper connection ) 
		{
			if ( resultset == null || resultset.IsClosed )
			{
				if ( resultset != null )
					resultset.Dispose();

				resultset = Sql.CreateUpdateableResultset(
					connection, Schema.TimeOffSchedule.ID,
					Schema.TimeOffSchedule.EmployeeID,
					Schema.TimeOffSchedule.Date,
					Schema.TimeOffSchedule.StartTime,
					Schema.TimeOffSchedule.TimeOffReasonID,
					Schema.TimeOffSchedule.Duration,
					Schema.TimeOffSchedule.Notes,
					Schema.TimeOffSchedule.DateCreated,
					Schema.TimeOffSchedule.LastUpdated
					);
			}
			return resultset;
		}

		/// <summary>
		/// Read, ReadAll, Create, Update and Delete all branch on this flag, so changing it moves
		/// them all onto the cached path through GetDictionary.
		/// </summary>
		private bool UseDictionary { get { return false; } }

		/// <summary>
		/// With the flag false, this begins by calling ArgumentValidation.Fail; every caller in
		/// this class guards the call with UseDictionary.
		/// </summary>
		private Dictionary<int, TimeOffSchedule> GetDictionary( 
			ConnectionWrapper connection ) 
		{
			if ( !this.UseDictionary )
				ArgumentValidation.Fail( "Flag this.UseDictionary is set to false yet the GetDictionary method was called." );

			if ( resultset == null || resultset.IsClosed || dictionary == null )
			{
				dictionary = new Dictionary<int,TimeOffSchedule>();
				ResultsetWrapper resultset = GetResultset( connection );
				bool found = resultset.ReadFirst();
				while ( found )
				{
					TimeOffSchedule entity = new TimeOffSchedule();
					ReadResultset( entity, connection, resultset );
					dictionary.Add( entity.ID, entity );
					found = resultset.ReadNext();
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Fills the caller's dictionary from a DataTable, independent of the flag and the
		/// resultset. A row whose ID is already a key is skipped, so for IDs 3, 3 only the first
		/// row is kept.
		/// </summary>
		internal void PopulateDictionary( 
			Dictionary<int, TimeOffSchedule> dictionary, 
			ConnectionWrapper connection, DataTable table ) 
		{
			foreach ( DataRow row in table.Rows )
			{
				TimeOffSchedule entity = new TimeOffSchedule();
				entity.ID = Sql.ReadInt( row, Schema.TimeOffSchedule.ID );
				// Only the EmployeeID column is read; the Employee object is made from that number
				// alone, and the same holds for TimeOffReason below.
				entity.Employee = new Employee( Sql.ReadInt( row, Schema.TimeOffSchedule.EmployeeID ) );
				entity.Date = Sql.ReadDateTime( row, Schema.TimeOffSchedule.Date );
				entity.StartTime = Sql.ReadTime( row, Schema.TimeOffSchedule.StartTime );
				entity.TimeOffReason = new TimeOffReason( Sql.ReadInt( row, Schema.TimeOffSchedule.TimeOffReasonID ) );
				entity.Duration = Sql.ReadInt( row, Schema.TimeOffSchedule.Duration );
				entity.Notes = Sql.ReadString( row, Schema.TimeOffSchedule.Notes );
				entity.DateCreated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.DateCreated );
				entity.LastUpdated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.LastUpdated );
				entity.IsDirty = false;

				if ( !dictionary.ContainsKey( entity.ID ) )
					dictionary.Add( entity.ID, entity );
			}
		}

		/// <summary>
		/// Copies the row the cursor currently sits on, so callers must position it first with
		/// SeekRecord, ReadFirst or ReadNext.
		/// </summary>
		private void ReadResultset( 
			TimeOffSchedule entity, 
			ConnectionWrapper connection, 
			ResultsetWrapper resultset )
		{
			ArgumentValidation.CheckNull( resultset, "resultset" );
			entity.ID = Sql.ReadInt( resultset, Schema.TimeOffSchedule.ID );
			entity.Employee = new Employee( Sql.ReadInt( resultset, Schema.TimeOffSchedule.EmployeeID ) );
			entity.Date = Sql.ReadDateTime( resultset, Schema.TimeOffSchedule.Date );
			entity.StartTime = Sql.ReadTime( resultset, Schema.TimeOffSchedule.StartTime );
			entity.TimeOffReason = new TimeOffReason( Sql.ReadInt( resultset, Schema.TimeOffSchedule.TimeOffReasonID ) );
			entity.Duration = Sql.ReadInt( resultset, Schema.TimeOffSchedule.Duration );
			entity.Notes = Sql.ReadString( resultset, Schema.TimeOffSchedule.Notes );
			entity.DateCreated = Sql.ReadDateTime( resultset, Schema.TimeOffSchedule.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( resultset, Schema.TimeOffSchedule.LastUpdated );
			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is never written; a new record gets its ID back from SaveNewRecord. DateCreated takes
		/// the local DateTime.Now only for a new record; LastUpdated takes it at every write.
		/// </summary>
		private void WriteResultset( 
			ResultsetWrapper resultset, TimeOffSchedule entity )
		{
			// Employee and TimeOffReason must be non-null before any save, since their IDs are
			// read here.
			Sql.Write( resultset, Schema.TimeOffSchedule.EmployeeID, entity.Employee.ID );
			Sql.Write( resultset, Schema.TimeOffSchedule.Date, entity.Date );
			Sql.Write( resultset, Schema.TimeOffSchedule.StartTime, entity.StartTime );
			Sql.Write( resultset, Schema.TimeOffSchedule.TimeOffReasonID, entity.TimeOffReason.ID );
			Sql.Write( resultset, Schema.TimeOffSchedule.Duration, entity.Duration );
			Sql.Write( resultset, Schema.TimeOffSchedule.Notes, entity.Notes );
			if ( entity.ID == 0 )
				Sql.Write( resultset, Schema.TimeOffSchedule.DateCreated, DateTime.Now );
			Sql.Write( resultset, Schema.TimeOffSchedule.LastUpdated, DateTime.Now );
		}

		/// <summary>
		/// With the flag false, the record is found by SeekRecord on the shared resultset. A miss
		/// returns a new, unread TimeOffSchedule rather than null, so a null test cannot detect an
		/// unknown ID.
		/// </summary>
		public TimeOffSchedule Read(
			ConnectionWrapper connection,
			int id )
		{
			TimeOffSchedule entity = null;
			if ( this.UseDictionary )
			{
				Dictionary<int, TimeOffSchedule> dictionary = GetDictionary( connection );
				if ( dictionary.ContainsKey( id ) )
				{
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
					entity = new TimeOffSchedule();
			}
			else
			{
				ResultsetWrapper resultset = GetResultset( connection );
				entity = new TimeOffSchedule();
				bool found = resultset.SeekRecord( id );
				if ( found )
				{
					ReadResultset( entity, connection, resultset );
					entity.IsDirty = false;
				}
			}
			return entity;
		}

		/// <summary>
		/// Each call rereads the table from the first row and leaves the cursor past the last one;
		/// an empty table gives an empty list.
		/// </summary>
		internal List<TimeOffSchedule> ReadAll( ConnectionWrapper connection )
		{
			List<TimeOffSchedule> entities = new List<TimeOffSchedule>();
			if ( this.UseDictionary )
			{
				Dictionary<int, TimeOffSchedule> dictionary = GetDictionary( connection );
				foreach ( TimeOffSchedule entity in dictionary.Values )
				{
					TimeOffSchedule newEntity = entity.Clone();
					newEntity.IsDirty = false;
					entities.Add( newEntity );
				}
			}
			else
			{
				ResultsetWrapper resultset = GetResultset( connection );
				bool found = resultset.ReadFirst();
				while ( found )
				{
					TimeOffSchedule entity = new TimeOffSchedule();
					ReadResultset( entity, connection, resultset );
					entity.IsDirty = false;
					entities.Add( entity );
					found = resultset.ReadNext();
				}
			}
			return entities;
		}
		
		/// <summary>
		/// Deletion is checked first, then ID 0 for a new record, then IsDirty. A clean entity with
		/// a non-zero ID does nothing and returns true.
		/// </summary>
		public bool Save(
			ConnectionWrapper connection,
			TimeOffSchedule entity )
		{
			bool result = true;
			if ( result )
			{
				if ( entity.MarkedForDeletion )
					result &= Delete( connection, entity );
				else if ( entity.ID == 0 )
					result &= Create( connection, entity );
				else if ( entity.IsDirty )
					result &= Update( connection, entity );
			}
			return result;
		}

		/// <summary>
		/// Stops at the first false from Save: with three entities where the second fails, the
		/// result is false and the third is never saved.
		/// </summary>
		public bool BulkSave( 
			ConnectionWrapper connection,
			List<TimeOffSchedule> entities )
		{
			bool result = true;
			foreach ( TimeOffSchedule entity in entities )
			{
				result &= Save( connection, entity );
				if ( !result )
					break;
			}
			return result;
		}

		/// <summary>
		/// Fills an existing entity from a DataRow with every column, building Employee and
		/// TimeOffReason from their ID columns.
		/// </summary>
		public void Populate(
			TimeOffSchedule entity,
			ConnectionWrapper connection,
			DataRow row )
		{
			ArgumentValidation.CheckNull( row, "row" );
			entity.ID = Sql.ReadInt( row, Schema.TimeOffSchedule.ID );
			entity.Employee = new Employee( Sql.ReadInt( row, Schema.TimeOffSchedule.EmployeeID ) );
			entity.Date = Sql.ReadDateTime( row, Schema.TimeOffSchedule.Date );
			entity.StartTime = Sql.ReadTime( row, Schema.TimeOffSchedule.StartTime );
			entity.TimeOffReason = new TimeOffReason( Sql.ReadInt( row, Schema.TimeOffSchedule.TimeOffReasonID ) );
			entity.Duration = Sql.ReadInt( row, Schema.TimeOffSchedule.Duration );
			entity.Notes = Sql.ReadString( row, Schema.TimeOffSchedule.Notes );
			entity.DateCreated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.LastUpdated );
			entity.IsDirty = false;
		}

		/// <summary>
		/// Unlike Populate, this leaves Employee and TimeOffReason as they were. An entity filled
		/// only this way needs both set before Save, because WriteResultset reads their IDs.
		/// </summary>
		internal void PopulateNoChildren(
			TimeOffSchedule entity,
			DataRow row )
		{
			ArgumentValidation.CheckNull( row, "row" );
			entity.ID = Sql.ReadInt( row, Schema.TimeOffSchedule.ID );
			entity.Date = Sql.ReadDateTime( row, Schema.TimeOffSchedule.Date );
			entity.StartTime = Sql.ReadTime( row, Schema.TimeOffSchedule.StartTime );
			entity.Duration = Sql.ReadInt( row, Schema.TimeOffSchedule.Duration );
			entity.Notes = Sql.ReadString( row, Schema.TimeOffSchedule.Notes );
			entity.DateCreated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( row, Schema.TimeOffSchedule.LastUpdated );
			entity.IsDirty = false;
		}

		/// <summary>
		/// If no record has the entity's ID, nothing changes and true is returned.
		/// </summary>
		private bool Delete( ConnectionWrapper connection, TimeOffSchedule entity )
		{
			bool result = true;
			ResultsetWrapper resultset = GetResultset( connection );
			if ( resultset.SeekRecord( entity.ID ) )
			{
				result &= resultset.Delete();
				if ( result && this.UseDictionary )
				{
					Dictionary<int, TimeOffSchedule> dictionary = GetDictionary( connection );
					if ( dictionary.ContainsKey( entity.ID ) )
						dictionary.Remove( entity.ID );
				}
			}
			return result;
		}

		/// <summary>
		/// Save calls this only for ID 0. On success the entity takes the ID from SaveNewRecord and
		/// IsDirty is cleared. On failure it keeps ID 0, so a later Save tries to create it again.
		/// </summary>
		private bool Create( ConnectionWrapper connection, TimeOffSchedule entity )
		{
			bool result = true;
			ResultsetWrapper resultset = GetResultset( connection );
			result &= resultset.CreateNewRecord();
			if ( result )
			{
				WriteResultset( resultset, entity );
				int id = 0;
				result &= resultset.SaveNewRecord( out id );
				if ( result )
				{
					entity.ID = id;
					entity.IsDirty = false;
					if ( this.UseDictionary )
					{
						Dictionary<int, TimeOffSchedule> dictionary = GetDictionary( connection );
						if ( !dictionary.ContainsKey( entity.ID ) )
							dictionary.Add( entity.ID, entity.Clone() );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// If no record has the ID, SeekRecord returns false and nothing is written. IsDirty is
		/// cleared only after Update succeeds, so a failed update can be retried through Save.
		/// </summary>
		private bool Update( ConnectionWrapper connection, TimeOffSchedule entity )
		{
			bool result = true;
			ResultsetWrapper resultset = GetResultset( connection );
			result &= resultset.SeekRecord( entity.ID );
			if ( result )
			{
				WriteResultset( resultset, entity );
				result &= resultset.Update();
				if ( result )
				{
					entity.IsDirty = false;
					if ( this.UseDictionary )
					{
						Dictionary<int, TimeOffSchedule> dictionary = GetDictionary( connection );
						if ( dictionary.ContainsKey( entity.ID ) )
							dictionary[entity.ID] = entity.Clone();
						else
							ArgumentValidation.Fail( "Could not update TimeOffSchedule with ID={0} in dictionary.", entity.ID );
					}
				}
			}
			return result;
		}
	}
}
