/*
 * Loads, caches and saves FilterEntry records through an updateable SQL resultset over the
 * FilterEntry table. Each thread gets its own FilterEntryPersistence through Instance, and with it
 * its own resultset and its own dictionary cache keyed by entry ID. Reads go through
 * GetDictionary, which fills the cache from every row the first time and again whenever the
 * resultset is found missing or closed. Callers get clones whose four Definition references are
 * reloaded from DefinitionPersistence. Save picks delete, create or update for an entity, and each
 * writes through the same resultset, changing the cache only after the database call has
 * succeeded.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.FilterInfo {
    using System;
    using System.Data;
    using System.Collections.Generic;
    using TORSATRA.Framework.SDK;
    using TORSATRA.SqlDriver.SDK;
    using TORSATRA.SnapSchedule.SDK.Schema;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities;
    using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

    internal class FilterEntryPersistence : BaseEntityPersistence {
				/// <summary>
				/// Opened lazily by GetResultset and shared by reads and writes; when GetDictionary
				/// finds it missing or closed, it also rebuilds the cache.
				/// </summary>
				private ResultsetWrapper resultset;
				/// <summary>
				/// Maps entry ID to a cached entity; Read and ReadAll hand out clones of these
				/// objects rather than the cached objects themselves.
				/// </summary>
				private Dictionary<int, FilterEntry> dictionary;
				/// <summary>
				/// ThreadStatic gives each thread its own instance, so the resultset and cache are
				/// never shared between threads; a field initializer would run on only one thread,
				/// which is why Instance creates the object on first access instead.
				/// </summary>
				[ThreadStatic]
				private static FilterEntryPersistence instance;

				/// <summary>
				/// Creates the current thread's instance on first access; later calls on the same
				/// thread return that same object.
				/// </summary>
				public static FilterEntryPersistence Instance {
								get {
												if (FilterEntryPersistence.instance == null) {
																FilterEntryPersistence.instance = new FilterEntryPersistence();
												}
												return FilterEntryPersistence.instance;
								}
				}

				/// <summary>
				/// Affects only the current thread; the next Instance call on that thread builds a
				/// new object with no resultset and a null cache, which the next read fills from
				/// the database.
				/// </summary>
				public static void KillInstance() {
								if (FilterEntryPersistence.instance != null) {
												FilterEntryPersistence.instance = null;
								}
				}

				/// <summary>
				/// Reuses the open resultset; a closed one is disposed and replaced by a new
				/// updateable resultset over the seventeen listed columns.
				/// </summary>
				private ResultsetWrapper GetResultset(ConnectionWrapper connection) {
								if (this.resultset == null || this.resultset.IsClosed) {
												if (this.resultset != null) {
																this.resultset.Dispose();
												}
												this.resultset = Sql.CreateUpdateableResultset(connection, Schema.FilterEntry.ID, Schema.FilterEntry.FilterID, Schema.FilterEntry.ShiftID, Schema.FilterEntry.ShiftLocationID, Schema.FilterEntry.ShiftCategory_DefID, Schema.FilterEntry.ApplyShiftIsActive, Schema.FilterEntry.ShiftIsActive, Schema.FilterEntry.EmployeeID, Schema.FilterEntry.Position_DefID, Schema.FilterEntry.Team_DefID, Schema.FilterEntry.EmployeeLocationID, Schema.FilterEntry.EmployeeHomeLocationID, Schema.FilterEntry.Skill_DefID, Schema.FilterEntry.ApplyEmployeeIsActive, Schema.FilterEntry.EmployeeIsActive, Schema.FilterEntry.DateCreated, Schema.FilterEntry.LastUpdated);
								}
								return this.resultset;
				}

    #region UseDictionary
				/// <summary>
				/// Returns true, so Read and ReadAll serve entities from the cache, and Delete,
				/// Create and Update keep it in step with the table.
				/// </summary>
				private bool UseDictionary {
					get {
						return true;
					}
				}

				/// <summary>
				/// The state of the shared resultset is checked before GetResultset reopens it, so
				/// a closed or missing resultset always forces a full reload along with a null
				/// cache. Each row is turned into an entity by ReadResultset, which also loads its
				/// four definitions.
				/// </summary>
				private Dictionary<int, FilterEntry> GetDictionary(ConnectionWrapper connection) {
                    if (!this.UseDictionary) {
                        ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
                    }
								if (this.resultset == null || this.resultset.IsClosed || this.dictionary == null) {
									// A fresh dictionary is used for each reload so that entries
									// for rows no longer in the table do not survive it.
									this.dictionary = new Dictionary<int, FilterEntry>();
									ResultsetWrapper resultset = this.GetResultset(connection);
									// On an empty table ReadFirst returns false, leaving an empty
									// but non-null cache that is not reloaded until the resultset
									// closes.
									bool ok = resultset.ReadFirst();
									while (ok) {
										FilterEntry entity = new FilterEntry();
										this.ReadResultset(entity, connection, resultset);
											// Add throws on a repeated ID, which ends the reload
											// with the cache only partly filled.
											this.dictionary.Add(entity.ID, entity);
										ok = resultset.ReadNext();
									}
							   	}
								return this.dictionary;
				}

				/// <summary>
				/// Fills the caller's dictionary, not the cache, from a DataTable with the same
				/// columns. A row whose ID is already a key is skipped, so with two rows for ID 7
				/// the first one read is kept. Shift, employee and locations are built from their
				/// IDs alone, while the four definitions are fetched from DefinitionPersistence for
				/// every row.
				/// </summary>
				internal void PopulateDictionary(Dictionary<int, FilterEntry> dictionary, ConnectionWrapper connection, DataTable table) {
					foreach (DataRow row in table.Rows) {
									FilterEntry entity = new FilterEntry();
									entity.ID = Sql.ReadInt(row, Schema.FilterEntry.ID);
									entity.FilterID = Sql.ReadInt(row, Schema.FilterEntry.FilterID);
									entity.Shift = new ShiftInfo.Shift(Sql.ReadInt(row, Schema.FilterEntry.ShiftID));
									entity.ShiftLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.ShiftLocationID));
									entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.ShiftCategory_DefID));
									entity.ApplyShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyShiftIsActive);
									entity.ShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ShiftIsActive);
									entity.Employee = new EmployeeInfo.Employee(Sql.ReadInt(row, Schema.FilterEntry.EmployeeID));
									entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Position_DefID));
									entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Team_DefID));
									entity.EmployeeLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.EmployeeLocationID));
									entity.EmployeeHomeLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.EmployeeHomeLocationID));
									entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Skill_DefID));
									entity.ApplyEmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyEmployeeIsActive);
									entity.EmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.EmployeeIsActive);
									entity.DateCreated = Sql.ReadDateTime(row, Schema.FilterEntry.DateCreated);
									entity.LastUpdated = Sql.ReadDateTime(row, Schema.FilterEntry.LastUpdated);
									entity.IsDirty = false;
										if (!dictionary.ContainsKey(entity.ID)) {
											dictionary.Add(entity.ID, entity);
										}
						}
				}
    #endregion

				/// <summary>
				/// Copies the resultset's current row into entity, so the caller must first
				/// position it with ReadFirst, ReadNext or SeekRecord. Shift, employee and the two
				/// kinds of location get objects built from their IDs only, whereas each definition
				/// is read in full through DefinitionPersistence.
				/// </summary>
				private void ReadResultset(FilterEntry entity, ConnectionWrapper connection, ResultsetWrapper resultset) {
					ArgumentValidation.CheckNull(resultset, "resultset");
								entity.ID = Sql.ReadInt(resultset, Schema.FilterEntry.ID);
								entity.FilterID = Sql.ReadInt(resultset, Schema.FilterEntry.FilterID);
								entity.Shift = new ShiftInfo.Shift(Sql.ReadInt(resultset, Schema.FilterEntry.ShiftID));
								entity.ShiftLocation = new BusinessInfo.Location(Sql.ReadInt(resultset, Schema.FilterEntry.ShiftLocationID));
								entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.FilterEntry.ShiftCategory_DefID));
								entity.ApplyShiftIsActive = Sql.ReadBoolean(resultset, Schema.FilterEntry.ApplyShiftIsActive);
								entity.ShiftIsActive = Sql.ReadBoolean(resultset, Schema.FilterEntry.ShiftIsActive);
								entity.Employee = new EmployeeInfo.Employee(Sql.ReadInt(resultset, Schema.FilterEntry.EmployeeID));
								entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.FilterEntry.Position_DefID));
								entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.FilterEntry.Team_DefID));
								entity.EmployeeLocation = new BusinessInfo.Location(Sql.ReadInt(resultset, Schema.FilterEntry.EmployeeLocationID));
								entity.EmployeeHomeLocation = new BusinessInfo.Location(Sql.ReadInt(resultset, Schema.FilterEntry.EmployeeHomeLocationID));
								entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.FilterEntry.Skill_DefID));
								entity.ApplyEmployeeIsActive = Sql.ReadBoolean(resultset, Schema.FilterEntry.ApplyEmployeeIsActive);
								entity.EmployeeIsActive = Sql.ReadBoolean(resultset, Schema.FilterEntry.EmployeeIsActive);
								entity.DateCreated = Sql.ReadDateTime(resultset, Schema.FilterEntry.DateCreated);
								entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.FilterEntry.LastUpdated);
								// Set after every property so the loaded entity counts as
								// unchanged, whatever the assignments above did to IsDirty.
								entity.IsDirty = false;
				}

				/// <summary>
				/// Writes every column except ID onto the resultset's current row; each referenced
				/// object must be non-null because its ID is read. DateCreated is written only
				/// while entity.ID is 0, that is from Create, so an update keeps the stored
				/// creation time, while LastUpdated gets the local time on every write. Neither
				/// timestamp is copied back into entity.
				/// </summary>
				private void WriteResultset(ResultsetWrapper resultset, FilterEntry entity) {
								Sql.Write(resultset, Schema.FilterEntry.FilterID, entity.FilterID);
								Sql.Write(resultset, Schema.FilterEntry.ShiftID, entity.Shift.ID);
								Sql.Write(resultset, Schema.FilterEntry.ShiftLocationID, entity.ShiftLocation.ID);
								Sql.Write(resultset, Schema.FilterEntry.ShiftCategory_DefID, entity.ShiftCategory.ID);
								Sql.Write(resultset, Schema.FilterEntry.ApplyShiftIsActive, entity.ApplyShiftIsActive);
								Sql.Write(resultset, Schema.FilterEntry.ShiftIsActive, entity.ShiftIsActive);
								Sql.Write(resultset, Schema.FilterEntry.EmployeeID, entity.Employee.ID);
								Sql.Write(resultset, Schema.FilterEntry.Position_DefID, entity.Position.ID);
								Sql.Write(resultset, Schema.FilterEntry.Team_DefID, entity.Team.ID);
								Sql.Write(resultset, Schema.FilterEntry.EmployeeLocationID, entity.EmployeeLocation.ID);
								Sql.Write(resultset, Schema.FilterEntry.EmployeeHomeLocationID, entity.EmployeeHomeLocation.ID);
								Sql.Write(resultset, Schema.FilterEntry.Skill_DefID, entity.Skill.ID);
								Sql.Write(resultset, Schema.FilterEntry.ApplyEmployeeIsActive, entity.ApplyEmployeeIsActive);
								Sql.Write(resultset, Schema.FilterEntry.EmployeeIsActive, entity.EmployeeIsActive);
								if (entity.ID == 0) {
												Sql.Write(resultset, Schema.FilterEntry.DateCreated, System.DateTime.Now);
								}
								Sql.Write(resultset, Schema.FilterEntry.LastUpdated, System.DateTime.Now);
				}

				/// <summary>
				/// Looks id up in the cache and returns a clone of the cached entity, not the
				/// entity itself, with its four definitions read again from DefinitionPersistence
				/// instead of taken from the cached copy. An id that is not cached yields a new
				/// FilterEntry rather than null.
				/// </summary>
				public FilterEntry Read(ConnectionWrapper connection, int id) {
								FilterEntry entity = null;
							if (this.UseDictionary) {
								Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
								if (dictionary.ContainsKey(id)) {
									entity = dictionary[id].Clone();
										entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
										entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
										entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
										entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
										entity.IsDirty = false;
								} else {
										entity = new FilterEntry();
								}
							} else {
								ResultsetWrapper resultset = this.GetResultset(connection);
								entity = new FilterEntry();
								if (resultset.SeekRecord(id)) {
												this.ReadResultset(entity, connection, resultset);
													entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
													entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
													entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
													entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
													entity.IsDirty = false;
								}
							}
								return entity;
				}

				/// <summary>
				/// Returns one clone per cached entry, in the dictionary's enumeration order, each
				/// with its definitions reloaded as in Read; an empty table gives an empty list.
				/// </summary>
				internal List<FilterEntry> ReadAll(ConnectionWrapper connection) {
								List<FilterEntry> list = new List<FilterEntry>();
							if (this.UseDictionary) {
								Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
								foreach (FilterEntry item in dictionary.Values) {
									FilterEntry entity = item.Clone();
										entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
										entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
										entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
										entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
										entity.IsDirty = false;
									list.Add(entity);
								}
							} else {
								ResultsetWrapper resultset = this.GetResultset(connection);
								bool ok = resultset.ReadFirst();
								while (ok) {
									FilterEntry entity = new FilterEntry();
												this.ReadResultset(entity, connection, resultset);
													entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, entity.ShiftCategory.ID);
													entity.Position = DefinitionPersistence.Instance.Read(connection, entity.Position.ID);
													entity.Team = DefinitionPersistence.Instance.Read(connection, entity.Team.ID);
													entity.Skill = DefinitionPersistence.Instance.Read(connection, entity.Skill.ID);
													entity.IsDirty = false;
									list.Add(entity);
									ok = resultset.ReadNext();
								}
							}
								return list;
				}

				internal List<FilterEntry> ReadAll(ConnectionWrapper connection, List<Filter> parents) {
					return this.ReadAll(connection);
				}

				/// <summary>
				/// Deletion takes precedence: an entity marked for deletion is deleted even when it
				/// is dirty or its ID is 0. Otherwise an ID of 0 means create, and an existing
				/// entity is updated only when IsDirty is set, so a clean existing entity returns
				/// true with no database work.
				/// </summary>
				public bool Save(ConnectionWrapper connection, FilterEntry entity) {
								bool ok = true;
								if (ok) {
												if (entity.MarkedForDeletion) {
																ok &= this.Delete(connection, entity);
												} else if (entity.ID == 0) {
																ok &= this.Create(connection, entity);
												} else if (entity.IsDirty) {
																ok &= this.Update(connection, entity);
												}
								}
								return ok;
				}

				/// <summary>
				/// Saves in list order and stops at the first failure, returning false; entities
				/// saved before it stay saved and later ones are not attempted. An empty list
				/// returns true.
				/// </summary>
				public bool BulkSave(ConnectionWrapper connection, List<FilterEntry> entities) {
								bool ok = true;
								foreach (FilterEntry entity in entities) {
									ok &= this.Save(connection, entity);
									if (!ok) break;
								}
								return ok;
				}

				/// <summary>
				/// Maps a DataRow the same way ReadResultset maps the current resultset row; the
				/// cache is left untouched.
				/// </summary>
				public void Populate(FilterEntry entity, ConnectionWrapper connection, DataRow row) {
					ArgumentValidation.CheckNull(row, "row");
								entity.ID = Sql.ReadInt(row, Schema.FilterEntry.ID);
								entity.FilterID = Sql.ReadInt(row, Schema.FilterEntry.FilterID);
								entity.Shift = new ShiftInfo.Shift(Sql.ReadInt(row, Schema.FilterEntry.ShiftID));
								entity.ShiftLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.ShiftLocationID));
								entity.ShiftCategory = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.ShiftCategory_DefID));
								entity.ApplyShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyShiftIsActive);
								entity.ShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ShiftIsActive);
								entity.Employee = new EmployeeInfo.Employee(Sql.ReadInt(row, Schema.FilterEntry.EmployeeID));
								entity.Position = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Position_DefID));
								entity.Team = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Team_DefID));
								entity.EmployeeLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.EmployeeLocationID));
								entity.EmployeeHomeLocation = new BusinessInfo.Location(Sql.ReadInt(row, Schema.FilterEntry.EmployeeHomeLocationID));
								entity.Skill = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.FilterEntry.Skill_DefID));
								entity.ApplyEmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyEmployeeIsActive);
								entity.EmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.EmployeeIsActive);
								entity.DateCreated = Sql.ReadDateTime(row, Schema.FilterEntry.DateCreated);
								entity.LastUpdated = Sql.ReadDateTime(row, Schema.FilterEntry.LastUpdated);
								entity.IsDirty = false;
				}

				/// <summary>
				/// Fills only the scalar columns and timestamps. Shift, employee, both locations
				/// and the four definitions keep whatever entity already held, and no connection is
				/// needed because DefinitionPersistence is not consulted.
				/// </summary>
				internal void PopulateNoChildren(FilterEntry entity, DataRow row) {
					ArgumentValidation.CheckNull(row, "row");
								entity.ID = Sql.ReadInt(row, Schema.FilterEntry.ID);
								entity.FilterID = Sql.ReadInt(row, Schema.FilterEntry.FilterID);
								entity.ApplyShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyShiftIsActive);
								entity.ShiftIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ShiftIsActive);
								entity.ApplyEmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.ApplyEmployeeIsActive);
								entity.EmployeeIsActive = Sql.ReadBoolean(row, Schema.FilterEntry.EmployeeIsActive);
								entity.DateCreated = Sql.ReadDateTime(row, Schema.FilterEntry.DateCreated);
								entity.LastUpdated = Sql.ReadDateTime(row, Schema.FilterEntry.LastUpdated);
								entity.IsDirty = false;
				}

				/// <summary>
				/// When no record with entity.ID is found, nothing changes and true is returned.
				/// The cached entry is removed only after the database delete has succeeded.
				/// </summary>
				private bool Delete(ConnectionWrapper connection, FilterEntry entity) {
								bool ok = true;
								ResultsetWrapper resultset = this.GetResultset(connection);
								if (resultset.SeekRecord(entity.ID)) {
												ok &= resultset.Delete();
																if (ok && this.UseDictionary) {
																				Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
																				if (dictionary.ContainsKey(entity.ID)) {
																					dictionary.Remove(entity.ID);
																				}
																}
								}
								return ok;
				}

				/// <summary>
				/// Adds a row with CreateNewRecord and fills it with WriteResultset while entity.ID
				/// is still 0, so DateCreated is written. The ID reported by SaveNewRecord then
				/// becomes entity.ID. If GetDictionary reloads the cache at this point, the new row
				/// is already read from the table, which is why ContainsKey is checked before Add.
				/// </summary>
				private bool Create(ConnectionWrapper connection, FilterEntry entity) {
								bool ok = true;
								ResultsetWrapper resultset = this.GetResultset(connection);
								ok &= resultset.CreateNewRecord();
								if (ok) {
												this.WriteResultset(resultset, entity);
												int id = 0;
												ok &= resultset.SaveNewRecord(out id);
												if (ok) {
												entity.ID = id;
														entity.IsDirty = false;
																if (this.UseDictionary) {
																				Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
																				if (!dictionary.ContainsKey(entity.ID)) {
																				// A clone of the caller's object is cached.
																				// Later changes to it by the caller are visible
																				// through the cache only once they are saved.
																				dictionary.Add(entity.ID, entity.Clone());
																				}
																}
												}
								}
								return ok;
				}

				/// <summary>
				/// Returns false without writing when no record with entity.ID can be found. After
				/// a successful database update, IsDirty is cleared on the caller's object and the
				/// cached entry is replaced.
				/// </summary>
				private bool Update(ConnectionWrapper connection, FilterEntry entity) {
								bool ok = true;
								ResultsetWrapper resultset = this.GetResultset(connection);
								ok &= resultset.SeekRecord(entity.ID);
								if (ok) {
												this.WriteResultset(resultset, entity);
												ok &= resultset.Update();
												if (ok) {
														entity.IsDirty = false;
																if (this.UseDictionary) {
																				Dictionary<int, FilterEntry> dictionary = this.GetDictionary(connection);
																				if (dictionary.ContainsKey(entity.ID)) {
																				// A copy of the caller's object is now cached. An
																				// entry absent from the cache after a successful
																				// database update is reported through
																				// ArgumentValidation.Fail.
																				dictionary[entity.ID] = entity.Clone();
                                                                                } else {
                                                                                    ArgumentValidation.Fail("Could not update FilterEntry with ID={0} in dictionary.", entity.ID);
																				}
																}
												}
								}
								return ok;
				}
    }
}
