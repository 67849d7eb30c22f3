/*
 * Loads, caches and saves availability-schedule records through one updateable resultset over the
 * AvailabilitySchedule table, with one instance per thread. UseDictionary is true, so the first
 * Read or ReadAll copies every row into an ID-keyed dictionary. Later reads hand out clones, so a
 * caller's edits reach neither the cache nor the table until the entity is saved. Save routes each
 * entity to Delete, Create or Update, which change the resultset first and then mirror the change
 * into the cache. The cache is rebuilt from the table whenever the shared resultset has been found
 * closed.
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
	internal class AvailabilitySchedulePersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Opened lazily by GetResultset and shared by every read and write of this instance, so
		/// each SeekRecord, ReadFirst or ReadNext moves the cursor that the next operation starts
		/// from.
		/// </summary>
		private ResultsetWrapper resultset;
		/// <summary>
		/// ID-keyed cache holding the stored copies; Read and ReadAll hand out clones of them, and
		/// Create, Update and Delete keep it in line with the table.
		/// </summary>
		private Dictionary<int, AvailabilitySchedule> dictionary;

		/// <summary>
		/// Each thread gets its own instance, and so its own resultset and cache; a record saved on
		/// one thread shows up in another thread's cache only when that cache is rebuilt.
		/// </summary>
		[ThreadStatic]
		private static AvailabilitySchedulePersistence instance;
		public static AvailabilitySchedulePersistence Instance
		{
			get
			{
				if ( instance == null )
					instance = new AvailabilitySchedulePersistence();
				return instance;
			}
		}
		/// <summary>
		/// Drops only the calling thread's instance; the next Instance access on that thread starts
		/// with no resultset and no cache.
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
					connection, Schema.AvailabilitySchedule.ID,
					Schema.AvailabilitySchedule.EmployeeID,
					Schema.AvailabilitySchedule.ExceptionDate,
					Schema.AvailabilitySchedule.DayValue,
					Schema.AvailabilitySchedule.StartTime,
					Schema.AvailabilitySchedule.EndTime,
					Schema.AvailabilitySchedule.DateCreated,
					Schema.AvailabilitySchedule.LastUpdated
					);
			}
			return resultset;
		}

		private bool UseDictionary { get { return true; } }

		private Dictionary<int, AvailabilitySchedule> GetDictionary( 
			ConnectionWrapper connection ) 
		{
			if ( !this.UseDictionary )
				ArgumentValidation.Fail( "Flag this.UseDictionary is set to false yet the GetDictionary method was called." );

			// The field is tested before GetResultset runs because GetResultset replaces a closed
			// resultset; checking afterwards would miss the reopen and keep the old cache.
			if ( resultset == null || resultset.IsClosed || dictionary == null )
			{
				dictionary = new Dictionary<int,AvailabilitySchedule>();
				ResultsetWrapper resultset = GetResultset( connection );
				bool found = resultset.ReadFirst();
				while ( found )
				{
					AvailabilitySchedule entity = new AvailabilitySchedule();
					ReadResultset( entity, connection, resultset );
					// Dictionary.Add throws ArgumentException if two rows share an ID.
					dictionary.Add( entity.ID, entity );
					found = resultset.ReadNext();
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Fills the caller's dictionary, not this instance's cache, from a DataTable. A row whose
		/// ID is already a key is skipped, so for rows with IDs 5, 7, 5 only the first row 5 is
		/// kept.
		/// </summary>
		internal void PopulateDictionary( 
			Dictionary<int, AvailabilitySchedule> dictionary, 
			ConnectionWrapper connection, DataTable table ) 
		{
			foreach ( DataRow row in table.Rows )
			{
				AvailabilitySchedule entity = new AvailabilitySchedule();
				entity.ID = Sql.ReadInt( row, Schema.AvailabilitySchedule.ID );
				entity.EmployeeID = Sql.ReadInt( row, Schema.AvailabilitySchedule.EmployeeID );
				entity.ExceptionDate = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.ExceptionDate );
				entity.DayValue = Sql.ReadInt( row, Schema.AvailabilitySchedule.DayValue );
				entity.StartTime = Sql.ReadTime( row, Schema.AvailabilitySchedule.StartTime );
				entity.EndTime = Sql.ReadTime( row, Schema.AvailabilitySchedule.EndTime );
				entity.DateCreated = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.DateCreated );
				entity.LastUpdated = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.LastUpdated );
				entity.IsDirty = false;

				if ( !dictionary.ContainsKey( entity.ID ) )
					dictionary.Add( entity.ID, entity );
			}
		}

		/// <summary>
		/// Copies the row the cursor currently sits on, so callers must position it first with
		/// ReadFirst, ReadNext or SeekRecord.
		/// </summary>
		private void ReadResultset( 
			AvailabilitySchedule entity, 
			ConnectionWrapper connection, 
			ResultsetWrapper resultset )
		{
			ArgumentValidation.CheckNull( resultset, "resultset" );
			entity.ID = Sql.ReadInt( resultset, Schema.AvailabilitySchedule.ID );
			entity.EmployeeID = Sql.ReadInt( resultset, Schema.AvailabilitySchedule.EmployeeID );
			entity.ExceptionDate = Sql.ReadDateTime( resultset, Schema.AvailabilitySchedule.ExceptionDate );
			entity.DayValue = Sql.ReadInt( resultset, Schema.AvailabilitySchedule.DayValue );
			entity.StartTime = Sql.ReadTime( resultset, Schema.AvailabilitySchedule.StartTime );
			entity.EndTime = Sql.ReadTime( resultset, Schema.AvailabilitySchedule.EndTime );
			entity.DateCreated = Sql.ReadDateTime( resultset, Schema.AvailabilitySchedule.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( resultset, Schema.AvailabilitySchedule.LastUpdated );
			entity.IsDirty = false;
		}

		/// <summary>
		/// Every column but ID is written. ID 0 marks a record being created, so only then is
		/// DateCreated stamped; LastUpdated gets local DateTime.Now on each create and update.
		/// </summary>
		private void WriteResultset( 
			ResultsetWrapper resultset, AvailabilitySchedule entity )
		{
			Sql.Write( resultset, Schema.AvailabilitySchedule.EmployeeID, entity.EmployeeID );
			Sql.Write( resultset, Schema.AvailabilitySchedule.ExceptionDate, entity.ExceptionDate );
			Sql.Write( resultset, Schema.AvailabilitySchedule.DayValue, entity.DayValue );
			Sql.Write( resultset, Schema.AvailabilitySchedule.StartTime, entity.StartTime );
			Sql.Write( resultset, Schema.AvailabilitySchedule.EndTime, entity.EndTime );
			if ( entity.ID == 0 )
				Sql.Write( resultset, Schema.AvailabilitySchedule.DateCreated, DateTime.Now );
			Sql.Write( resultset, Schema.AvailabilitySchedule.LastUpdated, DateTime.Now );
		}

		/// <summary>
		/// A cache hit returns a clone. A miss returns a new, unread AvailabilitySchedule rather
		/// than null, so a null test cannot detect an unknown ID.
		/// </summary>
		public AvailabilitySchedule Read(
			ConnectionWrapper connection,
			int id )
		{
			AvailabilitySchedule entity = null;
			if ( this.UseDictionary )
			{
				Dictionary<int, AvailabilitySchedule> dictionary = GetDictionary( connection );
				if ( dictionary.ContainsKey( id ) )
				{
					entity = dictionary[id].Clone();
					entity.IsDirty = false;
				}
				else
					entity = new AvailabilitySchedule();
			}
			else
			{
				ResultsetWrapper resultset = GetResultset( connection );
				entity = new AvailabilitySchedule();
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
		/// Each cached record is cloned, so changing a returned entity leaves the cache alone until
		/// it is passed to Save.
		/// </summary>
		internal List<AvailabilitySchedule> ReadAll( ConnectionWrapper connection )
		{
			List<AvailabilitySchedule> entities = new List<AvailabilitySchedule>();
			if ( this.UseDictionary )
			{
				Dictionary<int, AvailabilitySchedule> dictionary = GetDictionary( connection );
				foreach ( AvailabilitySchedule entity in dictionary.Values )
				{
					AvailabilitySchedule newEntity = entity.Clone();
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
					AvailabilitySchedule entity = new AvailabilitySchedule();
					ReadResultset( entity, connection, resultset );
					entity.IsDirty = false;
					entities.Add( entity );
					found = resultset.ReadNext();
				}
			}
			return entities;
		}

		/// <summary>
		/// The parents list is not consulted; the result is the full list from the one-argument
		/// overload.
		/// </summary>
		internal List<AvailabilitySchedule> ReadAll( 
			ConnectionWrapper connection, List<Employee> parents )
		{
			return this.ReadAll( connection );
		}
		
		/// <summary>
		/// Deletion is checked first, then ID 0 for a new record, then IsDirty. A clean entity with
		/// a non-zero ID does nothing and returns true.
		/// </summary>
		public bool Save(
			ConnectionWrapper connection,
			AvailabilitySchedule entity )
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
			List<AvailabilitySchedule> entities )
		{
			bool result = true;
			foreach ( AvailabilitySchedule entity in entities )
			{
				result &= Save( connection, entity );
				if ( !result )
					break;
			}
			return result;
		}

		/// <summary>
		/// Fills an existing entity from a DataRow without touching the resultset or the cache.
		/// </summary>
		public void Populate(
			AvailabilitySchedule entity,
			ConnectionWrapper connection,
			DataRow row )
		{
			ArgumentValidation.CheckNull( row, "row" );
			entity.ID = Sql.ReadInt( row, Schema.AvailabilitySchedule.ID );
			entity.EmployeeID = Sql.ReadInt( row, Schema.AvailabilitySchedule.EmployeeID );
			entity.ExceptionDate = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.ExceptionDate );
			entity.DayValue = Sql.ReadInt( row, Schema.AvailabilitySchedule.DayValue );
			entity.StartTime = Sql.ReadTime( row, Schema.AvailabilitySchedule.StartTime );
			entity.EndTime = Sql.ReadTime( row, Schema.AvailabilitySchedule.EndTime );
			entity.DateCreated = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.DateCreated );
			entity.LastUpdated = Sql.ReadDateTime( row, Schema.AvailabilitySchedule.LastUpdated );
			entity.IsDirty = false;
		}

		/// <summary>
		/// If no record has the entity's ID, nothing changes and true is returned. The cache entry
		/// is removed only after the resultset delete succeeds.
		/// </summary>
		private bool Delete( ConnectionWrapper connection, AvailabilitySchedule entity )
		{
			bool result = true;
			ResultsetWrapper resultset = GetResultset( connection );
			if ( resultset.SeekRecord( entity.ID ) )
			{
				result &= resultset.Delete();
				if ( result && this.UseDictionary )
				{
					Dictionary<int, AvailabilitySchedule> dictionary = GetDictionary( connection );
					if ( dictionary.ContainsKey( entity.ID ) )
						dictionary.Remove( entity.ID );
				}
			}
			return result;
		}

		/// <summary>
		/// Save calls this only for ID 0. If CreateNewRecord or SaveNewRecord fails, the entity
		/// keeps ID 0 and its IsDirty value, so a later Save tries to create it again.
		/// </summary>
		private bool Create( ConnectionWrapper connection, AvailabilitySchedule entity )
		{
			bool result = true;
			ResultsetWrapper resultset = GetResultset( connection );
			result &= resultset.CreateNewRecord();
			if ( result )
			{
				WriteResultset( resultset, entity );
				int id = 0;
				// On success, the entity passed in gets the new ID and a clone of it is stored in
				// the cache under that ID.
				result &= resultset.SaveNewRecord( out id );
				if ( result )
				{
					entity.ID = id;
					entity.IsDirty = false;
					if ( this.UseDictionary )
					{
						Dictionary<int, AvailabilitySchedule> dictionary = GetDictionary( connection );
						if ( !dictionary.ContainsKey( entity.ID ) )
							dictionary.Add( entity.ID, entity.Clone() );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// If no record has the ID, SeekRecord returns false and nothing is written. After a
		/// successful update the cached copy is replaced with a fresh clone. An ID missing from the
		/// cache is reported through ArgumentValidation.Fail after the table has already changed.
		/// </summary>
		private bool Update( ConnectionWrapper connection, AvailabilitySchedule entity )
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
						Dictionary<int, AvailabilitySchedule> dictionary = GetDictionary( connection );
						if ( dictionary.ContainsKey( entity.ID ) )
							dictionary[entity.ID] = entity.Clone();
						else
							ArgumentValidation.Fail( "Could not update AvailabilitySchedule with ID={0} in dictionary.", entity.ID );
					}
				}
			}
			return result;
		}
	}
}
