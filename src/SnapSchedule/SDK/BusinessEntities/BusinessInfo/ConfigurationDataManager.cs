namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
	using System.Data;

	using TORSATRA.Framework.SDK;
	using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedule.SDK.Schema;
	using TORSATRA.SqlDriver.SDK;

	/// <summary>
	/// Hands out sequential employee codes kept in the single Configuration row, with generate,
	/// commit and cancel steps. The reserved and previous codes are instance fields, so only the
	/// instance that generated a code can cancel it.
	/// </summary>
	public class ConfigurationDataManager : BaseDataManager
	{
		public enum NewNumberStyle
		{
			EmployeeCode,
		};

		#region Attributes
		private string reservedEmployeeCode = string.Empty;
		private string previousEmployeeCode = string.Empty;
		#endregion

		internal ConfigurationDataManager()
			: base()
		{
		}

		#region Business Logic Methods
		/// <summary>
		/// Generate a new customer number by looking at the latest customer number
		/// and adding one to it.  The methods that call this method are responsible
		/// for lodging the new number in the configuration file.
		/// </summary>
		/// <param name="lastNumber"></param>
		/// <returns></returns>
		private string GenerateNewNumber(string lastNumber)
		{
			//
			// Get the index of the start of the number.
			//
			int startOfNumber = lastNumber.Length;
			// Scans from the right and stops at the first non-digit. The trailing digits are the
			// number and the rest is the prefix, so "EMP0041" splits into "EMP" and "0041".
			for (int i = (lastNumber.Length - 1); i >= 0; i--)
			{
				if (char.IsDigit(lastNumber,i))
				{
					startOfNumber = i;
				}
				else
				{
					break;
				}
			}

			string prefix = lastNumber.Substring(0,startOfNumber);
			string digits = lastNumber.Substring(startOfNumber);
			int integerValue = 0;
			Formatter.StringToInteger(digits,out integerValue);
			integerValue++;
			string newNumber = prefix+Formatter.FormatInteger(integerValue).PadLeft(digits.Length,'0');

			return newNumber;
		}

		/// <summary>
		/// This method generates a new number from the specified style (eg.  employee
		/// number, customer number, vendor number) and assigns a consequent number
		/// in the configuration file.
		/// </summary>
		/// <param name="style">
		/// The style is an enumeration that is used to figure out the
		/// type of number to use.
		///
		/// </param>
		/// <returns></returns>
		public string GenerateNewNumber(NewNumberStyle style)
		{
			// The new code is saved at once, so a second call before commit or cancel gets the
			// next code rather than the same one.
			Configuration configuration = this.ReadConfiguration();
			string newNumber = string.Empty;

			//
			// Get the newNumber by adding one to the format based on the
			// setting.
			//
			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
				{
					// The old last code is kept so that CancelNewNumber can put it back.
					previousEmployeeCode = configuration.LastEmployeeCode;
					newNumber = this.GenerateNewNumber(configuration.LastEmployeeCode);
					configuration.LastEmployeeCode = newNumber;
					reservedEmployeeCode = newNumber;
					break;
				}

				default:
				{
					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle),style);
					break;
				}
			};

			//
			// Save the changes and return the new number.
			//
			this.SaveConfiguration(configuration);

			return newNumber;
		}

		/// <summary>
		/// Commit a new number by explicitly storing it into the configuration
		/// file and turning off the reserved flags.  Usually this method is called
		/// when an object that had a number created for it is saved.
		/// </summary>
		/// <param name="style"></param>
		/// <param name="newNumber"></param>
		public void CommitNewNumber(NewNumberStyle style, string newNumber)
		{
			// Stores the given number as the last code, even if it differs from the one generated.
			// It then clears the reservation, so a later cancel changes nothing.
			Configuration configuration = this.ReadConfiguration();

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
				{
					configuration.LastEmployeeCode = newNumber;
					reservedEmployeeCode = string.Empty;
					previousEmployeeCode = string.Empty;
					break;
				}

				default:
				{
					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle),style);
					break;
				}
			};

			this.SaveConfiguration(configuration);
		}

		/// <summary>
		/// Cancel a new number by reading in the configuration and pulling the last
		/// number back one if it currently equals the reserved number.  Usually this
		/// method is called when a new happens for something that has a number.
		/// </summary>
		/// <param name="style"></param>
		public void CancelNewNumber(NewNumberStyle style)
		{
			Configuration configuration = this.ReadConfiguration();
			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
				{
					// Rolls back only if the stored code is still the one this instance reserved.
					// If another code was generated or committed since, the stored code stays and
					// only the reservation is dropped.
					if (configuration.LastEmployeeCode == reservedEmployeeCode)
					{
						configuration.LastEmployeeCode = previousEmployeeCode;
						this.SaveConfiguration(configuration);
					}
					reservedEmployeeCode = string.Empty;
					previousEmployeeCode = string.Empty;
					break;
				}

				default:
				{
					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle),style);
					break;
				}
			};
		}
		#endregion

		#region Configuration Methods
		/// <summary>
		/// Read the complete configuration.  There should only be one row in the
		/// Configuration table.
		/// </summary>
		/// <returns></returns>
		public Configuration ReadConfiguration()
		{
			// When the table has no row, a default configuration is saved and returned.
			var configuration = new Configuration();
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				// Ordered by ID so that row 0 holds the lowest ID.
				string sql = "SELECT ID FROM Configuration ORDER BY ID";
				CommandWrapper command = Sql.CreateCommand(sql,connection);
				DataTable table = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
				DataTable configurationIDTable = Sql.GetSingleTable(Sql.ExecuteDataSet(command));

				//
				// There should generally only be one row.  If there are none then
				// one is created.  If there are too many then we scream.
				//
				if (configurationIDTable.Rows.Count > 1)
				{
					ArgumentValidation.Fail(string.Format("There are too many rows ({0}) in the Configuration table.  There should only be 1.  The data in the first row will be used.",configurationIDTable.Rows.Count));
					configuration = ConfigurationPersistence.Instance.Read(connection,Sql.ReadInt(table.Rows[0],Schema.Configuration.ID));
				}
				else if (configurationIDTable.Rows.Count == 0)
				{
					//
					// Create configuration if one doesn't exist.
					//
					this.SaveConfiguration(configuration);
				}
				else
				{
					configuration = ConfigurationPersistence.Instance.Read(connection,Sql.ReadInt(table.Rows[0],Schema.Configuration.ID));
				}
			}

			return configuration;
		}

		/// <summary>
		/// Save a configuration to the database.
		/// </summary>
		/// <param name="configuration"></param>
		/// <returns></returns>
		public bool SaveConfiguration(Configuration configuration)
		{
			// The transaction completes only when the save reports success. Otherwise it is left
			// uncompleted when disposed.
			bool success = true;

			ArgumentValidation.CheckNull(configuration,"configuration");

			using (TransactionWrapper transaction = Sql.GetTransaction())
			{
				using (ConnectionWrapper connection = Sql.GetConnection())
				{
					//
					// There is only one row in this table so we don't have to
					// check for child items to save.
					//
					success = success & ConfigurationPersistence.Instance.Save(connection,configuration);
				}

				if (success)
				{
					transaction.Complete();
				}
			}

			return success;
		}
		#endregion
	}
}
