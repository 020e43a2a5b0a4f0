using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace GalsaRio.Common.Wpf.Utils.EnumerationExtension
{
    /// <summary>
    /// One entry of an enumeration shown in a list: its value, the text shown for it and whether it
    /// is ticked.
    /// </summary>
    public class EnumerationMember
    {
        public object Value { get; set; }

        public string Description { get; set; }

        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The members of an enumeration (or a given member list) for a view to list, with the index of
    /// the selected one; in XAML it provides the member list.
    /// </summary>
    public class EnumerationExtension : MarkupExtension
    {
        public List<EnumerationMember> Members { get; }

        public int SelectedIndex { get; set; }

        /// <summary>
        /// Members of enumType in declaration order, described by their [Description] or their name;
        /// the member whose value equals selectedValue is selected (the first when none does).
        /// </summary>
        public EnumerationExtension(Type enumType, int selectedValue)
            : this(Enum.GetValues(enumType).Cast<object>().Select(v => new EnumerationMember
            {
                Value = v,
                Description = enumType.GetField(v.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? v.ToString()
            }).ToList(), selectedValue)
        {
        }

        public EnumerationExtension(List<EnumerationMember> members, int selectedValue)
            : this(members)
        {
            SelectedIndex = Math.Max(0, Members.FindIndex(m => Convert.ToInt32(m.Value) == selectedValue));
        }

        public EnumerationExtension(List<EnumerationMember> members)
        {
            Members = members ?? new List<EnumerationMember>();
        }

        /// <summary>
        /// Ticks each member whose value shares a bit with flags and clears the others.
        /// </summary>
        public void CheckedByFlag(int flags)
        {
            foreach (var member in Members)
            {
                member.IsChecked = (Convert.ToInt32(member.Value) & flags) != 0;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider) => Members;
    }
}
