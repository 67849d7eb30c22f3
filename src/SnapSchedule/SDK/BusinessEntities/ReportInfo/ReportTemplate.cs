/*
 * Holds a report template: name, description, a type Definition, active and default flags, file
 * data with a default copy of it, and creation and update dates. Setters flag the template dirty
 * only when a value differs. IsDirty also reports the type Definition's flag. Clone copies every
 * field with a cloned type Definition; CopyNew does the same with ID 0.
 */
using System;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ReportInfo
{
	// ========================================================================
	//   CLASS: ReportTemplate
	// ========================================================================
	public class ReportTemplate : BaseEntity
	{
		private int id;
		private bool isDefault;
		private string name = string.Empty;
		private string description = string.Empty;
		private Definition templateType;
		/// <summary>
		/// New templates start active. isDefault has no initializer, so it starts false.
		/// </summary>
		private bool isActive = true;
		/// <summary>
		/// Clone and CopyNew share this string rather than copying it. That is enough because .NET
		/// strings cannot be changed in place.
		/// </summary>
		private string fileData = string.Empty;
		private string defaultFileData = string.Empty;
		private DateTime dateCreated = DateTime.Today;
		private DateTime lastUpdated = DateTime.Today;


		#region Constructors

		/// <summary>
		/// Sets every field even where an initializer already did. It then calls SetDefaults and
		/// clears the dirty flag, so a new template starts clean.
		/// </summary>
		public ReportTemplate()
		{
			this.id = 0;
			this.name = string.Empty;
			this.description = string.Empty;
			this.templateType = new Definition();
			this.isActive = true;
			this.isDefault = false;
			this.fileData = string.Empty;
			this.defaultFileData = string.Empty;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}
		
		public ReportTemplate(Definition templateType)
		{
			this.id = 0;
			this.name = string.Empty;
			this.description = string.Empty;
			this.templateType = templateType;
			this.isActive = true;
			this.isDefault = false;
			this.fileData = string.Empty;
			this.defaultFileData = string.Empty;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;

			SetDefaults();
			this.IsDirty = false;
		}

		public ReportTemplate(int id)
			: this()
		{
			this.id = id;
			this.IsDirty = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor for the base setup. It then assigns fields
		/// directly, so none of them marks the template dirty.
		/// </summary>
		public ReportTemplate(int id, 
			string name, 
			string description, 
			Definition templateType,
			bool isActive, 
			bool isDefault, 
			string fileData,
			string defaultFileData,
			DateTime dateCreated, 
			DateTime lastUpdated)
			: this()
		{
			this.id = id;
			this.name = name;
			this.description = description;
			this.templateType = templateType;
			this.isActive = isActive;
			this.isDefault = isDefault;
			this.fileData = fileData;
			this.defaultFileData = defaultFileData;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Initializer assignments go through the setters in the order listed, so IsDirty = false
		/// must stay last or the copy would report dirty. The type Definition is cloned while the
		/// strings are shared.
		/// </summary>
		public ReportTemplate Clone()
		{
			return new ReportTemplate(this.templateType) {
				ID = this.id,
				Name = this.name,
				Description = this.description,
				TemplateType = this.templateType.Clone(),
				IsActive = this.isActive,
				IsDefault = this.isDefault,
				FileData = this.fileData,
				DefaultFileData = this.defaultFileData,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false};
		}

		/// <summary>
		/// Same as Clone except that ID is 0. IsDefault is copied too, so a copy of the default
		/// template is also flagged default.
		/// </summary>
		public ReportTemplate CopyNew()
		{
			return new ReportTemplate(this.templateType) {
				ID = 0,
				Name = this.name,
				Description = this.description,
				TemplateType = this.templateType.Clone(),
				IsActive = this.isActive,
				IsDefault = this.isDefault,
				FileData = this.fileData,
				DefaultFileData = this.defaultFileData,
				DateCreated = this.dateCreated,
				LastUpdated = this.lastUpdated,
				IsDirty = false};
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
		
		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name != value)
				{
					this.name = value;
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
		
		public Definition TemplateType
		{
			get { return this.templateType; }
			set
			{
				if (this.templateType != value)
				{
					this.templateType = value;
					this.IsDirty = true;
				}
			}
		}
		
		public bool IsActive
		{
			get { return this.isActive; }
			set
			{
				if (this.isActive != value)
				{
					this.isActive = value;
					this.IsDirty = true;
				}
			}
		}

		public bool IsDefault
		{
			get { return this.isDefault; }
			set
			{
				if (this.isDefault != value)
				{
					this.isDefault = value;
					this.IsDirty = true;
				}
			}
		}

		public string FileData
		{
			get { return this.fileData; }
			set
			{
				// String != compares text, so assigning equal content from another string instance
				// does not mark the template dirty.
				if (this.fileData != value)
				{
					this.fileData = value;
					this.IsDirty = true;
				}
			}
		}

		public string DefaultFileData
		{
			get { return this.defaultFileData; }
			set
			{
				if (this.defaultFileData != value)
				{
					this.defaultFileData = value;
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
		/// A change inside the type Definition makes the template dirty even when its own flag is
		/// clear.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool isDirty = base.IsDirty;
				isDirty |= (this.templateType != null && this.templateType.IsDirty);
				return isDirty;
			}
		}
		#endregion

		#region Inherited Methods
		/// <summary>
		/// Joins name and description with a comma: name "Weekly" and description "Hours" give
		/// "Weekly, Hours". An empty description leaves a trailing ", ".
		/// </summary>
		public override string ToString()
		{
			string s = string.Empty;
			s += String.Format("{0}", this.name);
			s += String.Format(", {0}", this.description);
			return s;
		}
		#endregion
	}
}
