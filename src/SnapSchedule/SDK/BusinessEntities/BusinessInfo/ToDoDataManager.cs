using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;


namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo
{
    /// <summary>
    /// The DataManager to access the ToDo objects
    /// </summary>
    public class ToDoDataManager : BaseDataManager
    {
        /// <summary>
        /// The DataManager will constructed with the BusinessManager.
        /// </summary>
        internal ToDoDataManager()
        {
        }

        #region ToDo object readers

        /// <summary>
        /// Read all ToDo objects from the database
        /// </summary>
        /// <returns>A list of ToDo objects</returns>
        public List<ToDo> ReadToDos()
        {
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                List<ToDo> toDos = ToDoPersistence.Instance.ReadAll(connection);

                return toDos;
            }
        }

        /// <summary>
        /// Read a single ToDo from the database by ID
        /// </summary>
        /// <returns>The requested ToDo object</returns>
        public ToDo ReadToDo(int toDoID)
        {
            ToDo toDo = null;
            using (ConnectionWrapper connection = Sql.GetConnection())
            {
                toDo = ToDoPersistence.Instance.Read(connection, toDoID);
            }
            return toDo;
        }
        #endregion

        #region  ToDo object savers

        /// <summary>
        /// Save the ToDo object and associated list to the database.
        /// </summary>
        /// <param name="toDo">The object to be saved to the database.</param>
        /// <returns>True if all saved successfully, false otherwise.</returns>
        public bool SaveToDo(ToDo toDo)
        {
            bool saved = true;
            // This throws on a null argument before any transaction or connection is opened.
            ArgumentValidation.CheckNull(toDo, "ToDo");

            // The transaction is opened before the connection, so the save runs inside it. It is
            // completed only when Save returns true; otherwise disposing it without Complete
            // leaves the save uncommitted.
            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    saved &= ToDoPersistence.Instance.Save(connection, toDo);
                }

                if (saved)
                {
                    transaction.Complete();
                }
            }

            return saved;
        }
        #endregion
    }
}
