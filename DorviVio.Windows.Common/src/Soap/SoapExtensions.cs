/*
 * Turns SOAP option and result objects into one-line log strings with sensitive members masked.
 * IsEsOptions picks which type to test, and IsEsOptionsType matches it against a fixed set of
 * option and result types, their subclasses, or anything in their namespaces.
 * EsOptionsPropertiesToString then lists public properties, or public fields when there are none,
 * as "Name: value" pairs joined by "; ". It recurses through ListToString for lists and for nested
 * values from the same namespace, and prints anything else with ToString trimmed by
 * TypeExtensions.TrimXml.
 */
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.EsAD2;
using DorviVio.Windows.Common.EsHistory;
using DorviVio.Windows.Common.EsMobile;
using DorviVio.Windows.Common.EsSearch;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DorviVio.Windows.Common.Soap
{
	public static class SoapExtensions
	{
		public static bool IsEsOptions(this object options)
		{
			var ret = false;
			if (options == null)
				return ret;

			var t = options.GetType();
			// For arrays the element type is tested, so an array of options counts like a single
			// options object.
			if (t.IsArray)
				t = options.GetType().GetElementType();

			// Arrays implement IList too, so a non-null first item's runtime type overrides the
			// element type; an empty list or a null first item keeps the earlier type.
			if (options is IList)
			{
				var optsEnum = options as IList;
				if (optsEnum != null && optsEnum.Count > 0)
				{
					var optsEnumItem = optsEnum[0];
					if (optsEnumItem != null)
						t = optsEnumItem.GetType();
				}
			}

			return IsEsOptionsType(t);
		}

		private static bool IsEsOptionsType(Type type)
		{
			var ret = false;

			Type[] typesToCheck = new[] {
				typeof(EsAD2.ESOptions),
				typeof(EsAD2.ESResult),

				typeof(EsShare.ESResult),

				typeof(EsTrackChanges.ESOptions),

				typeof(EsShare2.ESOptions),
				typeof(EsShare2.ESResult),

				typeof(EsStorage.ESOptions),
				typeof(EsStorage.ESResult),

				typeof(EsMobile.ESResult),

				typeof(SoapResults.SoapResult),

				typeof(Provision.Storage),

				typeof(EsHistory.ESOptions),
				typeof(EsHistory.ESResult),

				typeof(EsSearch.ESOptions),
				typeof(EsSearch.ESResult),

				typeof(EsTrackChanges.ESOptions),
				typeof(EsTrackChanges.ESResult),

				typeof(EsUpdates.ESOptions),
				typeof(EsUpdates.ESResult),

				typeof(EsWorkflows.ESOptions),
				typeof(EsWorkflows.ESResult),

				typeof(Backups.ESOptions),
				typeof(Backups.ESResult)
			};

			foreach (var compareType in typesToCheck)
			{
				// The namespace test makes any type from one of these namespaces match, even one
				// not listed here.
				if (type.Equals(compareType)
					|| type.IsSubclassOf(compareType)
					|| type.Namespace == compareType.Namespace)
				{
					ret = true;
					break;
				}
			}

			// Fallback: walks the base types for one named esoptions, esresult or soapresult,
			// compared in lower case, before checking for result-like properties.
			if (!ret)
			{
				var baseType = type.BaseType;

				bool findParentERESult = false;
				while (baseType != null)
				{
					var bt = baseType.Name.ToLower();
					if (bt == "esoptions" || bt == "esresult" || bt == "soapresult")
					{
						findParentERESult = true;
						break;
					}
					baseType = baseType.BaseType;
				}

				// Ищем некоторые свойства, встречающиеся в типе ESResult
				if (findParentERESult)
				{
					var pi1 = type.GetProperty("ResultCode", BindingFlags.Public | BindingFlags.Instance);
					var pi2 = type.GetProperty("ErrorMessage", BindingFlags.Public | BindingFlags.Instance);
					var pi3 = type.GetProperty("ErrorDetails", BindingFlags.Public | BindingFlags.Instance);

					var pi4 = type.GetProperty("Result", BindingFlags.Public | BindingFlags.Instance);
					ret = pi1 != null && pi1.DeclaringType == typeof(int)
						&& pi2 != null && pi2.DeclaringType == typeof(string)
						&& pi3 != null && pi3.DeclaringType == typeof(string)
						&& pi4 != null;
				}
			}

			return ret;
		}

		public static string EsOptionsPropertiesToString(this object options)
		{
			if (!options.IsEsOptions())
			{
				var str = options != null ? options.ToString() : "<null>";
				// Values that do not match, including null shown as "<null>", are not expanded.
				return TypeExtensions.TrimXml(str);
			}

			if (options is IList)
				return ListToString(options);

			var objType = options.GetType();
			var props = objType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			var fields = objType.GetFields(BindingFlags.Public | BindingFlags.Instance);

			var membersList = new List<MemberInfo>();
			if (props.Length > 0)
				membersList.AddRange(props);
			else if (fields.Length > 0)
				membersList.AddRange(fields);

			// Value types and objects with no public members are printed by their own ToString.
			if (objType.IsValueType || membersList.Count == 0)
				return options.ToString();

			var ret = new List<string>();
			foreach (var member in membersList)
			{
				object value = "";

				// This is a lower-cased substring test, so members such as "UserPassword" or
				// "ApiSecretKey" print "*****" and their getters are never called.
				var sensitiveProps = new List<string>() { "password", "pwd", "pswd", "passwd", "passwrd", "pswrd", "psswrd", "pass", "passcode", "passw", "secret", "secretkey" }.ToList();
				if (sensitiveProps.Exists(s => member.Name.ToLower().Contains(s)))
					value = "*****";
				else
				{
					// A getter that throws leaves the value as an empty string rather than failing
					// the whole log line.
					try
					{
						if (member is PropertyInfo)
							value = (member as PropertyInfo).GetValue(options, null);
						else if (member is FieldInfo)
							value = (member as FieldInfo).GetValue(options);
					}
					catch { }
				}

				if (value != null)
				{
					if (value is IList)
						value = ListToString(value);
					else if (value is Enum)
						value = value.ToString();
					else
					{
						var valType = value.GetType();
						// Only nested objects from the options' own namespace are expanded
						// recursively; other types use their own ToString.
						if (valType.Namespace == objType.Namespace)
							value = value.GetType().Name + " [ " + value.EsOptionsPropertiesToString() + " [";
					}
				}

				// A null member value prints as "Name: " with nothing after it.
				ret.Add(member.Name + ": " + (value != null ? value.ToString() : null));
			}
			return string.Join("; ", ret);
		}

		private static string ListToString(object list)
		{
			var listEnum = list as IList;
			if (listEnum == null)
				return "";

			var arr = list as Array;
			var col = list as ICollection;
			// The count shown is Array.Length, else ICollection.Count, else "-".
			var listCount = arr != null ? arr.Length.ToString() : (col != null ? col.Count.ToString() : "-");

			var ret = new List<string>();

			// Ограничиваем количество элементов в выводе
			int listLimit = 50;
			// At most 50 items are formatted; a list of 120 yields 50 entries followed by ", ...".
			for (int i = 0; i < listLimit && i < listEnum.Count; i++)
			{
				var item = listEnum[i];
				string str = item != null ? item.EsOptionsPropertiesToString() : "<null>";
				ret.Add(str);
			}

			// The header is the list's ToString with its namespace prefix cut off and "[]"
			// replaced by the count, so an array printing as "Ns.Item[]" with 3 items becomes
			// "Item(3)".
			return string.Format("{0} [{1}{2}]", list.ToString().Substring(list.GetType().Namespace.Length + 1).Replace("[]", "(" + listCount + ")"), ret.Count > 0 ? "{ " + string.Join(" }, { ", ret) + " }" : "", listEnum.Count > listLimit ? ", ..." : "");
		}
	}

	public class SoapMethodInfo
	{
		public bool IsAuth { get; set; }
	}
}
