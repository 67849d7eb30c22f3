/*
 * Records one change to a database table. It holds the table name, the primary key of the affected
 * row, whether the change was a delete, when it happened, and the row's contents before and after
 * as strings. There are no child entities, so its dirty state is only the inherited flag, which
 * the setters raise when a value differs. Constructors fill the defaults, run SetDefaults and then
 * clear the flag. Clone and CopyNew copy every value onto a new object and clear the flag; CopyNew
 * also resets the ID to 0.
 */
using System;
using System.Windows.Forms;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
{
    /// <summary>
    /// Encapsulates a change in one of the developer defined tables in the database.
    /// </summary>
    public class DatabaseUpdateLog : BaseEntity
    {
    
		private int id;
		/// <summary>
		/// This is the key of the changed row in the table named by tableName, not this record's
		/// own identity, which is held in id.
		/// </summary>
		private int primaryKey;
		private bool isDeleteAction;
		/// <summary>Name of the table that was updated</summary>
		private string tableName = string.Empty;
		/// <summary>Date & Time that the data was updated</summary>
		private DateTime dateUpdated = DateTime.Today;
		/// <summary>The JSON of the previously existing row</summary>
		private string oldRecordData = string.Empty;
		/// <summary>The JSON of the new row, after it was updated.</summary>
		private string newRecordData = string.Empty;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
	
        #region Constructors
        /// <summary>
        /// Strings start empty rather than null, and dates start at midnight of today. SetDefaults
        /// then runs and the flag is cleared, so a new object reports no changes.
        /// </summary>
        public DatabaseUpdateLog() : base()
        {
            this.id = 0;
            this.tableName = string.Empty;
            this.primaryKey = 0;
            this.dateUpdated = DateTime.Today;
            this.isDeleteAction = false;
            this.oldRecordData = string.Empty;
            this.newRecordData = string.Empty;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;
            this.SetDefaults();
            base.IsDirty = false;
        }
        public DatabaseUpdateLog(
            int id
            )
            : this()
        {
            this.id = id;
            base.IsDirty = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor, then overwrites every field directly from the
        /// arguments. A null string argument is therefore stored as null despite the empty
        /// defaults. The final reset leaves the object clean.
        /// </summary>
        public DatabaseUpdateLog(
            int id,
            string tableName,
            int primaryKey,
            DateTime dateUpdated,
            bool isDeleteAction,
            string oldRecordData,
            string newRecordData,
            DateTime dateCreated,
            DateTime lastUpdated
            ) : this()
        {
            this.id = id;
            this.tableName = tableName;
            this.primaryKey = primaryKey;
            this.dateUpdated = dateUpdated;
            this.isDeleteAction = isDeleteAction;
            this.oldRecordData = oldRecordData;
            this.newRecordData = newRecordData;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            base.IsDirty = false;
        }
        #endregion
        #region Other methods
        /// <summary>
        /// Starts from a default instance and copies through the setters, each of which may raise
        /// the clone's flag, hence the reset before returning. The strings are shared references,
        /// and .NET strings cannot be modified, so neither object can change the other's text.
        /// </summary>
        public DatabaseUpdateLog Clone()
        {
            DatabaseUpdateLog clone = new DatabaseUpdateLog();
            clone.ID = this.id;
            clone.TableName = this.tableName;
            clone.PrimaryKey = this.primaryKey;
            clone.DateUpdated = this.dateUpdated;
            clone.IsDeleteAction = this.isDeleteAction;
            clone.OldRecordData = this.oldRecordData;
            clone.NewRecordData = this.newRecordData;
            clone.DateCreated = this.dateCreated;
            clone.LastUpdated = this.lastUpdated;
            clone.IsDirty = false;
            return clone;
        }
        /// <summary>
        /// Produces the same values as Clone but with ID 0, so the copy has no identity of its own
        /// while still naming the same table and primary key.
        /// </summary>
        public DatabaseUpdateLog CopyNew()
        {
            DatabaseUpdateLog newCopy = new DatabaseUpdateLog();
            newCopy.ID = 0;
            newCopy.TableName = this.tableName;
            newCopy.PrimaryKey = this.primaryKey;
            newCopy.DateUpdated = this.dateUpdated;
            newCopy.IsDeleteAction = this.isDeleteAction;
            newCopy.OldRecordData = this.oldRecordData;
            newCopy.NewRecordData = this.newRecordData;
            newCopy.DateCreated = this.dateCreated;
            newCopy.LastUpdated = this.lastUpdated;
            newCopy.IsDirty = false;
            return newCopy;
        }
        #endregion
        #region Properties
		public int ID
		{
            get { return this.id; }
            set { 
					if (this.id != value) 
					{ 
						this.id = value; 
						base.IsDirty = true; 
					}
				}
		}
		/// <summary>Name of the table that was updated</summary>
		public string TableName
		{
            get { return this.tableName; }
            set { 
					// String != compares contents, so assigning an equal string held in a
					// different instance does not raise the flag.
					if (this.tableName != value) 
					{ 
						this.tableName = value; 
						base.IsDirty = true; 
					}
				}
		}
		public int PrimaryKey
		{
            get { return this.primaryKey; }
            set { 
					if (this.primaryKey != value) 
					{ 
						this.primaryKey = value; 
						base.IsDirty = true; 
					}
				}
		}
		/// <summary>Date & Time that the data was updated</summary>
		public DateTime DateUpdated
		{
            get { return this.dateUpdated; }
            set { 
					if (this.dateUpdated != value) 
					{ 
						this.dateUpdated = value; 
						base.IsDirty = true; 
					}
				}
		}
		public bool IsDeleteAction
		{
            get { return this.isDeleteAction; }
            set { 
					if (this.isDeleteAction != value) 
					{ 
						this.isDeleteAction = value; 
						base.IsDirty = true; 
					}
				}
		}
		/// <summary>The JSON of the previously existing row</summary>
		public string OldRecordData
		{
            get { return this.oldRecordData; }
            set { 
					if (this.oldRecordData != value) 
					{ 
						this.oldRecordData = value; 
						base.IsDirty = true; 
					}
				}
		}
		/// <summary>The JSON of the new row, after it was updated.</summary>
		public string NewRecordData
		{
            get { return this.newRecordData; }
            set { 
					if (this.newRecordData != value) 
					{ 
						this.newRecordData = value; 
						base.IsDirty = true; 
					}
				}
		}
		public DateTime DateCreated
		{
            get { return this.dateCreated; }
            set { 
					if (this.dateCreated != value) 
					{ 
						this.dateCreated = value; 
						base.IsDirty = true; 
					}
				}
		}
		public DateTime LastUpdated
		{
            get { return this.lastUpdated; }
            set { 
					if (this.lastUpdated != value) 
					{ 
						this.lastUpdated = value; 
						base.IsDirty = true; 
					}
				}
		}

        #endregion

        #region IsDirty
        /// <summary>
        /// There are no child entities, so this returns the inherited flag unchanged.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool dirty = base.IsDirty;
                return dirty;
            }
        }
        #endregion
        #region ToString
        /// <summary>
        /// Always returns an empty string; none of the fields are included.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            return result;
        }
        #endregion
    }
}
