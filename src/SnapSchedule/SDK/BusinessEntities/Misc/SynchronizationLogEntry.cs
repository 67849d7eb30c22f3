/*
 * Holds one synchronization log record that pairs a local item (key, description, last-updated
 * ticks) with a remote one (key, GUID string, description, ticks), along with the entity type and
 * action held as Definition objects. Every property setter sets the base dirty flag only when the
 * new value differs from the stored one. Constructors and both copy methods clear that flag as
 * their final step, so new or copied entries start clean. The IsDirty getter also reports changes
 * inside the two Definition objects, and Clone keeps the ID while CopyNew resets it to 0.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc 
{
	#region SynchronizationLogEntry

	/// <summary>
	/// A single entry of a synchronization log.
	/// </summary>
	public class SynchronizationLogEntry : BaseEntity
	{
		#region Constructors
		
		/// <summary>
		/// Builds an empty entry with fresh Definition objects, zero keys and ticks, empty strings,
		/// and both dates at today's midnight.
		/// </summary>
		public SynchronizationLogEntry() 
		{
			#region Data Initializations
			id = 0;
			synchronizationLogID = 0;
			synchronizationEntityType = new Definition();
			synchronizationAction = new Definition();
			localKey = 0;
			localDescription = string.Empty;
			localLastUpdatedTicks = 0;
			remoteKey = 0;
			remoteGuid = string.Empty;
			remoteDescription = string.Empty;
			remoteLastUpdatedTicks = 0;
			dateCreated = DateTime.Today;
			lastUpdated = DateTime.Today;
			#endregion Data Initializations

			// Fields above are assigned directly, so none of them touch the dirty flag;
			// SetDefaults runs after them and can override any of these values.
			SetDefaults();

			// Cleared last, so the entry starts clean even if SetDefaults went through property
			// setters.
			base.IsDirty = false;

		} // public SynchronizationLogEntry()

		
		/// <summary>
		/// Stores the two given Definition references as they are, without cloning them, so the
		/// caller's objects are shared with this entry. A null argument is kept as null, which
		/// IsDirty tolerates.
		/// </summary>
		public SynchronizationLogEntry(Definition synchronizationEntityType, Definition synchronizationAction) 
		{
			#region Data Initializations
			id = 0;
			synchronizationLogID = 0;
			this.synchronizationEntityType = synchronizationEntityType;
			this.synchronizationAction = synchronizationAction;
			localKey = 0;
			localDescription = string.Empty;
			localLastUpdatedTicks = 0;
			remoteKey = 0;
			remoteGuid = string.Empty;
			remoteDescription = string.Empty;
			remoteLastUpdatedTicks = 0;
			dateCreated = DateTime.Today;
			lastUpdated = DateTime.Today;
			#endregion Data Initializations

			SetDefaults();

			base.IsDirty = false;

		} // public SynchronizationLogEntry(...)


		/// <summary>
		/// Chains to the default constructor for every other field, then sets only the ID.
		/// </summary>
		public SynchronizationLogEntry(int id) 
			: this()
		{
			this.id = id;

			base.IsDirty = false;

		} // public SynchronizationLogEntry(...)


		/// <summary>
		/// The chained default constructor first creates two Definition objects, which are then
		/// replaced by the arguments. Strings are taken as given, so a null description stays null.
		/// </summary>
		public SynchronizationLogEntry(int id, int synchronizationLogID, Definition synchronizationEntityType, Definition synchronizationAction, int localKey, string localDescription, long localLastUpdatedTicks, int remoteKey, string remoteGuid, string remoteDescription, long remoteLastUpdatedTicks, DateTime dateCreated, DateTime lastUpdated) 
			: this()
		{
			this.id = id;
			this.synchronizationLogID = synchronizationLogID;
			this.synchronizationEntityType = synchronizationEntityType;
			this.synchronizationAction = synchronizationAction;
			this.localKey = localKey;
			this.localDescription = localDescription;
			this.localLastUpdatedTicks = localLastUpdatedTicks;
			this.remoteKey = remoteKey;
			this.remoteGuid = remoteGuid;
			this.remoteDescription = remoteDescription;
			this.remoteLastUpdatedTicks = remoteLastUpdatedTicks;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			
			base.IsDirty = false;
		
		} // public SynchronizationLogEntry(...)
		
		#endregion Constructors

		#region Public Members

		public SynchronizationLogEntry Clone()
		{
			SynchronizationLogEntry synchronizationLogEntry = new SynchronizationLogEntry(this.synchronizationEntityType, this.synchronizationAction);
			synchronizationLogEntry.ID = this.id;
			synchronizationLogEntry.SynchronizationLogID = this.synchronizationLogID;
			// Gives the copy its own Definition instances. Because the setter compares references,
			// this always counts as a change, which the reset at the end undoes.
			synchronizationLogEntry.SynchronizationEntityType = this.synchronizationEntityType == null ? null : this.synchronizationEntityType.Clone();
			synchronizationLogEntry.SynchronizationAction = this.synchronizationAction == null ? null : this.synchronizationAction.Clone();
			synchronizationLogEntry.LocalKey = this.localKey;
			synchronizationLogEntry.LocalDescription = this.localDescription;
			synchronizationLogEntry.LocalLastUpdatedTicks = this.localLastUpdatedTicks;
			synchronizationLogEntry.RemoteKey = this.remoteKey;
			synchronizationLogEntry.RemoteGuid = this.remoteGuid;
			synchronizationLogEntry.RemoteDescription = this.remoteDescription;
			synchronizationLogEntry.RemoteLastUpdatedTicks = this.remoteLastUpdatedTicks;
			synchronizationLogEntry.DateCreated = this.dateCreated;
			synchronizationLogEntry.LastUpdated = this.lastUpdated;
			// This resets only the base flag. IsDirty on the copy still reflects whatever dirty
			// state the cloned Definition objects carry.
			synchronizationLogEntry.IsDirty = false;
			return synchronizationLogEntry;

		} // public SynchronizationLogEntry Clone()


		/// <summary>
		/// Same as Clone except for the ID. The log ID, keys and dates are carried over, so only
		/// the record identity is new.
		/// </summary>
		public SynchronizationLogEntry CopyNew()
		{
			SynchronizationLogEntry synchronizationLogEntry = new SynchronizationLogEntry(this.synchronizationEntityType, this.synchronizationAction);
			// An ID of 0 is the value the default constructor uses for an entry that has not been
			// assigned one yet.
			synchronizationLogEntry.ID = 0; // NEW RECORD
			synchronizationLogEntry.SynchronizationLogID = this.synchronizationLogID;
			synchronizationLogEntry.SynchronizationEntityType = this.synchronizationEntityType == null ? null : this.synchronizationEntityType.Clone();
			synchronizationLogEntry.SynchronizationAction = this.synchronizationAction == null ? null : this.synchronizationAction.Clone();
			synchronizationLogEntry.LocalKey = this.localKey;
			synchronizationLogEntry.LocalDescription = this.localDescription;
			synchronizationLogEntry.LocalLastUpdatedTicks = this.localLastUpdatedTicks;
			synchronizationLogEntry.RemoteKey = this.remoteKey;
			synchronizationLogEntry.RemoteGuid = this.remoteGuid;
			synchronizationLogEntry.RemoteDescription = this.remoteDescription;
			synchronizationLogEntry.RemoteLastUpdatedTicks = this.remoteLastUpdatedTicks;
			synchronizationLogEntry.DateCreated = this.dateCreated;
			synchronizationLogEntry.LastUpdated = this.lastUpdated;
			synchronizationLogEntry.IsDirty = false;
			return synchronizationLogEntry;
			
		} // public SynchronizationLogEntry CopyNew()

		#endregion Public Members
	
		#region Public Properties

		public int ID
		{
			get { return id; }
			set
			{
				// The unchanged-value check keeps assigning the same ID, for example 5 over 5,
				// from marking the entry dirty.
				if (id != value)
				{
					id = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public int ID


		public int SynchronizationLogID
		{
			get { return synchronizationLogID; }
			set
			{
				if (synchronizationLogID != value)
				{
					synchronizationLogID = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public int SynchronizationLogID


		/// <summary>
		/// The copy methods pass Clone() results through this setter, and constructors assign the
		/// field directly.
		/// </summary>
		public Definition SynchronizationEntityType
		{
			get { return synchronizationEntityType; }
			set
			{
				// The object casts force a reference comparison and bypass any operator == that
				// Definition might define. A different instance with identical content therefore
				// still marks the entry dirty.
				if ((object)synchronizationEntityType != (object)value)
				{
					synchronizationEntityType = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public Definition SynchronizationEntityType


		public Definition SynchronizationAction
		{
			get { return synchronizationAction; }
			set
			{
				if ((object)synchronizationAction != (object)value)
				{
					synchronizationAction = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public Definition SynchronizationAction


		public int LocalKey
		{
			get { return localKey; }
			set
			{
				if (localKey != value)
				{
					localKey = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public int LocalKey


		public string LocalDescription
		{
			get { return localDescription; }
			set
			{
				// String == compares content, so assigning an equal string built elsewhere does
				// not mark the entry dirty. Null and empty string count as different.
				if (localDescription != value)
				{
					localDescription = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public string LocalDescription


		public long LocalLastUpdatedTicks
		{
			get { return localLastUpdatedTicks; }
			set
			{
				if (localLastUpdatedTicks != value)
				{
					localLastUpdatedTicks = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public long LocalLastUpdatedTicks


		public int RemoteKey
		{
			get { return remoteKey; }
			set
			{
				if (remoteKey != value)
				{
					remoteKey = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public int RemoteKey


		public string RemoteGuid
		{
			get { return remoteGuid; }
			set
			{
				if (remoteGuid != value)
				{
					remoteGuid = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public string RemoteGuid


		public string RemoteDescription
		{
			get { return remoteDescription; }
			set
			{
				if (remoteDescription != value)
				{
					remoteDescription = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public string RemoteDescription


		public long RemoteLastUpdatedTicks
		{
			get { return remoteLastUpdatedTicks; }
			set
			{
				if (remoteLastUpdatedTicks != value)
				{
					remoteLastUpdatedTicks = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public long RemoteLastUpdatedTicks


		/// <summary>
		/// DateTime comparison includes the time of day, so replacing today's midnight with a
		/// timestamp from later the same day counts as a change.
		/// </summary>
		public DateTime DateCreated
		{
			get { return dateCreated; }
			set
			{
				if (dateCreated != value)
				{
					dateCreated = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public DateTime DateCreated


		public DateTime LastUpdated
		{
			get { return lastUpdated; }
			set
			{
				if (lastUpdated != value)
				{
					lastUpdated = value; 
					base.IsDirty = true;
				}

			} // set
		
		} // public DateTime LastUpdated
		
		
		/// <summary>
		/// Getter only; writes such as IsDirty = false go to the base flag. The result is true if
		/// any of three sources is dirty: the base flag, the entity type or the action. For
		/// example, a clean entry whose action Definition was edited reports true.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool result = base.IsDirty;
				// A null Definition counts as clean instead of throwing, which matches the null
				// checks in Clone and CopyNew.
				result |= (synchronizationEntityType != null && synchronizationEntityType.IsDirty);
				result |= (synchronizationAction != null && synchronizationAction.IsDirty);

				return result;
			}
			
		} // public override bool IsDirty
		
		#endregion Public Properties

		#region Overriden Members

		/// <summary>
		/// Always returns an empty string, whatever the field values are.
		/// </summary>
		public override string ToString()
		{
			string toString = string.Empty;
			return toString;

		} // public override string ToString()

		#endregion Overriden Members


		#region Private Data

		/// <summary>
		/// Holds 0 until a stored ID is assigned; CopyNew relies on this to create new records.
		/// </summary>
		private int id;
		private int synchronizationLogID;
		private Definition synchronizationEntityType; 
		private Definition synchronizationAction;
		private int localKey;
		/// <summary>
		/// The string and date initializers run before any constructor body, which then assigns the
		/// same values again.
		/// </summary>
		private string localDescription = string.Empty;
		private long localLastUpdatedTicks;
		private int remoteKey;
		private string remoteGuid = string.Empty;
		private string remoteDescription = string.Empty;
		private long remoteLastUpdatedTicks;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
		#endregion Private Data

	} // public class SynchronizationLogEntry : BaseEntity

	#endregion SynchronizationLogEntry

} // namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Misc
