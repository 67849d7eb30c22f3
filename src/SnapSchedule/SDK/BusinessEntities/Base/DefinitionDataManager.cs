namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
	using TORSATRA.Framework.SDK;
	using TORSATRA.SqlDriver.SDK;

	/// <summary>
	/// Reads and saves definition categories with their definitions, passing each description
	/// through the localizer.
	/// </summary>
	public class DefinitionDataManager : BaseDataManager
	{
		internal DefinitionDataManager()
		{
		}

		public DefinitionCategory ReadDefinitionCategory(DefinitionCategory.CategoryEnum category)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				//
				// Read all of the definition categories and match the category code
				// because it will be distinct for each category.  They could have
				// the same id if they were looked up by id in a table.
				//
				var definitionCategories = DefinitionCategoryPersistence.Instance.ReadAll(connection);
				// Matches on category code rather than ID, and the first match is returned.
				foreach (var key in definitionCategories)
				{
					if (key.CategoryCode == category)
					{
						//
						// Map the category name from the Enumerator into a Localized string
						// and get rid of the duplicate definition categories.  We only display
						// the first one of each.
						//
						key.Description = TORSATRA.Framework.SDK.Localization.Localizer.Replace(key.Description);

						//
						// Read in the definitions from the table and filter out the ones that are
						// not for this category.  We spiff up the strings in the same way as the
						// definition category strings.
						//
						this.PopulateDefinitions(key);

						//
						// Set the definitionCategory for out calling code.
						//
						return key;
					}
				}
			}

			// When no category matches, a failure is reported and an empty category is returned.
			ArgumentValidation.Fail(string.Format("DefinitionCategory [{0}] was not found in the dictionary.",category.ToString()));
			return new DefinitionCategory();
		}

		public DefinitionCategory ReadDefinitionCategory(int definitionCategoryID)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				//
				// Read the definition category from the table.
				//
				var definitionCategory = DefinitionCategoryPersistence.Instance.Read(connection,definitionCategoryID);

				//
				// Localize
				//
				definitionCategory.Description = TORSATRA.Framework.SDK.Localization.Localizer.Replace(definitionCategory.Description);

				//
				// Splice the definitions into the definition category.
				//
				this.PopulateDefinitions(definitionCategory);

				return definitionCategory;
			}
		}

		/// <summary>
		/// Existing definitions are cleared first, so calling this again does not duplicate them.
		/// All definitions are read and filtered here by category ID.
		/// </summary>
		private void PopulateDefinitions(DefinitionCategory definitionCategory)
		{
			definitionCategory.Definitions.Clear();
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				//
				// Read all of the definitions from the database.
				//
				var definitions = DefinitionPersistence.Instance.ReadAll(connection);
				foreach (var definition in definitions)
				{
					if (definition.DefinitionCategoryID == definitionCategory.ID)
					{
						definition.Description = TORSATRA.Framework.SDK.Localization.Localizer.Replace(definition.Description);
						definitionCategory.Definitions.Add(definition);
					}
				}
			}
			// Sorted only after every matching definition has been added.
			definitionCategory.Sort();
		}

		public bool SaveDefinitionCategory(DefinitionCategory definitionCategory)
		{
			bool success = true;

			ArgumentValidation.CheckNull(definitionCategory,"definitionCategory");

			using (TransactionWrapper transaction = Sql.GetTransaction())
			{
				using (ConnectionWrapper connection = Sql.GetConnection())
				{
					//
					// We only need to save the definition category if it isn't
					// marked for deletion.
					//
					if (!definitionCategory.MarkedForDeletion)
					{
						success = success & DefinitionCategoryPersistence.Instance.Save(connection,definitionCategory);
					}

					//
					// Ensure that the definitions get marked for deletion of if
					// the category is marked for deletion.
					//
					foreach (var definition in definitionCategory.Definitions)
					{
						definition.MarkedForDeletion = definition.MarkedForDeletion | definitionCategory.MarkedForDeletion;
						definition.DefinitionCategoryID = definitionCategory.ID;
						success = success & DefinitionPersistence.Instance.Save(connection,definition);
					}

					//
					// If the child objects were saved then the definition category
					// needs to be save.
					//
					if (definitionCategory.MarkedForDeletion)
					{
						success = success & DefinitionCategoryPersistence.Instance.Save(connection,definitionCategory);
					}
				}

				// Every save runs even after one fails. The transaction completes only if all of
				// them succeeded.
				if (success)
				{
					transaction.Complete();
				}
			}

			return success;
		}
	}
}
