/*
 * Builds log-friendly text for an object: its type name, then either the list contents or each
 * public instance property as "name: value". Fields are used only when the type has no public
 * instance properties, and members with password-like names are masked. ListToString renders lists
 * capped at 50 items. TrimXml and TrimHtml shorten markup to its opening and final closing tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GalsaRio.Common
{
    public static class TypeExtensions
    {
        public static string PropertiesToString(this Object esObject)
        {
            // Every result begins with the runtime type name followed by "| ".
            string ret = esObject?.GetType().Name + "| ";
            if (esObject is System.Collections.IList)
            {
                ret += ListToString(esObject);
                return ret;
            }

            Type esObjectType = esObject.GetType();

            PropertyInfo[] properties = esObjectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            FieldInfo[] fields = esObjectType.GetFields(BindingFlags.Public | BindingFlags.Instance);
            List<MemberInfo> members = new List<MemberInfo>();
            // Properties win: fields are listed only for a type with no public instance
            // properties.
            if (properties.Length > 0)
            {
                members.AddRange(properties);
            }
            else if (fields.Length > 0)
            {
                members.AddRange(fields);
            }

            // Value types print through ToString; a reference type with no usable members prints
            // only the prefix.
            if (esObjectType.IsValueType || members.Count == 0)
            {
                ret += esObjectType.IsValueType ? esObject.ToString() : "";
                return ret;
            }

            List<string> values = new List<string>();

            foreach (var item in members)
            {
                object val = "";

                // The match is a case-insensitive substring test, so "UserPassword" and
                // "PassCount" are both masked, because "pass" is in the list.
                if (new List<string> { "password", "pwd", "pswd", "passwd", "passwrd", "pswrd", "psswrd", "pass", "passcode", "passw", "secret", "secretkey" }.ToList().Exists(s => item.Name.ToLower().Contains(s)))
                {
                    val = "*****";
                }
                else
                {
                    // A getter that throws leaves the value as an empty string instead of aborting
                    // the dump; this includes indexers, which GetValue with no index arguments
                    // cannot read.
                    try
                    {
                        if (item is PropertyInfo)
                        {
                            val = ((PropertyInfo)item).GetValue(esObject, null);
                        }
                        else if (item is FieldInfo)
                        {
                            val = ((FieldInfo)item).GetValue(esObject);
                        }
                    }
                    catch
                    {
                    }
                }

                if (val != null)
                {
                    if (val is System.Collections.IList)
                    {
                        val = ListToString(val);
                    }
                    else if (val is Enum)
                    {
                        val = val.ToString();
                    }
                    else if (val.GetType().Namespace == esObjectType.Namespace)
                    {
                        val = val.GetType().Name + " [ " + val.ToString() + " [";
                    }
                }

                // A null value prints as nothing after the colon.
                values.Add(item.Name + ": " + val?.ToString());
            }
            ret += string.Join("; ", values);
            return ret;
        }

        public static string TrimXml(string val)
        {
            string returnValue = val;
            if (returnValue != null && returnValue.ToLower().IndexOf("<?xml ") != -1)
            {
                // The match only happens when the text ends with a closing tag. The greedy middle
                // then swallows everything between the first element's name and that tag, so
                // '<?xml version="1.0"?><root><a/></root>' becomes '<?xml version="1.0"?><root ...
                // </root>'.
                returnValue = Regex.Replace(returnValue, "(<?xml\\s+.*?\\?>\\s*<\\w+).*(</\\w+>)$", "$1 ... $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            return returnValue;
        }

        public static string TrimHtml(string val)
        {
            string returnValue = val;
            if (returnValue != null && returnValue.ToLower().IndexOf("<html ") != -1)
            {
                // Uses the same pattern shape as TrimXml, keyed on "<html " instead of an XML
                // declaration.
                returnValue = Regex.Replace(returnValue, "(<html\\s+.*?\\?>\\s*<\\w+).*(</\\w+>)$", "$1 ... $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            return returnValue;
        }

        private static string ListToString(object list)
        {
            var ilist = list as System.Collections.IList;
            if (ilist == null)
            {
                return "";
            }

            var array = list as Array;
            var iList = list as System.Collections.IList;
            // Arrays report their Length and other lists their Count; the number goes into the
            // header.
            string cnt = array != null ? array.Length.ToString() : iList != null ? iList.Count.ToString() : "-";

            List<string> values = new List<string>();
            var take = 50;
            // At most the first 50 items are rendered, and ", ..." marks that more exist.
            for (int i = 0; i < take && i < ilist.Count; i++)
            {
                values.Add(ilist[i] != null ? ilist[i].ToString() : "<null>");
            }
            // The header is the list's ToString with its namespace cut off and "[]" replaced by
            // the count, so an int[] holding 1, 2 and 3 gives "Int32(3) [{ 1 }, { 2 }, { 3 }]".
            return $"{list.ToString().Substring(list.GetType().Namespace.Length + 1).Replace("[]", $"({cnt})")} [{(values.Count > 0 ? $"{{ {string.Join(" }, { ", values)} }}" : "")}{(ilist.Count > take ? ", ..." : "")}]";
        }
    }
}
