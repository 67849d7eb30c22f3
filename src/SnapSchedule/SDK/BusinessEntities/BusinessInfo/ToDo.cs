#region File Summary
/*	
	Auto-generated file...Do not change
*/
#endregion
#region Using Statements

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using TORSATRA.SqlDriver.SDK;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;

#endregion
#region Namespace

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
#endregion
public class ToDo : BaseEntity
{
	#region Data Members

	private int								id;
	private Definition						toDoType;
	private Definition						toDoStatus;
	private Employee						employee;
	private string							description = String.Empty;
	private string							notes = String.Empty;
	private DateTime						dateDue = DateTime.Today;
	private bool							isActive = true;
	private DateTime						dateCompleted = DateTime.Today;
	private DateTime						dateCreated = DateTime.Today;
	private DateTime						lastUpdated = DateTime.Today;

	#endregion
	#region Constructor
	
    public ToDo() : base()
    {
        // Every field is set here before SetDefaults runs, so SetDefaults sees a fully built
        // object with empty child objects rather than nulls.
        id = 0;
        toDoType = new Definition();
        toDoStatus = new Definition();
        employee = new Employee();
        description = String.Empty;
        notes = String.Empty;
        dateDue = DateTime.Today;
        isActive = true;
        dateCompleted = DateTime.Today;
        dateCreated = DateTime.Today;
        lastUpdated = DateTime.Today;
        
        //This method should set all the "default" values
        SetDefaults();

        // Only the base flag is cleared; the IsDirty getter can still return true if one of the
        // new child objects reports itself dirty.
        IsDirty = false;
        
    }
    
    public ToDo(Definition toDoType,
				Definition toDoStatus,
				Employee employee) : base()
    {
        id = 0;
        // The three arguments are stored as given, not copied, so the caller and this item share
        // them; nulls are accepted here and the IsDirty getter skips null children.
        this.toDoType = toDoType;
        this.toDoStatus = toDoStatus;
        this.employee = employee;
        description = String.Empty;
        notes = String.Empty;
        dateDue = DateTime.Today;
        isActive = true;
        dateCompleted = DateTime.Today;
        dateCreated = DateTime.Today;
        lastUpdated = DateTime.Today;
		
		//This method should set all the "default" values
		SetDefaults();

		IsDirty = false;
    }

    /// <summary>
    /// Chaining to the default constructor gives the item fresh empty type, status and employee
    /// objects; only the ID comes from the caller.
    /// </summary>
    public ToDo(int id)  : this()
    {
        this.id = id;
        IsDirty = false;
    }

	/// <summary>
	/// This(), SetDefaults included, runs first, and every value it set is then overwritten by
	/// these arguments.
	/// </summary>
	public ToDo(int id,
				Definition toDoType,
				Definition toDoStatus,
				Employee employee,
				string description,
				string notes,
				DateTime dateDue,
				bool isActive,
				DateTime dateCompleted,
				DateTime dateCreated,
				DateTime lastUpdated)  : this()
    {
        this.id = id;
        this.toDoType = toDoType;
        this.toDoStatus = toDoStatus;
        this.employee = employee;
        this.description = description;
        this.notes = notes;
        this.dateDue = dateDue;
        this.isActive = isActive;
        this.dateCompleted = dateCompleted;
        this.dateCreated = dateCreated;
        this.lastUpdated = lastUpdated;
		// The assignments write fields directly and mark nothing, but this still clears the base
		// flag in case SetDefaults set it during this().
		IsDirty = false;
    }

	#endregion
	#region Methods

	/// <summary>
	/// Starts from the shared references, then swaps in clones of the type, status and employee, so
	/// edits to the copy's children do not reach this item. The setter calls mark the copy dirty,
	/// which is why the flag is cleared at the end.
	/// </summary>
	public ToDo Clone()
	{
		ToDo entity = new ToDo(this.toDoType, this.toDoStatus, this.employee);
		
		entity.ID = id;
		entity.ToDoType = toDoType.Clone();
		entity.ToDoStatus = toDoStatus.Clone();
		entity.Employee = employee.Clone();
		entity.Description = description;
		entity.Notes = notes;
		entity.DateDue = dateDue;
		entity.IsActive = isActive;
		entity.DateCompleted = dateCompleted;
		entity.DateCreated = dateCreated;
		entity.LastUpdated = lastUpdated;
		entity.IsDirty = false;
		
		return entity;
	}

	/// <summary>
	/// Same as Clone except the ID is forced to 0, so Save treats the copy as a new record and
	/// sends it to Create.
	/// </summary>
	public ToDo CopyNew()
	{
		ToDo entity = new ToDo(this.toDoType, this.toDoStatus, this.employee);
		
		entity.ID = 0;
		entity.ToDoType = toDoType.Clone();
		entity.ToDoStatus = toDoStatus.Clone();
		entity.Employee = employee.Clone();
		entity.Description = description;
		entity.Notes = notes;
		entity.DateDue = dateDue;
		entity.IsActive = isActive;
		entity.DateCompleted = dateCompleted;
		entity.DateCreated = dateCreated;
		entity.LastUpdated = lastUpdated;
		entity.IsDirty = false;
		
		return entity;
	}
	
	#endregion
	#region Accessors

	/// <summary>
	/// Each setter in this region marks the item dirty only when the new value differs. Setting ID
	/// to 5 on an item whose ID is already 5 leaves IsDirty unchanged.
	/// </summary>
	public int ID
	{
		set
		{
			if (id != value)
			{
				id = value;
				IsDirty = true;
			}
		}
		get
		{
			return id;
		}
	}
	
	public Definition ToDoType
	{
		set
		{
			if (toDoType != value)
			{
				toDoType = value;
				IsDirty = true;
			}
		}
		get
		{
			return toDoType;
		}
	}
	
	public Definition ToDoStatus
	{
		set
		{
			if (toDoStatus != value)
			{
				toDoStatus = value;
				IsDirty = true;
			}
		}
		get
		{
			return toDoStatus;
		}
	}
	
	public Employee Employee
	{
		set
		{
			if (employee != value)
			{
				employee = value;
				IsDirty = true;
			}
		}
		get
		{
			return employee;
		}
	}
	
	public string Description
	{
		set
		{
			if (description != value)
			{
				description = value;
				IsDirty = true;
			}
		}
		get
		{
			return description;
		}
	}
	
	public string Notes
	{
		set
		{
			if (notes != value)
			{
				notes = value;
				IsDirty = true;
			}
		}
		get
		{
			return notes;
		}
	}
	
	public DateTime DateDue
	{
		set
		{
			if (dateDue != value)
			{
				dateDue = value;
				IsDirty = true;
			}
		}
		get
		{
			return dateDue;
		}
	}
	
	public bool IsActive
	{
		set
		{
			if (isActive != value)
			{
				isActive = value;
				IsDirty = true;
			}
		}
		get
		{
			return isActive;
		}
	}
	
	public DateTime DateCompleted
	{
		set
		{
			if (dateCompleted != value)
			{
				dateCompleted = value;
				IsDirty = true;
			}
		}
		get
		{
			return dateCompleted;
		}
	}
	
	public DateTime DateCreated
	{
		set
		{
			if (dateCreated != value)
			{
				dateCreated = value;
				IsDirty = true;
			}
		}
		get
		{
			return dateCreated;
		}
	}
	
	public DateTime LastUpdated
	{
		set
		{
			if (lastUpdated != value)
			{
				lastUpdated = value;
				IsDirty = true;
			}
		}
		get
		{
			return lastUpdated;
		}
	}
	
	/// <summary>
	/// Only the getter is overridden; assignments still go to the base flag. The result ORs the
	/// base flag with each non-null child's flag, so a clean item with a dirty status definition
	/// reports true and Save will update it.
	/// </summary>
	public override bool IsDirty
	{
		get
		{
			bool dirty = base.IsDirty;
			dirty |= (toDoType != null && toDoType.IsDirty);
			dirty |= (toDoStatus != null && toDoStatus.IsDirty);
			dirty |= (employee != null && employee.IsDirty);
			return dirty;
		}
	}
	
	#endregion

    /// <summary>
    /// String.Format writes a null employee as an empty string. An item with description "Order
    /// stock" gives the employee's text followed by ", Order stock".
    /// </summary>
    public override string ToString()
    {
		string s = String.Empty;

        s += String.Format("{0}", employee);
        s += String.Format(", {0}", description);
        return s;
    }
}
#region DB Persistence Class

/// <summary>
/// Summary description for ToDoPersistence.
/// </summary>
internal class ToDoPersistence : BaseEntityPersistence
{
	#region Data Members
	
	/// <summary>
	/// Opened on first use by GetResultset and reused by every read and write until it is found
	/// closed.
	/// </summary>
	private ResultsetWrapper		resultset;
	/// <summary>
	/// Cache of every row keyed by ID, filled in one pass by GetDictionary and then kept current by
	/// Delete, Create and Update.
	/// </summary>
	private Dictionary<int, ToDo>	dictionary;
	/// <summary>
	/// ThreadStatic gives each thread its own instance, and with it its own resultset and cache.
	/// </summary>
	[ThreadStatic]
	private static ToDoPersistence instance;
	
	#endregion
	#region Singleton
	
	public static ToDoPersistence Instance
	{
		get
		{
			if (instance == null)
			{
				// Created lazily on the first call from each thread.
				instance = new ToDoPersistence();
			}
			return instance;
		}
	}
	
	public static void KillInstance()
	{
		if (instance != null)
		{
			// Drops only the calling thread's instance; the next Instance call builds a new one
			// whose cache starts empty.
			instance = null;
		}
	}
	
	#endregion
	#region Resultset Methods
	
	/// <return>The updateable resultset for this table.</return>
	private ResultsetWrapper GetResultset(ConnectionWrapper connection)
	{
		// A closed resultset is disposed and replaced. This is the same condition GetDictionary
		// uses to rebuild the cache.
		if (resultset == null || resultset.IsClosed)
		{
			if (resultset != null)
			{
				resultset.Dispose();
			}
			resultset = Sql.CreateUpdateableResultset(
				connection, 
				Schema.ToDo.ID, Schema.ToDo.ToDoType_DefID, Schema.ToDo.ToDoStatus_DefID, Schema.ToDo.EmployeeID, Schema.ToDo.Description, Schema.ToDo.Notes, Schema.ToDo.DateDue, Schema.ToDo.IsActive, Schema.ToDo.DateCompleted, Schema.ToDo.DateCreated, Schema.ToDo.LastUpdated
				);
		}
		return resultset;
	}
	
	#endregion
	#region Dictionary Methods

	/// <summary>
	/// Determines whether or not the Dictionary cache is used by Read and ReadAll. If true then the Read and ReadAll will not perform any SQL queries after they initially load the cache.
	/// </summary>
	private bool UseDictionary { get { return true; } }
	
	private Dictionary<int, ToDo> GetDictionary(ConnectionWrapper connection)
	{
		if (!UseDictionary) 
		{
			ArgumentValidation.Fail("Flag this.UseDictionary is set to false yet the GetDictionary method was called.");
		}
		
		// The cache is rebuilt whenever it is missing or the resultset is missing or closed, so a
		// closed resultset causes a full reload of the table.
		if (resultset == null || resultset.IsClosed || dictionary == null)
		{
			dictionary = new Dictionary<int, ToDo>();
			ResultsetWrapper reader = GetResultset(connection);
			for (bool hasMore = reader.ReadFirst(); hasMore; hasMore = reader.ReadNext())
			{
				ToDo entity = new ToDo();
				ReadResultset(entity, connection, reader);
				// Dictionary.Add throws on a repeated key, so two rows with the same ID would stop
				// the load.
				dictionary.Add(entity.ID, entity);
			}
		}
		return dictionary;
	}
	
	/// <summary>
	/// Fills a dictionary the caller supplies, not this instance's cache. Each row's employee gets
	/// only its ID, while its definitions are read through DefinitionPersistence.
	/// </summary>
	internal void PopulateDictionary(Dictionary<int, ToDo> dictionary, ConnectionWrapper connection, DataTable table)
	{
		foreach (DataRow row in table.Rows)
		{
			ToDo entity = new ToDo();

			entity.ID = Sql.ReadInt(row, Schema.ToDo.ID);
			entity.ToDoType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ToDo.ToDoType_DefID));
			entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ToDo.ToDoStatus_DefID));
			entity.Employee = new Employee(Sql.ReadInt(row, Schema.ToDo.EmployeeID));
			entity.Description = Sql.ReadString(row, Schema.ToDo.Description);
			entity.Notes = Sql.ReadString(row, Schema.ToDo.Notes);
			entity.DateDue = Sql.ReadDateTime(row, Schema.ToDo.DateDue);
			entity.IsActive = Sql.ReadBoolean(row, Schema.ToDo.IsActive);
			entity.DateCompleted = Sql.ReadDateTime(row, Schema.ToDo.DateCompleted);
			entity.DateCreated = Sql.ReadDateTime(row, Schema.ToDo.DateCreated);
			entity.LastUpdated = Sql.ReadDateTime(row, Schema.ToDo.LastUpdated);
			entity.IsDirty = false;

			// When IDs repeat, the first row in table order is kept and later rows are ignored.
			if (!dictionary.ContainsKey(entity.ID))
			{
				dictionary.Add(entity.ID, entity);
			}
		}
	}
	
	#endregion
	#region Converting To/From DataRow Methods
	
	/// <summary>
	/// Converts a resultset row to an object.
	/// The instance variables in the object will be completly reset.
	/// </summary>
	private void ReadResultset(ToDo entity, ConnectionWrapper connection, ResultsetWrapper resultset)
	{
		// Every setter below can mark the entity dirty, which is why the flag is cleared once all
		// fields are read.
		ArgumentValidation.CheckNull(resultset, "resultset");

		entity.ID = Sql.ReadInt(resultset, Schema.ToDo.ID);
		entity.ToDoType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.ToDo.ToDoType_DefID));
		entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(resultset, Schema.ToDo.ToDoStatus_DefID));
		// Only the employee's ID is loaded; the rest of the Employee object keeps its constructor
		// values.
		entity.Employee = new Employee(Sql.ReadInt(resultset, Schema.ToDo.EmployeeID));
		entity.Description = Sql.ReadString(resultset, Schema.ToDo.Description);
		entity.Notes = Sql.ReadString(resultset, Schema.ToDo.Notes);
		entity.DateDue = Sql.ReadDateTime(resultset, Schema.ToDo.DateDue);
		entity.IsActive = Sql.ReadBoolean(resultset, Schema.ToDo.IsActive);
		entity.DateCompleted = Sql.ReadDateTime(resultset, Schema.ToDo.DateCompleted);
		entity.DateCreated = Sql.ReadDateTime(resultset, Schema.ToDo.DateCreated);
		entity.LastUpdated = Sql.ReadDateTime(resultset, Schema.ToDo.LastUpdated);
		entity.IsDirty = false;
	}

	/// <summary>
	/// Converts an object to a resultset row.
	/// </summary>
	private void WriteResultset(ResultsetWrapper resultset, ToDo entity)
	{
		#region ToDoType_DefID

		// The ID column is never written here; Create gets the key back from SaveNewRecord. The
		// type, status and employee must not be null because their IDs are read.
		Sql.Write(resultset, Schema.ToDo.ToDoType_DefID, entity.ToDoType.ID);

		#endregion
		#region ToDoStatus_DefID

		Sql.Write(resultset, Schema.ToDo.ToDoStatus_DefID, entity.ToDoStatus.ID);

		#endregion
		#region EmployeeID

		Sql.Write(resultset, Schema.ToDo.EmployeeID, entity.Employee.ID);

		#endregion
		#region Description

		Sql.Write(resultset, Schema.ToDo.Description, entity.Description);

		#endregion
		#region Notes

		Sql.Write(resultset, Schema.ToDo.Notes, entity.Notes);

		#endregion
		#region DateDue

		Sql.Write(resultset, Schema.ToDo.DateDue, entity.DateDue);

		#endregion
		#region IsActive

		Sql.Write(resultset, Schema.ToDo.IsActive, entity.IsActive);

		#endregion
		#region DateCompleted

		Sql.Write(resultset, Schema.ToDo.DateCompleted, entity.DateCompleted);

		#endregion
		#region DateCreated

		// An ID of 0 means a new record, so the creation time is stamped on the entity itself and
		// then written.
		if (entity.ID == 0)
		{
			entity.DateCreated = DateTime.Now;
		}
		Sql.Write(resultset, Schema.ToDo.DateCreated, entity.DateCreated);

		#endregion
		#region LastUpdated

		// The column gets the current time, but the entity's own LastUpdated keeps its old value,
		// and so does the copy that Create or Update puts in the cache.
		Sql.Write(resultset, Schema.ToDo.LastUpdated, DateTime.Now);

		#endregion
	}

	#endregion
	#region Persistence Methods
	
	/// <returns>The entity or null if it could not be found.</returns>
	public ToDo Read(ConnectionWrapper connection, int id)
	{
		ToDo entity = null;

		if (UseDictionary)
		{
			Dictionary<int, ToDo> d = GetDictionary(connection);
			if (d.ContainsKey(id))
			{
				// The cached entry is cloned so the caller can edit the result without changing
				// the cache.
				entity = d[id].Clone();
				
				// The definitions are read again so the result holds what DefinitionPersistence
				// returns now, not the objects stored when the cache was filled.
				entity.ToDoType = DefinitionPersistence.Instance.Read(connection, entity.ToDoType.ID);
				entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, entity.ToDoStatus.ID);
				
				entity.IsDirty = false;
			}
			else
			{
				entity = new ToDo();
			}
		}
		else
		{
			ResultsetWrapper resultset = GetResultset(connection);

			entity = new ToDo();

			// If the seek fails, the blank entity from the line above is returned.
			if (resultset.SeekRecord(id))
			{
				ReadResultset(entity, connection, resultset);
				entity.ToDoType = DefinitionPersistence.Instance.Read(connection, entity.ToDoType.ID);
				entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, entity.ToDoStatus.ID);
				entity.IsDirty = false;
			}
		}

		return entity;
	}

	/// <returns>The list of entities</returns>
	internal List<ToDo> ReadAll(ConnectionWrapper connection)
	{
		List<ToDo> list = new List<ToDo>();

		if (UseDictionary)
		{
			Dictionary<int, ToDo> d = GetDictionary(connection);
			// Items come back in the dictionary's enumeration order. Each one is a clone with its
			// definitions read again, as in Read.
			foreach (ToDo entity in d.Values)
			{
				ToDo newEntity = entity.Clone();

				newEntity.ToDoType = DefinitionPersistence.Instance.Read(connection, newEntity.ToDoType.ID);
				newEntity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, newEntity.ToDoStatus.ID);

				newEntity.IsDirty = false;
				list.Add(newEntity);
			}
		}
		else
		{
			ResultsetWrapper reader = GetResultset(connection);

			for (bool hasMore = reader.ReadFirst(); hasMore; hasMore = reader.ReadNext())
	        {
	            ToDo entity = new ToDo();
	            ReadResultset(entity, connection, reader);
	
				entity.ToDoType = DefinitionPersistence.Instance.Read(connection, entity.ToDoType.ID);
				entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, entity.ToDoStatus.ID);
				
				entity.IsDirty = false;
	            list.Add(entity);
	        }
		}

        return list;
    }

	/// <returns>True if success</returns>
	public bool Save(ConnectionWrapper connection, ToDo entity)
	{
		bool success = true;
		
		if (success)
		{
			// Deletion is checked first, so an item marked for deletion is deleted even if it is
			// dirty. An ID of 0 comes next, then IsDirty. A clean item that already exists falls
			// through every branch, and the method returns true without touching the database.
			if (entity.MarkedForDeletion)
			{
				success &= Delete(connection, entity);
			}
			else if (entity.ID == 0)
			{
				success &= Create(connection, entity);
			}
			else if (entity.IsDirty)
			{
				success &= Update(connection, entity);
			}
		}
		
		return success;
	}

	/// <returns>True if success</returns>
	public bool BulkSave(ConnectionWrapper connection, List<ToDo> entities)
	{
		bool success = true;

		foreach (ToDo entity in entities)
		{
			success &= Save(connection, entity);
			// Stops at the first failure, so later items are left unsaved. Nothing here undoes the
			// items saved before it. An empty list returns true.
			if (!success) break;
		}

		return success;
	}

	/// <summary>
	/// Does the same work as ReadResultset, but reads from a DataRow.
	/// </summary>
	public void Populate(ToDo entity, ConnectionWrapper connection, DataRow row)
	{
		ArgumentValidation.CheckNull(row, "row");

		entity.ID = Sql.ReadInt(row, Schema.ToDo.ID);
		entity.ToDoType = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ToDo.ToDoType_DefID));
		entity.ToDoStatus = DefinitionPersistence.Instance.Read(connection, Sql.ReadInt(row, Schema.ToDo.ToDoStatus_DefID));
		entity.Employee = new Employee(Sql.ReadInt(row, Schema.ToDo.EmployeeID));
		entity.Description = Sql.ReadString(row, Schema.ToDo.Description);
		entity.Notes = Sql.ReadString(row, Schema.ToDo.Notes);
		entity.DateDue = Sql.ReadDateTime(row, Schema.ToDo.DateDue);
		entity.IsActive = Sql.ReadBoolean(row, Schema.ToDo.IsActive);
		entity.DateCompleted = Sql.ReadDateTime(row, Schema.ToDo.DateCompleted);
		entity.DateCreated = Sql.ReadDateTime(row, Schema.ToDo.DateCreated);
		entity.LastUpdated = Sql.ReadDateTime(row, Schema.ToDo.LastUpdated);
		entity.IsDirty = false;
	}
	
	/// <summary>
	/// Populates the entity from the row but does not populate child entities
	/// </summary>
	internal void PopulateNoChildren(ToDo entity, DataRow row)
	{
		// The type, status and employee keep whatever the entity already held.
		ArgumentValidation.CheckNull(row, "row");

		entity.ID = Sql.ReadInt(row, Schema.ToDo.ID);
		entity.Description = Sql.ReadString(row, Schema.ToDo.Description);
		entity.Notes = Sql.ReadString(row, Schema.ToDo.Notes);
		entity.DateDue = Sql.ReadDateTime(row, Schema.ToDo.DateDue);
		entity.IsActive = Sql.ReadBoolean(row, Schema.ToDo.IsActive);
		entity.DateCompleted = Sql.ReadDateTime(row, Schema.ToDo.DateCompleted);
		entity.DateCreated = Sql.ReadDateTime(row, Schema.ToDo.DateCreated);
		entity.LastUpdated = Sql.ReadDateTime(row, Schema.ToDo.LastUpdated);
		entity.IsDirty = false;
	}
	
	#endregion
	#region Delete/Create/Update

	private bool Delete(ConnectionWrapper connection, ToDo entity)
	{
		bool success = true;
		
		//Get the resultset scrollable to the given record
		ResultsetWrapper resultset = GetResultset(connection);

		// If no record has this ID, nothing is deleted and the method still returns true.
		if(resultset.SeekRecord(entity.ID))
		{
			success &= resultset.Delete();
			
			if (success && UseDictionary)
			{
				Dictionary<int, ToDo> d = GetDictionary(connection);
				if (d.ContainsKey(entity.ID))
				{
					// The cache entry is removed only after the resultset delete succeeds, so a
					// failed delete leaves the cache unchanged.
					d.Remove(entity.ID);
				}
			}
		}
		
		return success;
	}
	
	private bool Create(ConnectionWrapper connection, ToDo entity)
	{
		bool success = true;
		
		ResultsetWrapper resultset = GetResultset(connection);
		
		success &= resultset.CreateNewRecord();

		if (success)
		{
			WriteResultset(resultset, entity);

			int id = 0;
			// SaveNewRecord reports the key generated for the new row. Copying it into the entity
			// moves it off ID 0, so its next Save updates instead of creating again.
			success &= resultset.SaveNewRecord(out id);

			if (success)
			{
				entity.ID = id;
				entity.IsDirty = false;

				if (UseDictionary)
				{
					Dictionary<int, ToDo> d = GetDictionary(connection);
					// The ContainsKey check keeps Add from throwing if a cache rebuild in
					// GetDictionary already loaded the new row.
					if (!d.ContainsKey(entity.ID))
					{
						// The cache keeps a clone, not the caller's own instance. Read and ReadAll
						// always hand out clones of cache entries, so later edits to a returned
						// item don't reach the cache until it is saved.
						d.Add(entity.ID, entity.Clone());
					}
				}
			}
		}
		
		return success;
	}
	
	private bool Update(ConnectionWrapper connection, ToDo entity)
	{
		bool success = true;

		ResultsetWrapper resultset = GetResultset(connection);
	
		//Get the resultset scrollable to the given record
		success &= resultset.SeekRecord(entity.ID);
		// A failed seek returns false without writing anything.
		if (success)
		{
			WriteResultset(resultset, entity);
				
			success &= resultset.Update();
			
			if (success)
			{
				// The flag is cleared before cloning, so the cached copy and the caller's item
				// both start clean.
				entity.IsDirty = false;

				if (UseDictionary)
				{
					Dictionary<int, ToDo> d = GetDictionary(connection);
					if (d.ContainsKey(entity.ID))
					{
						// The cached entry is replaced by a copy of the caller's instance.
						d[entity.ID] = entity.Clone();
					}
					else
					{
						// A successful table update whose ID is missing from the cache is reported
						// through ArgumentValidation.Fail instead of being added.
						ArgumentValidation.Fail("Could not update ToDo with ID={0} in dictionary.", entity.ID);
					}
				}
			}
			
		}		

		return success;
	}
	
	#endregion
}
#endregion
#region Namespace
}
#endregion
