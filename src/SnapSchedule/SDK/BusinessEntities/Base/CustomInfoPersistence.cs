/*
 * Loads and saves rows of the CustomInfo table through a single updateable resultset, and keeps
 * every row in an in-memory dictionary keyed by ID. Reads are served from that dictionary, which
 * is built on first use and rebuilt whenever the resultset has closed, and they hand out Clone
 * results rather than the cached objects. Save sends each entity to exactly one of Delete, Create
 * or Update; each writes through the resultset and then applies the same change to the dictionary.
 * The resultset and the dictionary are shared instance state, so code here reaches them only
 * through GetResultset and GetDictionary. The connection passed when the resultset is opened stays
 * in use until that resultset closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	/// <summary>
	/// This class implements the low level operations for loading and saving entities in CustomInfo table.
	/// </summary>
	internal class CustomInfoPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Opened lazily by GetResultset and reused by every operation. When it is found closed, it
		/// is disposed and replaced, and GetDictionary treats that as a signal to reload its cache.
		/// </summary>
		private ResultsetWrapper resultset;

		/// <summary>
		/// Null until the first GetDictionary call. Callers never receive these objects directly:
		/// reads return Clone results and writes store Clone results.
		/// </summary>
		private Dictionary<int, CustomInfo> dictionary;



		/// <summary>
		/// A thread-safe singleton.
		/// </summary>
		public static CustomInfoPersistence Instance
		{
			// Creates the instance without locking. Because the backing field is [ThreadStatic],
			// each thread sees its own field and so gets its own object, resultset and cache.
			get
			{
				if(instance == null)
					instance = new CustomInfoPersistence();

				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's reference. The next Instance call on this thread builds
		/// a fresh object, which reloads its resultset and cache from the database on first use.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
				instance = null;
		}
		#region Private Members

		/// <summary>
		/// Gets an updateable resultset to use for our persistence tasks. This resultset
		/// is automatically kept open between operations. This keeps the number of open/close type
		/// operations low. It is therefore assumed that we keep this connection required by this resultset
		/// open indefinitely.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			// Reopens when the resultset is missing or closed. Otherwise the existing one is
			// returned even if a different connection is passed in.
			if (this.resultset == null || this.resultset.IsClosed)
			{
				if (this.resultset != null)
					this.resultset.Dispose();

				// This list holds ID, every custom column and both timestamps, the same columns
				// that ReadResultset reads and WriteResultset writes. A new column has to be added
				// here, in those two methods and in both DataRow readers.
				Field[] fieldsMarkedForUpdate = new Field[]
				{
					Schema.CustomInfo.ID
					, Schema.CustomInfo.CustomText1
					, Schema.CustomInfo.CustomText2
					, Schema.CustomInfo.CustomText3
					, Schema.CustomInfo.CustomText4
					, Schema.CustomInfo.CustomText5
					, Schema.CustomInfo.CustomText6
					, Schema.CustomInfo.CustomText7
					, Schema.CustomInfo.CustomText8
					, Schema.CustomInfo.CustomText9
					, Schema.CustomInfo.CustomText10
					, Schema.CustomInfo.CustomDate1
					, Schema.CustomInfo.CustomDate2
					, Schema.CustomInfo.CustomDate3
					, Schema.CustomInfo.CustomDate4
					, Schema.CustomInfo.CustomDate5
					, Schema.CustomInfo.CustomNumber1
					, Schema.CustomInfo.CustomNumber2
					, Schema.CustomInfo.CustomNumber3
					, Schema.CustomInfo.CustomNumber4
					, Schema.CustomInfo.CustomNumber5
					, Schema.CustomInfo.CustomCheckBox1
					, Schema.CustomInfo.CustomCheckBox2
					, Schema.CustomInfo.CustomCheckBox3
					, Schema.CustomInfo.CustomCheckBox4
					, Schema.CustomInfo.CustomCheckBox5
					, Schema.CustomInfo.DateCreated
					, Schema.CustomInfo.LastUpdated
				};

				// The resultset stays bound to this connection. Later calls that pass another
				// connection keep using it until it closes.
				this.resultset = Sql.CreateUpdateableResultset(connection, fieldsMarkedForUpdate);
			}

			return this.resultset;
		}

		/// <summary>
		/// CODEGEN: This property will be set to true for tables with a small number of entities
		/// and for transactionless places e.g. productgroups table. Setting this to true generates code
		/// that reads all entities in that table and puts them in memory (maintained by a dictionary) for
		/// very fast access.
		/// </summary>
		private bool UseDictionary
		{
			get
			{
				// Fixed at true, so every public path takes the dictionary branch. The else
				// branches in Read and ReadAll, and the Fail check in GetDictionary, come into
				// play only if this changes.
				return true;
			}
		}

		private Dictionary<int, CustomInfo> GetDictionary(ConnectionWrapper connection)
		{
			if (this.UseDictionary == false)
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");

			// Rebuilds the cache when there is no cache or the resultset is missing or closed. For
			// example, if the resultset has closed since the last call, GetResultset below reopens
			// it and every row is read again. Any changes made to the table by other means since
			// the last load show up at that point.
			if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null)
			{
				// The new dictionary is assigned to the field before loading, so Create, Update
				// and Delete, which call this method, always work on the current cache.
				this.dictionary = new Dictionary<int, CustomInfo>();
				ResultsetWrapper rs = this.GetResultset(connection);
				// ReadFirst positions the resultset on the first row; an empty table leaves the
				// cache empty.
				bool more = rs.ReadFirst();

				while (more)
				{
					CustomInfo entity = new CustomInfo();
					ReadResultset(entity, connection, rs);
					// Dictionary.Add throws if two rows carry the same ID, so this loop relies on
					// ID being unique in the table.
					this.dictionary.Add(entity.ID, entity);
					more = rs.ReadNext();
				}
			}

			return this.dictionary;
		}

		/// <summary>
		/// Fills a dictionary supplied by the caller from a DataTable instead of the resultset;
		/// this.dictionary is not touched. Column mapping matches ReadResultset field for field.
		/// </summary>
		internal void PopulateDictionary(
			Dictionary<int, CustomInfo> dictionary
			, ConnectionWrapper connection
			, DataTable table
			)
		{
			foreach (DataRow row in table.Rows)
			{
				CustomInfo entity = new CustomInfo();
				entity.ID = Sql.ReadInt(row, Schema.CustomInfo.ID);
				entity.CustomText1 = Sql.ReadString(row, Schema.CustomInfo.CustomText1);
				entity.CustomText2 = Sql.ReadString(row, Schema.CustomInfo.CustomText2);
				entity.CustomText3 = Sql.ReadString(row, Schema.CustomInfo.CustomText3);
				entity.CustomText4 = Sql.ReadString(row, Schema.CustomInfo.CustomText4);
				entity.CustomText5 = Sql.ReadString(row, Schema.CustomInfo.CustomText5);
				entity.CustomText6 = Sql.ReadString(row, Schema.CustomInfo.CustomText6);
				entity.CustomText7 = Sql.ReadString(row, Schema.CustomInfo.CustomText7);
				entity.CustomText8 = Sql.ReadString(row, Schema.CustomInfo.CustomText8);
				entity.CustomText9 = Sql.ReadString(row, Schema.CustomInfo.CustomText9);
				entity.CustomText10 = Sql.ReadString(row, Schema.CustomInfo.CustomText10);
				entity.CustomDate1 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate1);
				entity.CustomDate2 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate2);
				entity.CustomDate3 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate3);
				entity.CustomDate4 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate4);
				entity.CustomDate5 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate5);
				entity.CustomNumber1 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber1);
				entity.CustomNumber2 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber2);
				entity.CustomNumber3 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber3);
				entity.CustomNumber4 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber4);
				entity.CustomNumber5 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber5);
				entity.CustomCheckBox1 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox1);
				entity.CustomCheckBox2 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox2);
				entity.CustomCheckBox3 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox3);
				entity.CustomCheckBox4 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox4);
				entity.CustomCheckBox5 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox5);
				entity.DateCreated = Sql.ReadDateTime(row, Schema.CustomInfo.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.CustomInfo.LastUpdated);
				entity.IsDirty = false;

				// A row whose ID is already a key is skipped, so the first row for an ID, or an
				// entry already in the caller's dictionary, is kept.
				if (!dictionary.ContainsKey(entity.ID))
					dictionary.Add(entity.ID, entity);
			}
		}

		/// <summary>
		/// Copies whatever row the given resultset is currently positioned on. Callers must
		/// position it first with ReadFirst/ReadNext or SeekRecord.
		/// </summary>
		private void ReadResultset(
			CustomInfo entity
			, ConnectionWrapper connection
			, ResultsetWrapper resultset
			)
		{
			ArgumentValidation.CheckNull(resultset, "resultset");
			entity.ID = Sql.ReadInt(resultset, Schema.CustomInfo.ID);
			entity.CustomText1 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText1);
			entity.CustomText2 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText2);
			entity.CustomText3 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText3);
			entity.CustomText4 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText4);
			entity.CustomText5 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText5);
			entity.CustomText6 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText6);
			entity.CustomText7 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText7);
			entity.CustomText8 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText8);
			entity.CustomText9 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText9);
			entity.CustomText10 = Sql.ReadString(resultset, Schema.CustomInfo.CustomText10);
			entity.CustomDate1 = Sql.ReadDateTime(resultset, Schema.CustomInfo.CustomDate1);
			entity.CustomDate2 = Sql.ReadDateTime(resultset, Schema.CustomInfo.CustomDate2);
			entity.CustomDate3 = Sql.ReadDateTime(resultset, Schema.CustomInfo.CustomDate3);
			entity.CustomDate4 = Sql.ReadDateTime(resultset, Schema.CustomInfo.CustomDate4);
			entity.CustomDate5 = Sql.ReadDateTime(resultset, Schema.CustomInfo.CustomDate5);
			entity.CustomNumber1 = Sql.ReadDouble(resultset, Schema.CustomInfo.CustomNumber1);
			entity.CustomNumber2 = Sql.ReadDouble(resultset, Schema.CustomInfo.CustomNumber2);
			entity.CustomNumber3 = Sql.ReadDouble(resultset, Schema.CustomInfo.CustomNumber3);
			entity.CustomNumber4 = Sql.ReadDouble(resultset, Schema.CustomInfo.CustomNumber4);
			entity.CustomNumber5 = Sql.ReadDouble(resultset, Schema.CustomInfo.CustomNumber5);
			entity.CustomCheckBox1 = Sql.ReadBoolean(resultset, Schema.CustomInfo.CustomCheckBox1);
			entity.CustomCheckBox2 = Sql.ReadBoolean(resultset, Schema.CustomInfo.CustomCheckBox2);
			entity.CustomCheckBox3 = Sql.ReadBoolean(resultset, Schema.CustomInfo.CustomCheckBox3);
			entity.CustomCheckBox4 = Sql.ReadBoolean(resultset, Schema.CustomInfo.CustomCheckBox4);
			entity.CustomCheckBox5 = Sql.ReadBoolean(resultset, Schema.CustomInfo.CustomCheckBox5);
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.CustomInfo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.CustomInfo.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// ID is not written because the database assigns it on insert. The entity's own
		/// LastUpdated is not used: that column gets the local current time on every create and
		/// every update. DateCreated gets the local current time on create and is not written on
		/// update.
		/// </summary>
		private void WriteResultset(
			ResultsetWrapper resultset
			, CustomInfo entity
			)
		{
			// Writes go to the current record, so the caller must first open a new one with
			// CreateNewRecord or position on an existing one with SeekRecord.
			Sql.Write(resultset, Schema.CustomInfo.CustomText1, entity.CustomText1);
			Sql.Write(resultset, Schema.CustomInfo.CustomText2, entity.CustomText2);
			Sql.Write(resultset, Schema.CustomInfo.CustomText3, entity.CustomText3);
			Sql.Write(resultset, Schema.CustomInfo.CustomText4, entity.CustomText4);
			Sql.Write(resultset, Schema.CustomInfo.CustomText5, entity.CustomText5);
			Sql.Write(resultset, Schema.CustomInfo.CustomText6, entity.CustomText6);
			Sql.Write(resultset, Schema.CustomInfo.CustomText7, entity.CustomText7);
			Sql.Write(resultset, Schema.CustomInfo.CustomText8, entity.CustomText8);
			Sql.Write(resultset, Schema.CustomInfo.CustomText9, entity.CustomText9);
			Sql.Write(resultset, Schema.CustomInfo.CustomText10, entity.CustomText10);
			Sql.Write(resultset, Schema.CustomInfo.CustomDate1, entity.CustomDate1);
			Sql.Write(resultset, Schema.CustomInfo.CustomDate2, entity.CustomDate2);
			Sql.Write(resultset, Schema.CustomInfo.CustomDate3, entity.CustomDate3);
			Sql.Write(resultset, Schema.CustomInfo.CustomDate4, entity.CustomDate4);
			Sql.Write(resultset, Schema.CustomInfo.CustomDate5, entity.CustomDate5);
			Sql.Write(resultset, Schema.CustomInfo.CustomNumber1, entity.CustomNumber1);
			Sql.Write(resultset, Schema.CustomInfo.CustomNumber2, entity.CustomNumber2);
			Sql.Write(resultset, Schema.CustomInfo.CustomNumber3, entity.CustomNumber3);
			Sql.Write(resultset, Schema.CustomInfo.CustomNumber4, entity.CustomNumber4);
			Sql.Write(resultset, Schema.CustomInfo.CustomNumber5, entity.CustomNumber5);
			Sql.Write(resultset, Schema.CustomInfo.CustomCheckBox1, entity.CustomCheckBox1);
			Sql.Write(resultset, Schema.CustomInfo.CustomCheckBox2, entity.CustomCheckBox2);
			Sql.Write(resultset, Schema.CustomInfo.CustomCheckBox3, entity.CustomCheckBox3);
			Sql.Write(resultset, Schema.CustomInfo.CustomCheckBox4, entity.CustomCheckBox4);
			Sql.Write(resultset, Schema.CustomInfo.CustomCheckBox5, entity.CustomCheckBox5);
			if (entity.ID == 0)
				Sql.Write(resultset, Schema.CustomInfo.DateCreated, DateTime.Now);
			Sql.Write(resultset, Schema.CustomInfo.LastUpdated, DateTime.Now);
		}
		#endregion

		#region Singleton Members

		/// <summary>
		/// Every thread starts with this field null and keeps its own value. There is deliberately
		/// no initializer, since with [ThreadStatic] an initializer would run only once.
		/// </summary>
		[ThreadStatic]
		private static CustomInfoPersistence instance;

		/// <summary>
		/// An explicit static constructor, even an empty one, keeps the type from being marked
		/// beforefieldinit.
		/// </summary>
		static CustomInfoPersistence()
		{
		}


		#endregion

		#region Public Workflow Methods
		/// <summary>
		/// The operation reads an entity representing a CustomInfo entry with the given key. If the key is invalid
		/// a new empty entity is returned.
		/// </summary>
		public CustomInfo Read(ConnectionWrapper connection, int id)
		{
			// With the cache, a missing id is not an error: the caller gets a freshly constructed
			// CustomInfo and must tell a miss apart from a found row by that entity's fields.
			CustomInfo entity = null;

			if (this.UseDictionary)
			{
				Dictionary<int, CustomInfo> dict = GetDictionary(connection);

				if (dict.ContainsKey(id))
				{
					// The cached object itself is never returned. The caller gets Clone's result,
					// with IsDirty reset so that Save will not update it unless it is changed.
					entity = dict[id].Clone();
					entity.IsDirty = false;
				}
				else
				{
					entity = new CustomInfo();
				}
			}
			else
			{
				ResultsetWrapper rs = this.GetResultset(connection);
				entity = new CustomInfo();

				// SeekRecord moves the shared resultset. On a miss, the new entity is returned
				// unfilled.
				if (rs.SeekRecord(id))
				{
					ReadResultset(entity, connection, rs);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		/// <summary>
		/// Retrieves all persisted CustomInfo items.
		/// </summary>
		internal List<CustomInfo> ReadAll(
			ConnectionWrapper connection
			)
		{
			// With the cache, the list follows Dictionary enumeration order, which is not a
			// guaranteed table or ID order. Each element is a Clone result with IsDirty cleared.
			List<CustomInfo> list = new List<CustomInfo>();

			if (this.UseDictionary)
			{
				Dictionary<int, CustomInfo> dictionary = GetDictionary(connection);

				foreach (CustomInfo entity in dictionary.Values)
				{
					CustomInfo clone = entity.Clone();
					clone.IsDirty = false;
					list.Add(clone);
				}
			}
			else
			{
				ResultsetWrapper rs = this.GetResultset(connection);
				bool more = rs.ReadFirst();

				while (more)
				{
					CustomInfo entity = new CustomInfo();
					ReadResultset(entity, connection, rs);		// Invoking this method already sets dirty to false
					list.Add(entity);
					more = rs.ReadNext();
				}
			}

			return list;
		}

		/// <summary>
		/// Saves a CustomInfo entity to the database.
		/// </summary>
		public bool Save(
			ConnectionWrapper connection,
			CustomInfo entity
			)
		{
			// Only one branch runs. Deletion is checked before anything else, so an entity marked
			// for deletion is never created or updated. ID 0 goes to Create even when the entity
			// is not dirty. Otherwise only dirty entities are updated, and a clean one returns
			// true without touching the database.
			bool succeeded = true;

			if (succeeded)
			{
				// Save master entity first...
				if (entity.MarkedForDeletion)
					succeeded &= this.Delete(connection, entity);
				else if (entity.ID == 0)
					succeeded &= this.Create(connection, entity);
				else if (entity.IsDirty)
					succeeded &= this.Update(connection, entity);
			}

			return succeeded;
		}

		/// <summary>
		/// Saves CustomInfo entities to the database. This is the bulk save version that calls 
		/// the Save() for each row, and ensures the data gets refreshed on the screen
		/// </summary>
		/// <param name="connection">The database connection</param>
		/// <param name="entities">The entites to save</param>
		/// <returns>True if the save operation was successful.</returns>
		public bool BulkSave(ConnectionWrapper connection, List<CustomInfo> entities)
		{
			// Stops at the first failed Save. Entities before it are already written and entities
			// after it are not attempted. An empty list returns true.
			bool succeeded = true;

			foreach (CustomInfo entity in entities)
			{
				succeeded &= Save(connection, entity);
				if (!succeeded)
					break;
			}

			return succeeded;
		}

		/// <summary>
		/// Fills an existing CustomInfo entity using the values in the supplied row. It is assumed that
		/// the row is obtained as a result of a "SELECT * FROM [TABLE NAME]" kind of query.
		/// </summary>
		public void Populate(
			CustomInfo entity,
			ConnectionWrapper connection,
			DataRow row
			)
		{
			// Fills an entity the caller already holds, with the same column mapping as
			// ReadResultset. The cache is not consulted or changed.
			ArgumentValidation.CheckNull(row, "row");
			entity.ID = Sql.ReadInt(row, Schema.CustomInfo.ID);
			entity.CustomText1 = Sql.ReadString(row, Schema.CustomInfo.CustomText1);
			entity.CustomText2 = Sql.ReadString(row, Schema.CustomInfo.CustomText2);
			entity.CustomText3 = Sql.ReadString(row, Schema.CustomInfo.CustomText3);
			entity.CustomText4 = Sql.ReadString(row, Schema.CustomInfo.CustomText4);
			entity.CustomText5 = Sql.ReadString(row, Schema.CustomInfo.CustomText5);
			entity.CustomText6 = Sql.ReadString(row, Schema.CustomInfo.CustomText6);
			entity.CustomText7 = Sql.ReadString(row, Schema.CustomInfo.CustomText7);
			entity.CustomText8 = Sql.ReadString(row, Schema.CustomInfo.CustomText8);
			entity.CustomText9 = Sql.ReadString(row, Schema.CustomInfo.CustomText9);
			entity.CustomText10 = Sql.ReadString(row, Schema.CustomInfo.CustomText10);
			entity.CustomDate1 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate1);
			entity.CustomDate2 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate2);
			entity.CustomDate3 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate3);
			entity.CustomDate4 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate4);
			entity.CustomDate5 = Sql.ReadDateTime(row, Schema.CustomInfo.CustomDate5);
			entity.CustomNumber1 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber1);
			entity.CustomNumber2 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber2);
			entity.CustomNumber3 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber3);
			entity.CustomNumber4 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber4);
			entity.CustomNumber5 = Sql.ReadDouble(row, Schema.CustomInfo.CustomNumber5);
			entity.CustomCheckBox1 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox1);
			entity.CustomCheckBox2 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox2);
			entity.CustomCheckBox3 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox3);
			entity.CustomCheckBox4 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox4);
			entity.CustomCheckBox5 = Sql.ReadBoolean(row, Schema.CustomInfo.CustomCheckBox5);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.CustomInfo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.CustomInfo.LastUpdated);
			entity.IsDirty = false;
		}

		#endregion

		#region Workflow Methods

		private bool Delete(
			ConnectionWrapper connection,
			CustomInfo entity
			)
		{
			bool succeeded = true;
			// A record that SeekRecord cannot find counts as success, so deleting an entity that
			// is already gone returns true.
			ResultsetWrapper rs = this.GetResultset(connection);

			if (rs.SeekRecord(entity.ID))
			{
				succeeded &= rs.Delete();

				// The cache entry is removed only after rs.Delete reports success, so a failed
				// delete leaves the cache matching the table.
				if (succeeded && this.UseDictionary)
				{
					Dictionary<int, CustomInfo> dict = GetDictionary(connection);

					if (dict.ContainsKey(entity.ID))
						dict.Remove(entity.ID);
				}
			}

			return succeeded;
		}

		private bool Create(ConnectionWrapper connection, CustomInfo entity)
		{
			bool succeeded = true;
			ResultsetWrapper rs = this.GetResultset(connection);
			// Create runs in three steps: open a new record, write the columns, then
			// SaveNewRecord, which returns the database-assigned identity. If CreateNewRecord
			// fails, nothing is written and false is returned.
			succeeded &= rs.CreateNewRecord();

			if (succeeded)
			{
				WriteResultset(rs, entity);
				int identity = 0;
				succeeded &= rs.SaveNewRecord(out identity);

				if (succeeded)
				{
					// The caller's own object receives the new ID. For example, an entity saved
					// with ID 0 that gets identity 15 will take the Update branch on its next
					// Save.
					entity.ID = identity;
					entity.IsDirty = false;

					// A copy of the caller's object goes into the cache, not the object itself.
					if (this.UseDictionary)
					{
						Dictionary<int, CustomInfo> dict = GetDictionary(connection);
						
						// GetDictionary may have just rebuilt the cache from the table, and the
						// new row could already be in it. Without this check, Add would throw on
						// the duplicate key.
						if (!dict.ContainsKey(entity.ID))
							dict.Add(entity.ID, entity.Clone());
					}
				}
			}

			return succeeded;
		}

		private bool Update(
			ConnectionWrapper connection,
			CustomInfo entity
			)
		{
			bool succeeded = true;
			ResultsetWrapper rs = this.GetResultset(connection);
			// If the ID is not found, nothing is written, false is returned and the entity stays
			// dirty.
			succeeded &= rs.SeekRecord(entity.ID);

			if (succeeded)
			{
				this.WriteResultset(rs, entity);
				succeeded &= rs.Update();

				if (succeeded)
				{
					// IsDirty is cleared only after rs.Update reports success, so a failed update
					// can be retried by saving again.
					entity.IsDirty = false;

					if (this.UseDictionary)
					{
						// A copy of the caller's object goes into the cache. An ID that is in the
						// table but not in the cache is reported through ArgumentValidation.Fail.
						Dictionary<int, CustomInfo> dict = GetDictionary(connection);
						
						if (dict.ContainsKey(entity.ID))
							dict[entity.ID] = entity.Clone();
						else
							ArgumentValidation.Fail("Could not update CustomInfo with ID={0} in dictionary.", entity.ID);
					}
				}
			}

			return succeeded;
		}

		#endregion

	}
}
