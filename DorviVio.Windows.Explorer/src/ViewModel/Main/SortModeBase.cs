/*
 * Lets a sort mode be read and written as a string by using reflection on a subclass's enum-typed
 * Type property, next to an abstract nullable sort direction.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

public abstract class SortModeBase
{
    public abstract System.Nullable<ListSortDirection> SortDirection { get; set; }

    public string SortMode
    {
        get
        {
            return GetType().GetProperty("Type")?.GetValue(this)?.ToString() ?? "";
        }
        set
        {
            var _type = GetType().GetProperty("Type");
            if(_type != null)
            {
               // Enum.Parse throws when the value is null or names no member of the enum; a
               // subclass with no Type property ignores the value.
               _type.SetValue(this, Enum.Parse(_type.PropertyType, value));
            }
        }
    }
}
