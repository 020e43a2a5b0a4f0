using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Reflection;

namespace GalsaRio.Common.Markup
{
    /// <summary>
    /// MarkupExtension class which returns the value of a public static property or field,
    /// optionally wrapped with a format string.
    /// </summary>
    public class FormattedStringExtension : MarkupExtension
    {
        public FormattedStringExtension()
        {
        }

        public FormattedStringExtension(string member)
        {
            Member = member;
        }

        /// <summary>
        /// Gets or sets the name of the member.
        /// </summary>
        [ConstructorArgument("member")]
        public string Member
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the member.
        /// </summary>
        [DefaultValue(null)]
        public Type MemberType { get; set; }

        /// <summary>
        /// Gets or sets the format string.
        /// </summary>
        /// <value>The format string.</value>
        /// <value>If <c>null</c>, default formatting will be done.</value>
        [DefaultValue(null)]
        public string Format { get; set; }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided 
        /// as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied. 
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string propertyPath = null;
            Type targetType = null;
            if (MemberType != null)
            {
                targetType = MemberType;
                propertyPath = this.Member;
            }
            else
            {
                // Without MemberType, Member must look like "Namespace.Type.Member"; with no dot,
                // LastIndexOf returns -1 and Substring throws. Type.GetType only resolves
                // assembly-qualified names or types in the calling or core assembly; otherwise
                // the loaded assemblies are searched for the type.
                string memberNameTemp = this.Member.Substring(0, this.Member.LastIndexOf('.'));
                targetType = Type.GetType(memberNameTemp) ?? FindLoadedType(memberNameTemp);
                propertyPath = this.Member.Substring(memberNameTemp.Length + 1);
            }

            // A public static property is tried first, then a public static field. If neither
            // exists the value is null, and Format still applies to it.
            PropertyInfo prop = targetType.GetProperty(propertyPath, BindingFlags.Static | BindingFlags.Public);

            object constantValue;

            if (prop != null)
            {
                constantValue = prop.GetValue(null, new object[] { });
            }
            else
            {
                var field = targetType.GetField(propertyPath, BindingFlags.Static | BindingFlags.Public);
                constantValue = field?.GetValue(null);
            }

            if (!string.IsNullOrEmpty(Format))
            {
                // Example: Format "v{0}" with a value of 3 gives "v3".
                return string.Format(Format, constantValue);
            }
            return constantValue;
        }

        private static Type FindLoadedType(string typeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
