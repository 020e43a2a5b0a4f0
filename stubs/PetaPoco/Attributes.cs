// Stand-in for PetaPoco (not served): the mapping attributes the code puts on its classes.
using System;

namespace PetaPoco
{
    /// <summary>Names the table a class is read from and written to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string tableName)
        {
            Value = tableName;
        }

        public string Value { get; private set; }
    }

    /// <summary>Marks a property as a column of the same name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
    }

    /// <summary>Leaves a property out of the mapping.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }

    /// <summary>Converts a property's value on its way to and from the database.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ValueConverterAttribute : Attribute
    {
        public abstract object ConvertToDb(object value);

        public abstract object ConvertFromDb(object value);
    }
}
