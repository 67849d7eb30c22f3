using System;
using System.Data;

namespace TORSATRA.Framework.SDK.Schema
{
    /// <summary>
    /// This class contains meta data about table field definitions
    /// to assist in rendering intelligent SQL queries and report
    /// builders.
    /// </summary>
    internal class Field
    {
        internal readonly string TableName = string.Empty;
        internal readonly string Name = string.Empty;
        internal readonly int Length;
        internal readonly SqlDbType SqlDbType = SqlDbType.NVarChar;
        internal readonly Type Type;
        internal readonly bool AllowDBNull = true;
        internal readonly bool IsForeignKeyMember;
        internal readonly bool IsPrimaryKeyMember;

        /// <summary>
        /// Thus returns table.field, which can be used when the field
        /// name is used in more than one table, in a statement that affects
        /// mroe than one of those tables.  This is used in statements
        /// like 'ADD field'.
        /// </summary>
        internal string CompoundName 
        {
            get
            {
                // A field built without a table name gives just its name, and never ".name".
                if (this.TableName == string.Empty)
                {
                    return this.Name;
                }
                else
                {
                    return this.TableName + "." + this.Name;
                }
            }
        }

        /// <summary>
        /// IsNullable, IsForeignKey and IsIdentity set AllowDBNull, IsForeignKeyMember and
        /// IsPrimaryKeyMember. A length of 0 means that no length is given. Omitted arguments
        /// default, as in the shorter overloads, to no length, nulls allowed and no key flags.
        /// </summary>
        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, int length = 0, bool IsNullable = true, bool IsForeignKey = false, bool IsIdentity = false)
        {
            this.TableName = tableName;
            this.Name = name;
            this.Length = length;
            this.SqlDbType = sqlDbType;
            this.Type = type;
            this.AllowDBNull = IsNullable;
            this.IsForeignKeyMember = IsForeignKey;
            this.IsPrimaryKeyMember = IsIdentity;
        }

        /// <summary>
        /// Overloads without a type leave Type null, so callers must not rely on Type being set.
        /// </summary>
        internal Field(string tableName, string name, SqlDbType sqlDbType, int length)
            : this(tableName, name, sqlDbType, null, length, true, false, false)
        {
        }
        internal Field(string tableName, string name, SqlDbType sqlDbType)
            : this(tableName, name, sqlDbType, null, 0, true, false, false)
        {
        }
        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type)
            : this(tableName, name, sqlDbType, type, 0, true, false, false)
        {
        }
        internal Field(string tableName, string name, SqlDbType sqlDbType, Type type, bool allowDBNull, bool isForeignKeyMember, bool isPrimaryKeyMember)
            : this(tableName, name, sqlDbType, type, 0, allowDBNull, isForeignKeyMember, isPrimaryKeyMember)
        {
        }
        /// <summary>
        /// Overloads that take no SqlDbType default to NVarChar, whatever the .NET type is.
        /// </summary>
        internal Field(string tableName, string name, Type type, int length)
            : this(tableName, name, SqlDbType.NVarChar, type, length, true, false, false)
        {
        }
        internal Field(string tableName, string name, Type type)
            : this(tableName, name, SqlDbType.NVarChar, type, 0, true, false, false)
        {
        }
        internal Field(string name, SqlDbType sqlDbType, int length)
            : this(string.Empty, name, sqlDbType, null, length, true, false, false)
        {
        }
        internal Field(string name, SqlDbType sqlDbType)
            : this(string.Empty, name, sqlDbType, null, 0, true, false, false)
        {
        }
        internal Field(string name, SqlDbType sqlDbType, Type type)
            : this(string.Empty, name, sqlDbType, type, 0, true, false, false)
        {
        }
        internal Field(string name, Type type, int length)
            : this(string.Empty, name, SqlDbType.NVarChar, type, length, true, false, false)
        {
        }
        internal Field(string name, Type type)
            : this(string.Empty, name, SqlDbType.NVarChar, type, 0, true, false, false)
        {
        }
        internal Field(string name, SqlDbType sqlDbType, Type type, int length)
            : this(string.Empty, name, sqlDbType, type, length, true, false, false)
        {
        }
    }
}
