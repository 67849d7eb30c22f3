/*
 * Loads, caches and saves ContactInfo rows through one updatable resultset per thread. Reads go
 * through a per-thread dictionary of entities keyed by ID, which is built from the whole resultset
 * on first use and rebuilt whenever the resultset has closed. Callers get clones of cached
 * entries, with CommunicationType read again through DefinitionPersistence. Save picks Delete,
 * Create or Update from the entity's flags and ID, and each of these writes through the same
 * resultset and then brings the cache into line with the database. Populate and PopulateDictionary
 * fill entities from DataRows instead, without touching the cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedule.SDK.Schema;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	/// <summary>
	/// A persistent ContactInfo.
	/// </summary>
	internal class ContactInfoPersistence : BaseEntityPersistence
	{
		/// <summary>
		/// Shared by every read and write on this instance; reopened by GetResultset once it is
		/// closed.
		/// </summary>
		private ResultsetWrapper resultset;
		/// <summary>
		/// Cache of every row keyed by ID, holding private copies that callers never receive
		/// directly; it stays valid only while the resultset stays open.
		/// </summary>
		private Dictionary<int, ContactInfo> dictionary;

		/// <summary>
		/// Each thread gets its own instance, and with it its own resultset and cache, so entities
		/// cached on one thread are not seen by another.
		/// </summary>
		[ThreadStatic]
		private static ContactInfoPersistence instance;

		/// <summary>
		/// Created lazily on first access from each thread, since a ThreadStatic field starts out
		/// null on every thread.
		/// </summary>
		public static ContactInfoPersistence Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ContactInfoPersistence();
				}

				return instance;
			}
		}

		/// <summary>
		/// Drops only the calling thread's instance; the next Instance access builds a new one
		/// whose resultset and dictionary start out empty.
		/// </summary>
		public static void KillInstance()
		{
			if (instance != null)
			{
				instance = null;
			}
		}

		/// <summary>
		/// Returns the open resultset, opening one over the ContactInfo columns when there is none
		/// yet or the last one has closed.
		/// </summary>
		private ResultsetWrapper GetResultset(ConnectionWrapper connection)
		{
			// A closed resultset is disposed before being replaced, so the old object is released
			// before a new one is opened.
			if ((resultset == null) || resultset.IsClosed)
			{
				if (resultset != null)
				{
					resultset.Dispose();
				}

				// first time we've been called on this or resultset expired
				resultset = Sql.CreateUpdateableResultset(connection,
					Schema.ContactInfo.ID,
					Schema.ContactInfo.LastName,
					Schema.ContactInfo.FirstName,
					Schema.ContactInfo.MiddleName,
					Schema.ContactInfo.Salutation,
					Schema.ContactInfo.NameSuffix,
					Schema.ContactInfo.BusinessName,
					Schema.ContactInfo.Address,
					Schema.ContactInfo.City,
					Schema.ContactInfo.State,
					Schema.ContactInfo.PostalCode,
					Schema.ContactInfo.CountryCode,
					Schema.ContactInfo.MailingAddress,
					Schema.ContactInfo.HomePhone,
					Schema.ContactInfo.WorkPhone,
					Schema.ContactInfo.MobilePhone,
					Schema.ContactInfo.OtherPhone,
					Schema.ContactInfo.Fax,
					Schema.ContactInfo.EmailAddress,
					Schema.ContactInfo.DoNotFax,
					Schema.ContactInfo.DoNotPhone,
					Schema.ContactInfo.DoNotEmail,
					Schema.ContactInfo.DoNotBulkEmail,
					Schema.ContactInfo.DoNotPostalMail,
					Schema.ContactInfo.DoNotBulkPostalMail,
					Schema.ContactInfo.CommunicationType_DefID,
					Schema.ContactInfo.DateCreated,
					Schema.ContactInfo.LastUpdated);
			}

			// Later calls reuse this object until it closes, so every method here reads and writes
			// through the same cursor position.
			return resultset;
		}

		/// <summary>
		/// Always true, so Read, ReadAll, Delete, Create and Update all take their dictionary
		/// branches.
		/// </summary>
		private bool UseDictionary
		{
			get { return true; }
		}



		/// <summary>
		/// Builds the cache by walking every row of the resultset once, and then returns the same
		/// dictionary until the resultset closes or is replaced.
		/// </summary>
		private Dictionary<int, ContactInfo> GetDictionary(ConnectionWrapper connection)
		{
			if (!this.UseDictionary)
			{
				ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
			}

			// A closed resultset throws away the whole cache, including entries added by Create or
			// Update, and every row is read again.
			if ((resultset == null) || resultset.IsClosed || (dictionary == null))
			{
				// first time we've been called on this or resultset expired
				dictionary = new Dictionary<int, ContactInfo>();
				// This local hides the field but refers to the same object, because GetResultset
				// stores what it returns in the field.
				ResultsetWrapper resultset = GetResultset(connection);
				// An empty table gives ReadFirst false and leaves an empty dictionary.
				bool foundRecord = resultset.ReadFirst();
				while (foundRecord)
				{
					ContactInfo entity = new ContactInfo();
					ReadResultset(entity, connection, resultset);
					// Dictionary.Add throws if two rows have the same ID.
					dictionary.Add(entity.ID, entity);
					// ReadNext moves the shared cursor, so after the build it is left past the
					// last row.
					foundRecord = resultset.ReadNext();
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Fills a dictionary supplied by the caller from a DataTable and leaves this instance's
		/// cache alone.
		/// </summary>
		internal void PopulateDictionary(Dictionary<int, ContactInfo> dictionary, ConnectionWrapper connection, DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				ContactInfo entity = new ContactInfo();

				entity.ID = Sql.ReadInt(row, Schema.ContactInfo.ID);
				entity.LastName = Sql.ReadString(row, Schema.ContactInfo.LastName);
				entity.FirstName = Sql.ReadString(row, Schema.ContactInfo.FirstName);
				entity.MiddleName = Sql.ReadString(row, Schema.ContactInfo.MiddleName);
				entity.Salutation = Sql.ReadString(row, Schema.ContactInfo.Salutation);
				entity.NameSuffix = Sql.ReadString(row, Schema.ContactInfo.NameSuffix);
				entity.BusinessName = Sql.ReadString(row, Schema.ContactInfo.BusinessName);
				entity.Address = Sql.ReadString(row, Schema.ContactInfo.Address);
				entity.City = Sql.ReadString(row, Schema.ContactInfo.City);
				entity.State = Sql.ReadString(row, Schema.ContactInfo.State);
				entity.PostalCode = Sql.ReadString(row, Schema.ContactInfo.PostalCode);
				entity.CountryCode = Sql.ReadString(row, Schema.ContactInfo.CountryCode);
				entity.MailingAddress = Sql.ReadString(row, Schema.ContactInfo.MailingAddress);
				entity.HomePhone = Sql.ReadString(row, Schema.ContactInfo.HomePhone);
				entity.WorkPhone = Sql.ReadString(row, Schema.ContactInfo.WorkPhone);
				entity.MobilePhone = Sql.ReadString(row, Schema.ContactInfo.MobilePhone);
				entity.OtherPhone = Sql.ReadString(row, Schema.ContactInfo.OtherPhone);
				entity.Fax = Sql.ReadString(row, Schema.ContactInfo.Fax);
				entity.EmailAddress = Sql.ReadString(row, Schema.ContactInfo.EmailAddress);
				entity.DoNotFax = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotFax);
				entity.DoNotPhone = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPhone);
				entity.DoNotEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotEmail);
				entity.DoNotBulkEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkEmail);
				entity.DoNotPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPostalMail);
				entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkPostalMail);
				// Each row costs one DefinitionPersistence lookup to turn the stored definition ID
				// into a CommunicationType object.
				entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ContactInfo.CommunicationType_DefID));
				entity.DateCreated = Sql.ReadDateTime(row, Schema.ContactInfo.DateCreated);
				entity.LastUpdated = Sql.ReadDateTime(row, Schema.ContactInfo.LastUpdated);
				// Cleared after every field is set, so the new entity counts as unchanged once it
				// is loaded.
				entity.IsDirty = false;

				// The first row with a given ID wins; later rows with the same ID, and IDs the
				// dictionary already held, are skipped instead of throwing.
				if (!dictionary.ContainsKey(entity.ID))
				{
					dictionary.Add(entity.ID, entity);
				}
			}
		}

		/// <summary>
		/// Copies the row under the resultset's current cursor position into the entity, so the
		/// caller has to position the cursor first.
		/// </summary>
		private void ReadResultset(ContactInfo entity, ConnectionWrapper connection, ResultsetWrapper resultset)
		{
		  ArgumentValidation.CheckNull(resultset, "resultset");
	
			entity.ID = Sql.ReadInt(resultset, Schema.ContactInfo.ID);
			entity.LastName = Sql.ReadString(resultset, Schema.ContactInfo.LastName);
			entity.FirstName = Sql.ReadString(resultset, Schema.ContactInfo.FirstName);
			entity.MiddleName = Sql.ReadString(resultset, Schema.ContactInfo.MiddleName);
			entity.Salutation = Sql.ReadString(resultset, Schema.ContactInfo.Salutation);
			entity.NameSuffix = Sql.ReadString(resultset, Schema.ContactInfo.NameSuffix);
			entity.BusinessName = Sql.ReadString(resultset, Schema.ContactInfo.BusinessName);
			entity.Address = Sql.ReadString(resultset, Schema.ContactInfo.Address);
			entity.City = Sql.ReadString(resultset, Schema.ContactInfo.City);
			entity.State = Sql.ReadString(resultset, Schema.ContactInfo.State);
			entity.PostalCode = Sql.ReadString(resultset, Schema.ContactInfo.PostalCode);
			entity.CountryCode = Sql.ReadString(resultset, Schema.ContactInfo.CountryCode);
			entity.MailingAddress = Sql.ReadString(resultset, Schema.ContactInfo.MailingAddress);
			entity.HomePhone = Sql.ReadString(resultset, Schema.ContactInfo.HomePhone);
			entity.WorkPhone = Sql.ReadString(resultset, Schema.ContactInfo.WorkPhone);
			entity.MobilePhone = Sql.ReadString(resultset, Schema.ContactInfo.MobilePhone);
			entity.OtherPhone = Sql.ReadString(resultset, Schema.ContactInfo.OtherPhone);
			entity.Fax = Sql.ReadString(resultset, Schema.ContactInfo.Fax);
			entity.EmailAddress = Sql.ReadString(resultset, Schema.ContactInfo.EmailAddress);
			entity.DoNotFax = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotFax);
			entity.DoNotPhone = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotPhone);
			entity.DoNotEmail = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotEmail);
			entity.DoNotBulkEmail = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotBulkEmail);
			entity.DoNotPostalMail = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotPostalMail);
			entity.DoNotBulkPostalMail = Sql.ReadBoolean(resultset, Schema.ContactInfo.DoNotBulkPostalMail);
			// Resolved through DefinitionPersistence from the stored ID; Read and ReadAll look
			// this value up again from the copy's ID.
			entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.ContactInfo.CommunicationType_DefID));
			entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ContactInfo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ContactInfo.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Writes every column except ID into the current row of the resultset, which the caller
		/// has already positioned on an existing row or a new record.
		/// </summary>
		private void WriteResultset(ResultsetWrapper resultset, ContactInfo entity)
		{
			Sql.Write(resultset, Schema.ContactInfo.LastName, entity.LastName);
			Sql.Write(resultset, Schema.ContactInfo.FirstName, entity.FirstName);
			Sql.Write(resultset, Schema.ContactInfo.MiddleName, entity.MiddleName);
			Sql.Write(resultset, Schema.ContactInfo.Salutation, entity.Salutation);
			Sql.Write(resultset, Schema.ContactInfo.NameSuffix, entity.NameSuffix);
			Sql.Write(resultset, Schema.ContactInfo.BusinessName, entity.BusinessName);
			Sql.Write(resultset, Schema.ContactInfo.Address, entity.Address);
			Sql.Write(resultset, Schema.ContactInfo.City, entity.City);
			Sql.Write(resultset, Schema.ContactInfo.State, entity.State);
			Sql.Write(resultset, Schema.ContactInfo.PostalCode, entity.PostalCode);
			Sql.Write(resultset, Schema.ContactInfo.CountryCode, entity.CountryCode);
			Sql.Write(resultset, Schema.ContactInfo.MailingAddress, entity.MailingAddress);
			Sql.Write(resultset, Schema.ContactInfo.HomePhone, entity.HomePhone);
			Sql.Write(resultset, Schema.ContactInfo.WorkPhone, entity.WorkPhone);
			Sql.Write(resultset, Schema.ContactInfo.MobilePhone, entity.MobilePhone);
			Sql.Write(resultset, Schema.ContactInfo.OtherPhone, entity.OtherPhone);
			Sql.Write(resultset, Schema.ContactInfo.Fax, entity.Fax);
			Sql.Write(resultset, Schema.ContactInfo.EmailAddress, entity.EmailAddress);
			Sql.Write(resultset, Schema.ContactInfo.DoNotFax, entity.DoNotFax);
			Sql.Write(resultset, Schema.ContactInfo.DoNotPhone, entity.DoNotPhone);
			Sql.Write(resultset, Schema.ContactInfo.DoNotEmail, entity.DoNotEmail);
			Sql.Write(resultset, Schema.ContactInfo.DoNotBulkEmail, entity.DoNotBulkEmail);
			Sql.Write(resultset, Schema.ContactInfo.DoNotPostalMail, entity.DoNotPostalMail);
			Sql.Write(resultset, Schema.ContactInfo.DoNotBulkPostalMail, entity.DoNotBulkPostalMail);
			// Only the definition's ID is stored, and a null CommunicationType throws here.
			Sql.Write(resultset, Schema.ContactInfo.CommunicationType_DefID, entity.CommunicationType.ID);
			// An ID of 0 means the row is new, so DateCreated is stamped only on insert. For
			// example, Create calls this before assigning the new ID, while Update keeps the
			// stored creation date and only refreshes LastUpdated.
			if (entity.ID == 0)
				Sql.Write(resultset, Schema.ContactInfo.DateCreated, DateTime.Now);
			Sql.Write(resultset, Schema.ContactInfo.LastUpdated, DateTime.Now);
		}

		/// <summary>
		/// Never returns null; for an ID that is not cached, the result is a new, blank
		/// ContactInfo.
		/// </summary>
		public ContactInfo Read(ConnectionWrapper connection, int id)
		{
			ContactInfo entity = null;

			if (this.UseDictionary)
			{
				Dictionary<int, ContactInfo> dictionary = GetDictionary(connection);
				if (dictionary.ContainsKey(id))
				{
					// Cloned so that changes the caller makes do not reach the cached copy until
					// Save runs.
					entity = dictionary[id].Clone();
					// CommunicationType is read again from its ID so the caller gets the
					// definition as DefinitionPersistence now returns it, not the object held in
					// the cache.
					entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, entity.CommunicationType.ID);
					// Cleared again because the CommunicationType assignment above comes after the
					// clone.
					entity.IsDirty = false;
				}
				else
				{
					// Misses are not cached, so asking again for the same missing ID repeats the
					// lookup.
					entity = new ContactInfo();
				}
			}
			else
			{
				ResultsetWrapper resultset = GetResultset(connection);
				entity = new ContactInfo();
				// SeekRecord moves the shared cursor; on a miss the blank entity is returned as it
				// was created.
				if (resultset.SeekRecord(id))
				{
					ReadResultset(entity, connection, resultset);
					entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, entity.CommunicationType.ID);
					entity.IsDirty = false;
				}
			}

			return entity;
		}

		/// <summary>
		/// Returns one fresh copy for each cached row, in the dictionary's enumeration order, so
		/// editing the list changes neither the cache nor the database.
		/// </summary>
		internal List<ContactInfo> ReadAll(ConnectionWrapper connection)
		{
			List<ContactInfo> entityList = new List<ContactInfo>();

			if (this.UseDictionary)
			{
				Dictionary<int, ContactInfo> dictionary = GetDictionary(connection);
				foreach (ContactInfo entity in dictionary.Values)
				{
					ContactInfo clone = entity.Clone();
					// Each copy costs one DefinitionPersistence read, the same lookup Read
					// performs.
					clone.CommunicationType = DefinitionPersistence.Instance.Read(connection, clone.CommunicationType.ID);
					clone.IsDirty = false;
					entityList.Add(clone);
				}
			}
			else
			{
				ResultsetWrapper resultset = GetResultset(connection);
				bool foundRecord = resultset.ReadFirst();
				while (foundRecord)
				{
					ContactInfo entity = new ContactInfo();
					ReadResultset(entity, connection, resultset);
					entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, entity.CommunicationType.ID);
					entity.IsDirty = false;
					entityList.Add(entity);
					foundRecord = resultset.ReadNext();
				}
			}

			return entityList;
		}

		/// <summary>
		/// Chooses the action in this order: deletion first, then insert when ID is 0, then update
		/// only when dirty. For example, an entity with ID 12 that is neither marked nor dirty
		/// causes no database work and returns true, and an entity with ID 0 that is marked for
		/// deletion goes to Delete, not Create.
		/// </summary>
		public bool Save(ConnectionWrapper connection, ContactInfo entity)
		{
			bool success = true;

			if (success)
			{
				if (entity.MarkedForDeletion)
				{
					success = success && this.Delete(connection, entity);
				}
				else
				{
					if (entity.ID == 0)
					{
						success = success && this.Create(connection, entity);
					}
					else
					{
						if (entity.IsDirty)
						{
							success = success && this.Update(connection, entity);
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Saves in list order and stops at the first failure; earlier saves are not undone, and an
		/// empty list returns true.
		/// </summary>
		public bool BulkSave(ConnectionWrapper connection, List<ContactInfo> entities)
		{
			bool success = true;

			foreach (ContactInfo entity in entities)
			{
				success = success && this.Save(connection, entity);
				if (!success)
				{
					break;
				}
			}

			return success;
		}

		/// <summary>
		/// Fills an entity the caller supplies from one DataRow, resolving CommunicationType; the
		/// entity is not added to the cache.
		/// </summary>
		public void Populate(ContactInfo entity, ConnectionWrapper connection, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
	
			entity.ID = Sql.ReadInt(row, Schema.ContactInfo.ID);
			entity.LastName = Sql.ReadString(row, Schema.ContactInfo.LastName);
			entity.FirstName = Sql.ReadString(row, Schema.ContactInfo.FirstName);
			entity.MiddleName = Sql.ReadString(row, Schema.ContactInfo.MiddleName);
			entity.Salutation = Sql.ReadString(row, Schema.ContactInfo.Salutation);
			entity.NameSuffix = Sql.ReadString(row, Schema.ContactInfo.NameSuffix);
			entity.BusinessName = Sql.ReadString(row, Schema.ContactInfo.BusinessName);
			entity.Address = Sql.ReadString(row, Schema.ContactInfo.Address);
			entity.City = Sql.ReadString(row, Schema.ContactInfo.City);
			entity.State = Sql.ReadString(row, Schema.ContactInfo.State);
			entity.PostalCode = Sql.ReadString(row, Schema.ContactInfo.PostalCode);
			entity.CountryCode = Sql.ReadString(row, Schema.ContactInfo.CountryCode);
			entity.MailingAddress = Sql.ReadString(row, Schema.ContactInfo.MailingAddress);
			entity.HomePhone = Sql.ReadString(row, Schema.ContactInfo.HomePhone);
			entity.WorkPhone = Sql.ReadString(row, Schema.ContactInfo.WorkPhone);
			entity.MobilePhone = Sql.ReadString(row, Schema.ContactInfo.MobilePhone);
			entity.OtherPhone = Sql.ReadString(row, Schema.ContactInfo.OtherPhone);
			entity.Fax = Sql.ReadString(row, Schema.ContactInfo.Fax);
			entity.EmailAddress = Sql.ReadString(row, Schema.ContactInfo.EmailAddress);
			entity.DoNotFax = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotFax);
			entity.DoNotPhone = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPhone);
			entity.DoNotEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotEmail);
			entity.DoNotBulkEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkEmail);
			entity.DoNotPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPostalMail);
			entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkPostalMail);
			entity.CommunicationType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ContactInfo.CommunicationType_DefID));
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ContactInfo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ContactInfo.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Like Populate but without the DefinitionPersistence lookup, so CommunicationType keeps
		/// whatever value the entity already had.
		/// </summary>
		internal void PopulateNoChildren(ContactInfo entity, DataRow row)
		{
			ArgumentValidation.CheckNull(row, "row");
	
			entity.ID = Sql.ReadInt(row, Schema.ContactInfo.ID);
			entity.LastName = Sql.ReadString(row, Schema.ContactInfo.LastName);
			entity.FirstName = Sql.ReadString(row, Schema.ContactInfo.FirstName);
			entity.MiddleName = Sql.ReadString(row, Schema.ContactInfo.MiddleName);
			entity.Salutation = Sql.ReadString(row, Schema.ContactInfo.Salutation);
			entity.NameSuffix = Sql.ReadString(row, Schema.ContactInfo.NameSuffix);
			entity.BusinessName = Sql.ReadString(row, Schema.ContactInfo.BusinessName);
			entity.Address = Sql.ReadString(row, Schema.ContactInfo.Address);
			entity.City = Sql.ReadString(row, Schema.ContactInfo.City);
			entity.State = Sql.ReadString(row, Schema.ContactInfo.State);
			entity.PostalCode = Sql.ReadString(row, Schema.ContactInfo.PostalCode);
			entity.CountryCode = Sql.ReadString(row, Schema.ContactInfo.CountryCode);
			entity.MailingAddress = Sql.ReadString(row, Schema.ContactInfo.MailingAddress);
			entity.HomePhone = Sql.ReadString(row, Schema.ContactInfo.HomePhone);
			entity.WorkPhone = Sql.ReadString(row, Schema.ContactInfo.WorkPhone);
			entity.MobilePhone = Sql.ReadString(row, Schema.ContactInfo.MobilePhone);
			entity.OtherPhone = Sql.ReadString(row, Schema.ContactInfo.OtherPhone);
			entity.Fax = Sql.ReadString(row, Schema.ContactInfo.Fax);
			entity.EmailAddress = Sql.ReadString(row, Schema.ContactInfo.EmailAddress);
			entity.DoNotFax = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotFax);
			entity.DoNotPhone = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPhone);
			entity.DoNotEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotEmail);
			entity.DoNotBulkEmail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkEmail);
			entity.DoNotPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotPostalMail);
			entity.DoNotBulkPostalMail = Sql.ReadBoolean(row, Schema.ContactInfo.DoNotBulkPostalMail);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ContactInfo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ContactInfo.LastUpdated);
			entity.IsDirty = false;
		}

		/// <summary>
		/// Removes the row and its cache entry. If no row has that ID, nothing is deleted and the
		/// result is still true.
		/// </summary>
		private bool Delete(ConnectionWrapper connection, ContactInfo entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// SeekRecord positions the shared cursor; the cache is only touched after the database
			// delete reports success.
			if (resultset.SeekRecord(entity.ID))
			{
		  		// A failed delete leaves the cached entry in place and returns false.
		  		success = success && resultset.Delete();
				if (success && this.UseDictionary)
				{
					// GetDictionary rebuilds from the database if the resultset closed, in which
					// case the deleted row is absent and ContainsKey guards the Remove.
					Dictionary<int, ContactInfo> dictionary = this.GetDictionary(connection);
					if (dictionary.ContainsKey(entity.ID))
					{
						dictionary.Remove(entity.ID);
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Inserts a new row and then gives the caller's entity the ID the database assigned, so a
		/// later Save of the same object takes the Update path.
		/// </summary>
		private bool Create(ConnectionWrapper connection, ContactInfo entity)
		{
			bool success = true;
			ResultsetWrapper resultset = this.GetResultset(connection);
			// CreateNewRecord positions the resultset on a blank row that WriteResultset then
			// fills in.
			success = success && resultset.CreateNewRecord();
			if (success)
			{
				// Runs while entity.ID is still 0, which is what makes WriteResultset stamp
				// DateCreated.
				this.WriteResultset(resultset, entity);
				int id = 0;
				// If SaveNewRecord fails, the entity keeps ID 0 and its dirty flag, so it can be
				// saved again as a new record.
				success = success && resultset.SaveNewRecord(out id);
				if (success)
				{
					entity.ID = id;
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, ContactInfo> dictionary = this.GetDictionary(connection);
						// If the resultset had closed, GetDictionary has just reloaded every row,
						// new one included; the guard keeps Add from throwing on that duplicate
						// ID.
						if (!dictionary.ContainsKey(entity.ID))
						{
							// A copy of the saved object, not the object itself, becomes the cached entry.
							dictionary.Add(entity.ID, entity.Clone());
						}
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Writes a dirty entity over its existing row and replaces the cached copy. It returns
		/// false without writing when SeekRecord finds no row with that ID.
		/// </summary>
		private bool Update(ConnectionWrapper connection, ContactInfo entity)
		{
			bool success = true;
			ResultsetWrapper resultset = GetResultset(connection);
			success = success && resultset.SeekRecord(entity.ID);
			if (success)
			{
				WriteResultset(resultset, entity);
				// The entity stays dirty if the database update fails, so a later Save tries
				// again.
				success = success && resultset.Update();
				if (success)
				{
					entity.IsDirty = false;
					if (this.UseDictionary)
					{
						Dictionary<int, ContactInfo> dictionary = this.GetDictionary(connection);
						if (dictionary.ContainsKey(entity.ID))
						{
							// A copy of the saved object replaces the cached entry.
							dictionary[entity.ID] = entity.Clone();
						}
						else
						{
							// An ID that is in the database but not in the cache is reported
							// through ArgumentValidation.Fail after the database update has
							// already succeeded.
							ArgumentValidation.Fail("Could not update ContactInfo with ID={0} in dictionary.", entity.ID);
						}
					}
				}
			}

			return success;
		}
	}
}
