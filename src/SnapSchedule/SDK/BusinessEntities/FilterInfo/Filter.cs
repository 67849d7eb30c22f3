/*
 * Holds a filter with a code, a description, a type Definition and a list of FilterEntry items,
 * and tracks whether its fields have changed. Setters flag the filter dirty only when a value
 * differs. IsDirty also reports the type Definition's flag. Clone copies every field and clones
 * each entry; CopyNew does the same with ID 0 and entries passed through FilterEntry.CopyNew.
 */
using System;
using System.Collections.Generic;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.FilterInfo
{
	// ========================================================================
	//   CLASS: Filter
	// ========================================================================
	public class Filter : BaseEntity
	{
		private int id;
		private string code = string.Empty;
		private string description = string.Empty;
		private Definition filterType;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;
		/// <summary>
		/// Every constructor starts this list empty, including the full-field one. Entries are only
		/// ever added through FilterEntries.
		/// </summary>
		private List<FilterEntry> filterEntries;


		// ================================================================
		//   Constructors.
		// ================================================================
		#region Constructors

		public Filter()
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;
			this.filterType = new Definition();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			this.filterEntries = new List<FilterEntry>();

			SetDefaults();
			this.IsDirty = false;
		}
		
		public Filter(Definition filterType)
		{
			this.id = 0;
			this.code = string.Empty;
			this.description = string.Empty;
			this.filterType = filterType;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
			this.filterEntries = new List<FilterEntry>();

			SetDefaults();
			this.IsDirty = false;
		}

		public Filter(int id)
			: this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor first, which supplies the empty entry list and a
		/// placeholder Definition. The filterType argument then replaces that placeholder.
		/// </summary>
		public Filter(int id, 
			string code, 
			string description, 
			Definition filterType,
			DateTime dateCreated, 
			DateTime lastUpdated)
			: this()
		{
			this.id = id;
			this.code = code;
			this.description = description;
			this.filterType = filterType;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}
		#endregion

		#region Methods

		public Filter Clone()
		{
			Filter filter = new Filter(this.filterType);

			filter.ID = this.id;
			filter.Code = this.code;
			filter.Description = this.description;
			filter.FilterType = this.filterType.Clone();
			filter.DateCreated = this.dateCreated;
			filter.LastUpdated = this.lastUpdated;
			
			// Each entry is cloned into the copy's own list, so editing an entry of the copy
			// leaves this filter's entries untouched.
			foreach (FilterEntry filterEntry in this.FilterEntries)
			{
				filter.FilterEntries.Add(filterEntry.Clone());
			}

			// Set last because the property setters above can mark the copy dirty.
			filter.IsDirty = false;
			return filter;
		}

		public Filter CopyNew()
		{
			Filter filter = new Filter(this.filterType);

			filter.ID = 0;
			filter.Code = this.code;
			filter.Description = this.description;
			filter.FilterType = this.filterType.Clone();
			filter.DateCreated = this.dateCreated;
			filter.LastUpdated = this.lastUpdated;
			
			foreach (FilterEntry filterEntry in this.FilterEntries)
			{
				filter.FilterEntries.Add(filterEntry.CopyNew());
			}

			filter.IsDirty = false;
			return filter;
		}
		#endregion

		#region Properties

		public int ID
		{
			get { return this.id; }
			set
			{
				if (this.id != value)
				{
					this.id = value;
					this.IsDirty = true;
				}
			}
		}
		
		public string Code
		{
			get { return this.code; }
			set
			{
				if (this.code != value)
				{
					this.code = value;
					this.IsDirty = true;
				}
			}
		}

		public string Description
		{
			get { return this.description; }
			set
			{
				if (this.description != value)
				{
					this.description = value;
					this.IsDirty = true;
				}
			}
		}
		
		public Definition FilterType
		{
			get { return this.filterType; }
			set
			{
				if (this.filterType != value)
				{
					this.filterType = value;
					this.IsDirty = true;
				}
			}
		}

		public DateTime DateCreated
		{
			get { return this.dateCreated; }
			set
			{
				if (this.dateCreated != value)
				{
					this.dateCreated = value;
					this.IsDirty = true;
				}
			}
		}
		
		public DateTime LastUpdated
		{
			get { return this.lastUpdated; }
			set
			{
				if (this.lastUpdated != value)
				{
					this.lastUpdated = value;
					this.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Exposes the list itself with no setter. Callers add and remove entries directly, and
		/// such changes never set the dirty flag.
		/// </summary>
		public List<FilterEntry> FilterEntries
		{
			get { return this.filterEntries; }
		}

		/// <summary>
		/// Only the base flag and filterType feed this result; changes to FilterEntries are not
		/// counted.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				isDirty |= (this.filterType != null && this.filterType.IsDirty);
				return isDirty;
			}
		}
		#endregion

		#region Inherited Methods
		/// <summary>
		/// Shows only the description, so a filter described as "Night shift" prints exactly that
		/// text.
		/// </summary>
		public override string ToString()
		{
			string s = string.Empty;
			s += String.Format("{0}", this.description);
			return s;
		}
		#endregion
	}
}
