/*
 * Reads and writes Configuration entities through one updateable resultset per thread, and can
 * also cache every row in a dictionary keyed by ID. Read and ReadAll either clone cached entities
 * or read straight from the resultset. In both paths they reload the email schedule template
 * through DefinitionPersistence. Save sends each entity to Delete, Create or Update based on its
 * deletion mark, zero ID and dirty flag. The writers change the resultset first and then bring the
 * cache in line. The resultset and dictionary are shared instance state, and the cache is rebuilt
 * whenever the resultset is missing or closed.
 */
using System;
using System.Collections.Generic;
using TORSATRA.Framework;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver;
using ConfigurationSchema = TORSATRA.SnapSchedule.SDK.Schema.Configuration;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Configuration
{
	internal class ConfigurationPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Opened lazily by GetResultset and reused by every read and write on this instance; when
		/// it is found closed, GetDictionary treats the cache as stale too.
		/// </summary>
		private ResultsetWrapper resultset = null;
		/// <summary>
		/// Holds entity objects keyed by ID; Create and Update store the caller's own object here,
		/// which is why Read and ReadAll hand out clones instead.
		/// </summary>
		private Dictionary<int, Configuration> dictionary = null;
		/// <summary>
		/// ThreadStatic gives each thread its own instance, and with it its own resultset and
		/// cache, so no locking is needed within one instance.
		/// </summary>
		[ThreadStatic] private static ConfigurationPersistence instance = null;

		#region Class Initialization - Static Singleton

		public static ConfigurationPersistence Instance
		{
			get
			{
				// Created on first access from each thread; a thread never sees another thread's
				// instance.
				if (instance == null) { instance = new ConfigurationPersistence(); }
				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's reference, so the next Instance call on that thread
		/// starts with no resultset and no cache; the resultset is not disposed here.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null) { instance = null; }
		}

		#endregion

		#region Persistence Functions

		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			// A closed resultset is disposed before a new one is opened on the given connection.
			if (resultset == null || resultset.IsClosed)
			{
				if (resultset != null) { resultset.Dispose(); }
				// ID is selected but never written by WriteResultset; new IDs come back from
				// SaveNewRecord.
				resultset	= Sql.CreateUpdateableResultset(connection, ConfigurationSchema.ID, ConfigurationSchema.ScheduleOptionsXML, ConfigurationSchema.LastEmployeeCode, ConfigurationSchema.FromName, ConfigurationSchema.FromEmailAddress, ConfigurationSchema.SmtpHost, ConfigurationSchema.SmtpPort, ConfigurationSchema.SmtpUseCredentials, ConfigurationSchema.SmtpUseSsl, ConfigurationSchema.SmtpUserName, ConfigurationSchema.SmtpPassword, ConfigurationSchema.EmailScheduleTemplate_DefID, ConfigurationSchema.DateCreated, ConfigurationSchema.LastUpdated);
			}
			return this.resultset;
		}

		private Dictionary<int, Configuration> GetDictionary(ConnectionWrapper connection)
		{
			// Fails fast if cache mode is off, since callers only reach here from UseDictionary
			// branches.
			if (UseDictionary == false) { ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called."); }
			// Any of the three conditions forces a full rescan; the new dictionary is created
			// before GetResultset reopens the resultset.
			if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
			{
				this.dictionary = new Dictionary<int, Configuration>();
				ResultsetWrapper resultset = GetResultset(connection);
				for (bool recordRead = resultset.ReadFirst(); recordRead; recordRead = resultset.ReadNext())
				{
					Configuration entity = new Configuration();
					ReadResultset(entity, connection, resultset);
					// Dictionary.Add throws on a duplicate key, so two rows with the same ID abort
					// the rebuild.
					dictionary.Add(entity.ID, entity);
				}
			}
			return this.dictionary;
		}

		private void ReadResultset(Configuration entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID = Sql.ReadInt(resultset, ConfigurationSchema.ID);
			entity.ScheduleOptions = ScheduleOptions.Deserialize(Sql.ReadString(resultset, ConfigurationSchema.ScheduleOptionsXML));
			entity.LastEmployeeCode = Sql.ReadString(resultset, ConfigurationSchema.LastEmployeeCode);
			entity.FromName = Sql.ReadString(resultset, ConfigurationSchema.FromName);
			entity.FromEmailAddress = Sql.ReadString(resultset, ConfigurationSchema.FromEmailAddress);
			entity.SmtpHost = Sql.ReadString(resultset, ConfigurationSchema.SmtpHost);
			entity.SmtpPort = Sql.ReadInt(resultset, ConfigurationSchema.SmtpPort);
			entity.SmtpUseCredentials = Sql.ReadBoolean(resultset, ConfigurationSchema.SmtpUseCredentials);
			entity.SmtpUseSsl = Sql.ReadBoolean(resultset, ConfigurationSchema.SmtpUseSsl);
			entity.SmtpUserName = Sql.ReadString(resultset, ConfigurationSchema.SmtpUserName);
			entity.SmtpPassword = Sql.ReadString(resultset, ConfigurationSchema.SmtpPassword);
			// Loads the template by its stored definition ID through DefinitionPersistence, using
			// the same connection.
			entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, ConfigurationSchema.EmailScheduleTemplate_DefID));
			entity.DateCreated = Sql.ReadDateTime(resultset, ConfigurationSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, ConfigurationSchema.LastUpdated);
			// Cleared last so a freshly loaded entity counts as unchanged and Save skips it.
			entity.IsDirty = false;
		}

		private void WriteResultset(ResultsetWrapper resultset, Configuration entity)
		{
			// Every column except ID is written; both timestamp columns get DateTime.Now on each
			// write, for creates and updates alike.
			Sql.Write(resultset, ConfigurationSchema.ScheduleOptionsXML, ScheduleOptions.Serialize(entity.ScheduleOptions));
			Sql.Write(resultset, ConfigurationSchema.LastEmployeeCode, entity.LastEmployeeCode);
			Sql.Write(resultset, ConfigurationSchema.FromName, entity.FromName);
			Sql.Write(resultset, ConfigurationSchema.FromEmailAddress, entity.FromEmailAddress);
			Sql.Write(resultset, ConfigurationSchema.SmtpHost, entity.SmtpHost);
			Sql.Write(resultset, ConfigurationSchema.SmtpPort, entity.SmtpPort);
			Sql.Write(resultset, ConfigurationSchema.SmtpUseCredentials, entity.SmtpUseCredentials);
			Sql.Write(resultset, ConfigurationSchema.SmtpUseSsl, entity.SmtpUseSsl);
			Sql.Write(resultset, ConfigurationSchema.SmtpUserName, entity.SmtpUserName);
			Sql.Write(resultset, ConfigurationSchema.SmtpPassword, entity.SmtpPassword);
			// EmailScheduleTemplate must be non-null here, or this line throws a
			// NullReferenceException.
			Sql.Write(resultset, ConfigurationSchema.EmailScheduleTemplate_DefID, entity.EmailScheduleTemplate.ID);
			Sql.Write(resultset, ConfigurationSchema.DateCreated, DateTime.Now);
			Sql.Write(resultset, ConfigurationSchema.LastUpdated, DateTime.Now);
		}

		/// <summary>
		/// An unknown id never returns null: both branches hand back a new, empty Configuration,
		/// for example when id 7 is missing from the cache or SeekRecord(7) fails.
		/// </summary>
		public Configuration Read(ConnectionWrapper connection, int id)
		{
			Configuration entity = null;
			if (this.UseDictionary)
			{
				Dictionary<int, Configuration> dictionary = GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					entity = dictionary[id].Clone();
					// The clone gets a freshly read template instead of the one stored in the
					// cache.
					entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
					entity.IsDirty = false;
				} else { entity = new Configuration(); }
			} else
			{
				ResultsetWrapper resultset = this.GetResultset(connection);
				entity = new Configuration();
				if (resultset.SeekRecord(id)) {
					ReadResultset(entity, connection, resultset);
					entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
					entity.IsDirty = false;
				}
			}
			return entity;
		}

		/// <summary>
		/// Cache mode lists entries in dictionary order, and the direct path lists them in
		/// resultset order; an empty table yields an empty list.
		/// </summary>
		public List<Configuration> ReadAll(ConnectionWrapper connection)
		{
			List<Configuration> entities = new List<Configuration>();
			if (this.UseDictionary)
			{
				Dictionary<int, Configuration> dictionary = GetDictionary(connection);
				foreach (Configuration entity in dictionary.Values)
				{
					Configuration newEntity = entity.Clone();
					newEntity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, newEntity.EmailScheduleTemplate.ID);
					newEntity.IsDirty = false;
					entities.Add(newEntity);
				}
			} else
			{
				ResultsetWrapper resultset = GetResultset(connection);
				for (bool recordRead = resultset.ReadFirst(); recordRead; recordRead = resultset.ReadNext())
				{
					Configuration entity = new Configuration();
					ReadResultset(entity, connection, resultset);
					entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, entity.EmailScheduleTemplate.ID);
					entity.IsDirty = false;
					entities.Add(entity);
				}
			}
			return entities;
		}

		/// <summary>
		/// The deletion mark takes precedence over a zero ID. An entity with a nonzero ID that is
		/// not dirty is left alone, and the method returns true.
		/// </summary>
		public bool Save(ConnectionWrapper connection, Configuration entity)
		{
			bool successful = true;
			if (successful)
			{
				if (entity.MarkedForDeletion) { successful &= Delete(connection, entity); }
				else if (entity.ID == 0) { successful &= Create(connection, entity); }
				else if (entity.IsDirty) { successful &= Update(connection, entity); }
			}
			return successful;
		}

		/// <summary>
		/// Stops at the first failed save; entities saved before it stay saved, and an empty list
		/// returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<Configuration> entities)
		{
			bool successful = true;
			foreach (Configuration entity in entities)
			{
				successful &= Save(connection, entity);
				if (successful == false) { break; }
			}
			return successful;
		}

		/// <summary>
		/// Fills the entity from a DataRow using the same column mapping as ReadResultset,
		/// including the template lookup.
		/// </summary>
		public void Populate(Configuration entity, ConnectionWrapper connection, System.Data.DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, ConfigurationSchema.ID);
			entity.ScheduleOptions = ScheduleOptions.Deserialize(Sql.ReadString(row, ConfigurationSchema.ScheduleOptionsXML));
			entity.LastEmployeeCode = Sql.ReadString(row, ConfigurationSchema.LastEmployeeCode);
			entity.FromName = Sql.ReadString(row, ConfigurationSchema.FromName);
			entity.FromEmailAddress = Sql.ReadString(row, ConfigurationSchema.FromEmailAddress);
			entity.SmtpHost = Sql.ReadString(row, ConfigurationSchema.SmtpHost);
			entity.SmtpPort = Sql.ReadInt(row, ConfigurationSchema.SmtpPort);
			entity.SmtpUseCredentials = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseCredentials);
			entity.SmtpUseSsl = Sql.ReadBoolean(row, ConfigurationSchema.SmtpUseSsl);
			entity.SmtpUserName = Sql.ReadString(row, ConfigurationSchema.SmtpUserName);
			entity.SmtpPassword = Sql.ReadString(row, ConfigurationSchema.SmtpPassword);
			entity.EmailScheduleTemplate = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, ConfigurationSchema.EmailScheduleTemplate_DefID));
			entity.DateCreated = Sql.ReadDateTime(row, ConfigurationSchema.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, ConfigurationSchema.LastUpdated);
			entity.IsDirty = false;
		}
		#endregion

		#region Entity Writing

		private bool Delete(ConnectionWrapper connection, Configuration entity)
		{
			bool successful = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// When no record matches entity.ID, nothing is deleted and the method still returns
			// true.
			if (resultset.SeekRecord(entity.ID))
			{
				successful &= resultset.Delete();
				if (successful)
				{
					if (UseDictionary)
					{
						Dictionary<int, Configuration> dictionary = GetDictionary(connection);
						// The cache entry is removed only after the resultset delete succeeds.
						if (dictionary.ContainsKey(entity.ID)) { dictionary.Remove(entity.ID); }
					}
				}
			}
			return successful;
		}

		private bool Create(ConnectionWrapper connection, Configuration entity)
		{
			bool successful = true;
			ResultsetWrapper resultset = GetResultset(connection);
			// The order CreateNewRecord, then WriteResultset, then SaveNewRecord is required:
			// columns can only be written into the new record before it is saved.
			successful &= resultset.CreateNewRecord();
			if (successful)
			{
				WriteResultset(resultset, entity);
				int newID;
				successful &= resultset.SaveNewRecord(out newID);
				if (successful)
				{
					entity.ID = newID;
					entity.IsDirty = false;
					if (UseDictionary)
					{
						Dictionary<int, Configuration> dictionary = GetDictionary(connection);
						// The caller's object itself goes into the cache, so later changes made by
						// the caller also change the cached copy.
						if (!dictionary.ContainsKey(entity.ID)) { dictionary.Add(entity.ID, entity); }
					}
				}
			}
			return successful;
		}

		private bool Update(ConnectionWrapper connection, Configuration entity)
		{
			bool successful = true;
			ResultsetWrapper resultset = GetResultset(connection);
			// Unlike Delete, a missing record makes Update return false.
			successful &= resultset.SeekRecord(entity.ID);
			if (successful)
			{
				WriteResultset(resultset, entity);
				successful &= resultset.Update();
				if (successful)
				{
					entity.IsDirty = false;
					if (UseDictionary)
					{
						Dictionary<int, Configuration> dictionary = GetDictionary(connection);
						// Replaces the cached object with the caller's entity; a missing key means
						// the cache and resultset disagree, and the call fails through
						// ArgumentValidation.Fail.
						if (dictionary.ContainsKey(entity.ID)) { dictionary[entity.ID] = entity; }
						else { ArgumentValidation.Fail("Could not update Configuration with ID={0} in dictionary.", entity.ID); }
					}
				}
			}
			return successful;
		}
		#endregion
	}
}
