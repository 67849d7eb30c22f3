/*
 * Holds the sender details, SMTP settings, a running employee code and an e-mail schedule template
 * as one change-tracked record. Every constructor fills all fields, calls SetDefaults and then
 * clears the dirty flag, so a new object starts clean unless its template reports dirty. Each
 * setter raises IsDirty only when the value really changes, and the IsDirty getter also includes
 * the template's own flag. Clone and CopyNew build a new instance through the setters, give it a
 * cloned template and then clear the flag. CopyNew also resets the ID to 0.
 */
using System;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
	/// <summary>
	/// Application configuration settings.
	/// </summary>
	public class Configuration : BaseEntity
	{
		#region declarations. 
		int id;
		string lastEmployeeCode = string.Empty;
		string fromName = string.Empty;
		string fromEmailAddress = string.Empty;
		string smtpHost = string.Empty;
		/// <summary>
		/// 25 is the standard SMTP port.
		/// </summary>
		int smtpPort = 25;
		bool smtpUseCredentials = false;
		bool smtpUseSsl = false;
		string smtpUserName = string.Empty;
		string smtpPassword = string.Empty;
		Definition emailScheduleTemplate;
		/// <summary>
		/// DateTime.Today has today's date with a midnight time, so a record built at 15:40 still
		/// stores 00:00.
		/// </summary>
		DateTime dateCreated = DateTime.Today;
		DateTime lastUpdated = DateTime.Today;
		#endregion

		#region constructors.
		/// <summary>
		/// Default contructor.
		/// </summary>
		public Configuration()
		{
			this.id = 0;
			this.lastEmployeeCode = string.Empty;
			this.fromName = string.Empty;
			this.fromEmailAddress = string.Empty;
			this.smtpHost = string.Empty;
			this.smtpPort = 25;
			this.smtpUseCredentials = false;
			this.smtpUseSsl = false;
			this.smtpUserName = string.Empty;
			this.smtpPassword = string.Empty;
			// A fresh Definition is created here, so the parameterless path never leaves the
			// template null. Constructors that chain to this() build this one and then replace it.
			this.emailScheduleTemplate = new Definition();
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
  			// SetDefaults runs before the flag is cleared, so any changes it makes do not leave
  			// the new object marked dirty.
  			SetDefaults();
			// Only the getter is overridden here, so this assignment clears the base flag. Reading
			// IsDirty afterwards can still return true if the template is dirty.
			this.IsDirty = false;
		}

		public Configuration(Definition emailScheduleTemplate)
		{
			this.id = 0;
			this.lastEmployeeCode = string.Empty;
			this.fromName = string.Empty;
			this.fromEmailAddress = string.Empty;
			this.smtpHost = string.Empty;
			this.smtpPort = 25;
			this.smtpUseCredentials = false;
			this.smtpUseSsl = false;
			this.smtpUserName = string.Empty;
			this.smtpPassword = string.Empty;
			// The caller's Definition is stored by reference and may be null. IsDirty and Clone
			// both allow for null.
			this.emailScheduleTemplate = emailScheduleTemplate;
			this.dateCreated = DateTime.Today;
			this.lastUpdated = DateTime.Today;
  			SetDefaults();
			this.IsDirty = false;
		}

        /// <summary>
        /// Constructor use when retrieving from the database.
        /// </summary>
        /// <param name="id">Unique ID</param>
        public Configuration(int id): this()
        {
            this.id = id;
            this.IsDirty = false;
        }

		/// <summary>
		/// Rebuilds a stored record. The values go straight to the fields and bypass the setters,
		/// so none of them marks the object dirty. The Definition made by this() is discarded in
		/// favour of the one passed in.
		/// </summary>
		public Configuration(int id,
			string lastEmployeeCode,
			string fromName,
			string fromEmailAddress,
			string smtpHost,
			int smtpPort,
			bool smtpUseCredentials,
			bool smtpUseSsl,
			string smtpUserName,
			string smtpPassword,
			Definition emailScheduleTemplate,
			DateTime dateCreated,
			DateTime lastUpdated):this()
		{
			this.id = id;
			this.lastEmployeeCode = lastEmployeeCode;
			this.fromName = fromName;
			this.fromEmailAddress = fromEmailAddress;
			this.smtpHost = smtpHost;
			this.smtpPort = smtpPort;
			this.smtpUseCredentials = smtpUseCredentials;
			this.smtpUseSsl = smtpUseSsl;
			this.smtpUserName = smtpUserName;
			this.smtpPassword = smtpPassword;
			this.emailScheduleTemplate = emailScheduleTemplate;
			this.dateCreated = dateCreated;
			this.lastUpdated = lastUpdated;
			this.IsDirty = false;
		}
		#endregion

		#region methods.
		/// <summary>
		/// Clone this object, setting the IsDirty property to false.
		/// </summary>
		/// <returns></returns>
		public Configuration Clone()
		{
			// The fields of this instance are all overwritten by the setters below. Most of those
			// setters flag IsDirty, which is why the flag is cleared at the end.
			Configuration self = new Configuration(this.emailScheduleTemplate);
			self.ID = this.id;
			self.LastEmployeeCode = this.lastEmployeeCode;
			self.FromName = this.fromName;
			self.FromEmailAddress = this.fromEmailAddress;
			self.SmtpHost = this.smtpHost;
			self.SmtpPort = this.smtpPort;
			self.SmtpUseCredentials = this.smtpUseCredentials;
			self.SmtpUseSsl = this.smtpUseSsl;
			self.SmtpUserName = this.smtpUserName;
			self.SmtpPassword = this.smtpPassword;
			// Stores the object returned by Definition.Clone rather than the source's reference.
			// Because the setter compares references, this always counts as a change until the
			// flag is cleared below.
			self.EmailScheduleTemplate = this.emailScheduleTemplate == null ? null : this.emailScheduleTemplate.Clone();
			self.DateCreated = this.dateCreated;
			self.LastUpdated = this.lastUpdated;
			// Clears only the base flag. If the cloned template reports dirty, the copy's IsDirty
			// still reads true.
			self.IsDirty = false;
			return self;
		}

		/// <summary>
		/// Copy this object as a new record with an ID of 0, setting the IsDirty property to false.
		/// </summary>
		/// <returns></returns>
		public Configuration CopyNew()
		{
			Configuration self = new Configuration(this.emailScheduleTemplate);
			// Zero marks the copy as a new record. Every other value, including both dates, is
			// carried over unchanged.
			self.ID = 0;
			self.LastEmployeeCode = this.lastEmployeeCode;
			self.FromName = this.fromName;
			self.FromEmailAddress = this.fromEmailAddress;
			self.SmtpHost = this.smtpHost;
			self.SmtpPort = this.smtpPort;
			self.SmtpUseCredentials = this.smtpUseCredentials;
			self.SmtpUseSsl = this.smtpUseSsl;
			self.SmtpUserName = this.smtpUserName;
			self.SmtpPassword = this.smtpPassword;
			self.EmailScheduleTemplate = this.emailScheduleTemplate == null ? null : this.emailScheduleTemplate.Clone();
			self.DateCreated = this.dateCreated;
			self.LastUpdated = this.lastUpdated;
			self.IsDirty = false;
			return self;
		}
		#endregion

		#region properties.
		/// <summary>
		/// Get/set the unique id of the system configuration.
		/// </summary>
		public int ID  
		{
			get { return id;  }
			set
			{
				if (id != value)
				{
					id = value;
					IsDirty = true;
				}
			}
		}

		public string LastEmployeeCode
		{
			get { return lastEmployeeCode;  }
			set
			{
				// String != compares contents, so an equal string from another source leaves
				// IsDirty untouched. Going from string.Empty to null counts as a change.
				if (lastEmployeeCode != value)
				{
					lastEmployeeCode = value;
					IsDirty = true;
				}
			}
		}

		public string FromName
		{
			get { return fromName;  }
			set
			{
				if (fromName != value)
				{
					fromName = value;
					IsDirty = true;
				}
			}
		}

		public string FromEmailAddress
		{
			get { return fromEmailAddress;  }
			set
			{
				if (fromEmailAddress != value)
				{
					fromEmailAddress = value;
					IsDirty = true;
				}
			}
		}

		public string SmtpHost
		{
			get { return smtpHost;  }
			set
			{
				if (smtpHost != value)
				{
					smtpHost = value;
					IsDirty = true;
				}
			}
		}

		public int SmtpPort
		{
			get { return smtpPort;  }
			set
			{
				if (smtpPort != value)
				{
					smtpPort = value;
					IsDirty = true;
				}
			}
		}

		public bool SmtpUseCredentials
		{
			get { return smtpUseCredentials;  }
			set
			{
				if (smtpUseCredentials != value)
				{
					smtpUseCredentials = value;
					IsDirty = true;
				}
			}
		}

		public bool SmtpUseSsl
		{
			get { return smtpUseSsl;  }
			set
			{
				if (smtpUseSsl != value)
				{
					smtpUseSsl = value;
					IsDirty = true;
				}
			}
		}

		public string SmtpUserName
		{
			get { return smtpUserName;  }
			set
			{
				if (smtpUserName != value)
				{
					smtpUserName = value;
					IsDirty = true;
				}
			}
		}

		public string SmtpPassword
		{
			get { return smtpPassword;  }
			set
			{
				if (smtpPassword != value)
				{
					smtpPassword = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the template used to e-mail schedules.
		/// </summary>
		public Definition EmailScheduleTemplate  
		{
			get { return emailScheduleTemplate;  }
			set
			{
				// Casting to object forces a reference comparison that bypasses any == overload on
				// Definition. A different instance with identical contents marks the record dirty,
				// but assigning the same instance again does not.
				if ((object)emailScheduleTemplate != (object)value)
				{
					emailScheduleTemplate = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the date the record was first created.
		/// </summary>
		public DateTime DateCreated  
		{
			get { return dateCreated;  }
			set
			{
				if (dateCreated != value)
				{
					dateCreated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Get/set the date the record was last updated.
		/// </summary>
		public DateTime LastUpdated  
		{
			get { return lastUpdated;  }
			set
			{
				if (lastUpdated != value)
				{
					lastUpdated = value;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Override the IsDirty property to return true if the IsDirty flag has been set for any of the entities used by this class
		/// </summary>
		public override bool IsDirty
		{
			get 
			{
				// Combines the object's own flag with the template's flag. For example, base false
				// and template true gives true, and a null template adds nothing.
				bool isDirty = base.IsDirty;

				if (emailScheduleTemplate != null)
					isDirty |= emailScheduleTemplate.IsDirty;

				return isDirty;
			}
		}
		#endregion

		#region overrides.
		public override string ToString()
		{
			// Returns string.Empty whatever the field values are.
			string txt = string.Empty;

			return txt;
		}
		#endregion
	}
}
