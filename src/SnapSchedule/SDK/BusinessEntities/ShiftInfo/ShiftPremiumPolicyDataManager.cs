/*
 * Reads shift premium policies together with their linked shifts and dates, and saves one policy
 * with its children inside a single transaction. A read loads the parent rows first, then
 * PopulateShifts and PopulateDates fetch the children for those policies and group them by policy
 * ID onto each parent's lists. Saving first compares the caller's child lists with the rows stored
 * for that policy, so any stored child the caller dropped is marked for deletion. It then writes
 * the parent and the children in an order that depends on whether the policy is being deleted.
 */
#region

using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;

using System.Data;

#endregion

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo
{
	public class ShiftPremiumPolicyDataManager : BaseDataManager
	{
		internal ShiftPremiumPolicyDataManager()
		{
		}
		
		/// <summary>
		/// Each row is mapped through the persistence singleton before the children are attached;
		/// the child loaders open their own connections while this one is still open.
		/// </summary>
		public List<ShiftPremiumPolicy> ReadShiftPremiumPolicies()
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				List<ShiftPremiumPolicy> policies = new List<ShiftPremiumPolicy>();
				string sql = "SELECT * FROM ShiftPremiumPolicy ORDER BY Code";

				CommandWrapper command = Sql.CreateCommand(sql, connection);
				DataSet ds = Sql.ExecuteDataSet(command);
				DataTable table = Sql.GetSingleTable(ds);

				foreach (DataRow row in table.Rows)
				{
					ShiftPremiumPolicy policy = new ShiftPremiumPolicy();

					ShiftPremiumPolicyPersistence.Instance.Populate(policy, connection, row);

					policies.Add(policy);
				}

				this.PopulateShifts(policies);
				this.PopulateDates(policies);
				return policies;
			}
		}

		private void PopulateShifts(List<ShiftPremiumPolicy> shiftPremiumPolicies)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				List<ShiftPremiumPolicyShift> policyShifts = ShiftPremiumPolicyShiftPersistence.Instance.ReadAll(connection, shiftPremiumPolicies);

				// Groups the links by parent ID; for example, links for policies 3, 3 and 7 give
				// {3: two links, 7: one link}.
				Dictionary<int, List<ShiftPremiumPolicyShift>> shiftTable = new Dictionary<int, List<ShiftPremiumPolicyShift>>();
				foreach (ShiftPremiumPolicyShift policyShift in policyShifts)
				{
					List<ShiftPremiumPolicyShift> subTable = null;
					if (shiftTable.ContainsKey(policyShift.ShiftPremiumPolicyID))
					{
						subTable = shiftTable[policyShift.ShiftPremiumPolicyID];
					}
					else
					{
						subTable = new List<ShiftPremiumPolicyShift>();
						shiftTable.Add(policyShift.ShiftPremiumPolicyID,subTable);
					}
					subTable.Add(policyShift);
				}

				foreach (ShiftPremiumPolicy policy in shiftPremiumPolicies)
				{
					// Clearing first replaces any children the policy already held instead of
					// adding to them, and a policy with no stored links ends up with an empty
					// list.
					policy.ShiftPremiumPolicyShifts.Clear();
					if (shiftTable.ContainsKey(policy.ID))
					{
						policy.ShiftPremiumPolicyShifts.AddRange(shiftTable[policy.ID]);
					}
				}
			}
		}
		private void PopulateDates(List<ShiftPremiumPolicy> shiftPremiumPolicies)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				List<ShiftPremiumPolicyDate> policyDates = ShiftPremiumPolicyDatePersistence.Instance.ReadAll(connection, shiftPremiumPolicies);

				Dictionary<int, List<ShiftPremiumPolicyDate>> dateTable = new Dictionary<int, List<ShiftPremiumPolicyDate>>();
				foreach (ShiftPremiumPolicyDate policyDate in policyDates)
				{
					List<ShiftPremiumPolicyDate> subTable = null;
					if (dateTable.ContainsKey(policyDate.ShiftPremiumPolicyID))
					{
						subTable = dateTable[policyDate.ShiftPremiumPolicyID];
					}
					else
					{
						subTable = new List<ShiftPremiumPolicyDate>();
						dateTable.Add(policyDate.ShiftPremiumPolicyID, subTable);
					}
					subTable.Add(policyDate);
				}

				foreach (ShiftPremiumPolicy policy in shiftPremiumPolicies)
				{
					policy.ShiftPremiumPolicyDates.Clear();
					if (dateTable.ContainsKey(policy.ID))
					{
						policy.ShiftPremiumPolicyDates.AddRange(dateTable[policy.ID]);
					}
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws if two policies in the result share an ID.
		/// </summary>
		public Dictionary<int, ShiftPremiumPolicy> ReadShiftPremiumPolicyDictionary()
		{
			Dictionary<int, ShiftPremiumPolicy> shiftPremiumPolicyDictionary = new Dictionary<int, ShiftPremiumPolicy>();

			List<ShiftPremiumPolicy> shiftPremiumPolicies = this.ReadShiftPremiumPolicies();
			foreach (ShiftPremiumPolicy shiftPremiumPoliy in shiftPremiumPolicies)
			{
				shiftPremiumPolicyDictionary.Add(shiftPremiumPoliy.ID, shiftPremiumPoliy);
			}

			return shiftPremiumPolicyDictionary;
		}

		/// <summary>
		/// Loads the one policy, then wraps it in a one-item list so the list-based child loaders
		/// can be reused.
		/// </summary>
		public ShiftPremiumPolicy ReadShiftPremiumPolicy(int shiftPremiumPolicyID)
		{
			ShiftPremiumPolicy shiftPremiumPolicy = null;

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				shiftPremiumPolicy = ShiftPremiumPolicyPersistence.Instance.Read(connection, shiftPremiumPolicyID);

				List<ShiftPremiumPolicy> policies = new List<ShiftPremiumPolicy>();
				policies.Add(shiftPremiumPolicy);
				this.PopulateShifts(policies);
				this.PopulateDates(policies);
			}

			return shiftPremiumPolicy;
		}

		public bool SaveShiftPremiumPolicy(ShiftPremiumPolicy shiftPremiumPolicy)
		{
			bool success = true;
			ArgumentValidation.CheckNull(shiftPremiumPolicy, "shiftPremiumPolicy");
			// The transaction is opened before the connection so every write below forms one unit;
			// Complete is called only if every step reported success.
			using (TransactionWrapper transaction = Sql.GetTransaction())
			{
				using (ConnectionWrapper connection = Sql.GetConnection())
				{
					// Has to run before any save: it fixes child IDs and appends deletion-marked
					// copies of stored children the caller no longer holds, so the BulkSave calls
					// below work on the final lists.
					this.UpdateChildRecords(connection, shiftPremiumPolicy);

					// A policy that is kept is saved first, so a new policy has its database ID
					// before the children copy it into ShiftPremiumPolicyID.
					if (!shiftPremiumPolicy.MarkedForDeletion)
					{
						success &= ShiftPremiumPolicyPersistence.Instance.Save(connection, shiftPremiumPolicy);
					}

					foreach (ShiftPremiumPolicyShift policyShift in shiftPremiumPolicy.ShiftPremiumPolicyShifts)
					{
						// Deleting the policy marks every child for deletion too, and |= keeps the
						// mark on children that already had it.
						policyShift.MarkedForDeletion |= shiftPremiumPolicy.MarkedForDeletion;
						policyShift.ShiftPremiumPolicyID = shiftPremiumPolicy.ID;
					}
					// Because &= always evaluates its right side, each save still runs after an
					// earlier failure; only the transaction outcome depends on the combined
					// result.
					success &= ShiftPremiumPolicyShiftPersistence.Instance.BulkSave(connection, shiftPremiumPolicy.ShiftPremiumPolicyShifts);

					foreach (ShiftPremiumPolicyDate policyDate in shiftPremiumPolicy.ShiftPremiumPolicyDates)
					{
						policyDate.MarkedForDeletion |= shiftPremiumPolicy.MarkedForDeletion;
						policyDate.ShiftPremiumPolicyID = shiftPremiumPolicy.ID;
					}
					success &= ShiftPremiumPolicyDatePersistence.Instance.BulkSave(connection, shiftPremiumPolicy.ShiftPremiumPolicyDates);

					// A deleted policy is removed last, after its child rows have been deleted.
					if (shiftPremiumPolicy.MarkedForDeletion)
					{
						success &= ShiftPremiumPolicyPersistence.Instance.Save(connection, shiftPremiumPolicy);
					}
				}

				if (success)
				{
					transaction.Complete();
				}
			}

			return success;
		}
		private bool UpdateChildRecords(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy)
		{
			bool success = true;

			// A policy with ID 0 is new and has no stored children, so there is nothing to compare
			// and the method returns true.
			if (shiftPremiumPolicy.ID != 0)
			{
				string sql = string.Empty;
				
				sql = "SELECT * FROM ShiftPremiumPolicyShift WHERE ShiftPremiumPolicyID = @shiftPremiumPolicyID ";
				CommandWrapper command = Sql.CreateCommand(sql, connection);
				Sql.SetParameter(command, "@shiftPremiumPolicyID", Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID, shiftPremiumPolicy.ID);
				this.UpdateShiftPremiumPolicyShifts(connection, shiftPremiumPolicy, Sql.GetSingleTable(Sql.ExecuteDataSet(command)));

				sql = "SELECT * FROM ShiftPremiumPolicyDate WHERE ShiftPremiumPolicyID = @shiftPremiumPolicyID ";
				command = Sql.CreateCommand(sql, connection);
				Sql.SetParameter(command, "@shiftPremiumPolicyID", Schema.ShiftPremiumPolicyShift.ShiftPremiumPolicyID, shiftPremiumPolicy.ID);
				this.UpdateShiftPremiumPolicyDates(connection, shiftPremiumPolicy, Sql.GetSingleTable(Sql.ExecuteDataSet(command)));
			}

			return success;
		}
	
		private void UpdateShiftPremiumPolicyShifts(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy, DataTable table)
		{
			// Stored child rows keyed by ID; each row the caller's list accounts for is removed,
			// so whatever remains at the end was dropped by the caller.
			Dictionary<int, ShiftPremiumPolicyShift> childRecords = new Dictionary<int, ShiftPremiumPolicyShift>();

			ShiftPremiumPolicyShiftPersistence.Instance.PopulateDictionary(childRecords, connection, table);

			foreach (ShiftPremiumPolicyShift shiftPremiumPolicyShift in shiftPremiumPolicy.ShiftPremiumPolicyShifts)
			{
				// A workaround for the transient transitional record situation, where the WinClient sends up a new
				// shift link where a record already exists, identified by a different ID to the record being sent up.
				// We cannot change the ID of the objects since they are being serialized and what to be based on GUID.
				if (shiftPremiumPolicyShift.ID == 0 && !shiftPremiumPolicyShift.MarkedForDeletion)
				{
					// A new link for a shift that already has a stored row takes that row's ID, so
					// it is updated instead of inserted again; if several stored rows match, the
					// last one checked wins. Example: with stored IDs 5 (shift 10) and 6 (shift
					// 11), a new link for shift 10 becomes ID 5.
					foreach (ShiftPremiumPolicyShift entity in childRecords.Values)
					{
						if (entity.Shift.ID == shiftPremiumPolicyShift.Shift.ID)
						{
							shiftPremiumPolicyShift.ID = entity.ID;
						}
					}
				}
				// In the example, ID 5 is removed from childRecords and ID 6 is left. A nonzero ID
				// that is not stored is reset to 0 only when the link is not being deleted.
				if (shiftPremiumPolicyShift.ID != 0)
				{
					if (childRecords.ContainsKey(shiftPremiumPolicyShift.ID))
					{
						childRecords.Remove(shiftPremiumPolicyShift.ID);
					}
					else if (!shiftPremiumPolicyShift.MarkedForDeletion)
					{
						// If the record exists but was not in the database then something is wrong, so reset the ID
						// and let the system create a new record.
						shiftPremiumPolicyShift.ID = 0;
					}
				}
			}

			// Leftover rows, ID 6 in the example, are appended marked for deletion so the BulkSave
			// that follows removes them from the database.
			foreach (ShiftPremiumPolicyShift entity in childRecords.Values)
			{
				entity.MarkedForDeletion = true;
				shiftPremiumPolicy.ShiftPremiumPolicyShifts.Add(entity);
			}
		}

		/// <summary>
		/// Works the same way as UpdateShiftPremiumPolicyShifts, but links are matched on Date
		/// instead of on shift ID.
		/// </summary>
		private void UpdateShiftPremiumPolicyDates(ConnectionWrapper connection, ShiftPremiumPolicy shiftPremiumPolicy, DataTable table)
		{
			Dictionary<int, ShiftPremiumPolicyDate> childRecords = new Dictionary<int, ShiftPremiumPolicyDate>();

			ShiftPremiumPolicyDatePersistence.Instance.PopulateDictionary(childRecords, connection, table);

			foreach (ShiftPremiumPolicyDate shiftPremiumPolicyDate in shiftPremiumPolicy.ShiftPremiumPolicyDates)
			{
				// A workaround for the transient transitional record situation, where the WinClient sends up a new
				// shift link where a record already exists, identified by a different ID to the record being sent up.
				// We cannot change the ID of the objects since they are being serialized and what to be based on GUID.
				if (shiftPremiumPolicyDate.ID == 0 && !shiftPremiumPolicyDate.MarkedForDeletion)
				{
					foreach (ShiftPremiumPolicyDate entity in childRecords.Values)
					{
						if (entity.Date == shiftPremiumPolicyDate.Date)
						{
							shiftPremiumPolicyDate.ID = entity.ID;
						}
					}
				}
				if (shiftPremiumPolicyDate.ID != 0)
				{
					if (childRecords.ContainsKey(shiftPremiumPolicyDate.ID))
					{
						childRecords.Remove(shiftPremiumPolicyDate.ID);
					}
					else if (!shiftPremiumPolicyDate.MarkedForDeletion)
					{
						// If the record exists but was not in the database then something is wrong, so reset the ID
						// and let the system create a new record.
						shiftPremiumPolicyDate.ID = 0;
					}
				}
			}

			foreach (ShiftPremiumPolicyDate entity in childRecords.Values)
			{
				entity.MarkedForDeletion = true;
				shiftPremiumPolicy.ShiftPremiumPolicyDates.Add(entity);
			}
		}
	}
}
