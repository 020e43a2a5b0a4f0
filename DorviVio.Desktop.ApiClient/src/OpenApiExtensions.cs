/*
 * Formats API option and result objects into single-line log text. IsEsOptions picks objects for
 * detailed output by base type names and the presence of ResultCode, ErrorMessage, ErrorDetails
 * and Result properties. EsOptionsPropertiesToString lists their public members with password-like
 * names masked and passes lists to ListToString, which recurses per element. Everything else falls
 * back to ToString, with XML bodies collapsed by TrimXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DorviVio.Desktop.ApiClient {
	public static class OpenApiExtensions {
		/// <summary>
		/// Null gives false. An array is judged by its element type, but any non-empty IList whose
		/// first item is not null is judged by that item's runtime type, so an empty List&lt;T&gt;
		/// is judged by List&lt;T&gt; itself.
		/// </summary>
		public static bool IsEsOptions(this object options) {
			bool result = false;

			if (options == null) {
				return result;
			}

			Type t = options.GetType();

			if (t.IsArray) {
				t = options.GetType().GetElementType();
			}

			if (options is IList) {
				IList optionsProps = options as IList;
				if (optionsProps != null && optionsProps.Count > 0 && optionsProps[0] != null) {
					t = optionsProps[0].GetType();
				}
			}

			return IsEsOptionsType(t);
		}

		private static bool IsEsOptionsType(Type type) {
			var result = new Type[0].FirstOrDefault(t => type.Equals(t) || type.IsSubclassOf(t) || type.Namespace == t.Namespace) != null;

			// If not matched by the type namespace or subclass/base type, match by the name/signature of the class. Uses the property names and types.
			if (!result) {
				// The walk starts at the base type, so a class only passes when it derives from
				// one named EsOptions, EsResult or SoapResult in any letter case.
				var estype = type.BaseType;
				bool isEsBase = false;
				while (estype != null) {
					string esname = estype.Name.ToLower();
					isEsBase = esname == "esoptions" || esname == "esresult" || esname == "soapresult";
					if (isEsBase) {
						break;
					}
					estype = estype.BaseType;
				}
				if (isEsBase) {
					var resultCodeProp = type.GetProperty("ResultCode", BindingFlags.Public | BindingFlags.Instance);
					var errorMessageProp = type.GetProperty("ErrorMessage", BindingFlags.Public | BindingFlags.Instance);
					var errorDetailsProp = type.GetProperty("ErrorDetails", BindingFlags.Public | BindingFlags.Instance);
					var resultProp = type.GetProperty("Result", BindingFlags.Public | BindingFlags.Instance);

					result = resultCodeProp != null && resultCodeProp.PropertyType == typeof(int)
						&& errorMessageProp != null && errorMessageProp.PropertyType == typeof(string)
						&& errorDetailsProp != null && errorDetailsProp.PropertyType == typeof(string)
						&& resultProp != null;
				}
			}
			return result;
		}

		/// <summary>
		/// Non-matching objects print via ToString, or "&lt;null&gt;", through TrimXml. For
		/// matching objects, public properties are listed, or public fields only when there are no
		/// properties; value types and memberless types fall back to ToString.
		/// </summary>
		public static string EsOptionsPropertiesToString(this object options) {
			if (!IsEsOptions(options)) {
				return TrimXml(options != null ? options.ToString() : "<null>");
			}

			if (options is IList) {
				return ListToString(options);
			}

			Type et = options.GetType();
			var objProps = et.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			var objFields = et.GetFields(BindingFlags.Public | BindingFlags.Instance);
			var propsFields = new List<MemberInfo>();

			if (objProps.Length > 0) {
				propsFields.AddRange(objProps);
			} else if (objFields.Length > 0) {
				propsFields.AddRange(objFields);
			}

			if (et.IsValueType || propsFields.Count == 0) {
				return options.ToString();
			}

			List<string> props = new List<string>();
			foreach (MemberInfo m in propsFields) {
				object val = "";
				// Substring match on the lower-cased member name, so names such as Passport or
				// SecretKeyId are masked as ***** too.
				bool isHidden = new[] { "password", "pwd", "pswd", "passwd", "passwrd", "pswrd", "psswrd", "pass", "passcode", "passw", "secret", "secretkey" }.ToList().Exists(s => m.Name.ToLower().Contains(s));
				if (isHidden) {
					val = "*****";
				} else {
					try {
						val = (m is PropertyInfo) ? (m as PropertyInfo).GetValue(options, null) : (m is FieldInfo ? (m as FieldInfo).GetValue(options) : "");
					} catch {
						// ignored, as might get here from properties requiring parameters, use defaults instead
					}
				}

				// A null value prints as just "Name: ". Same-namespace nested objects recurse as
				// "TypeName [ ... ]" and expand only if they also pass IsEsOptions.
				if (val != null) {
					if (val is IList) {
						val = ListToString(val);
					} else if (val is Enum) {
						val = val.ToString();
					} else if (val.GetType().Namespace == et.Namespace) {
						val = val.GetType().Name + " [ " + EsOptionsPropertiesToString(val) + " ]";
					}
				}
				props.Add(m.Name + ": " + val);
			}

			return string.Join("; ", props);
		}

		/// <summary>
		/// Keeps the declaration, the first element name and the last closing tag: "&lt;?xml
		/// version=\"1.0\"?&gt;&lt;root&gt;&lt;a/&gt;&lt;/root&gt;" becomes "&lt;?xml
		/// version=\"1.0\"?&gt;&lt;root ... &lt;/root&gt;". Null or non-XML text comes back
		/// unchanged.
		/// </summary>
		public static string TrimXml(string val) {
			string result = val;
			if (result != null && result.ToLower().IndexOf("<?xml ") != -1) {
				result = Regex.Replace(result, @"(<?xml\s+.*?\?>\s*<\w+).*(</\w+>)$", "$1 ... $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			return result;
		}

		/// <summary>
		/// Same collapse as TrimXml, keyed on "&lt;html "; null text, or text the pattern does not
		/// match, is returned unchanged.
		/// </summary>
		public static string TrimHtml(string val) {
			string result = val;
			if (result != null && result.ToLower().IndexOf("<html ") != -1) {
				result = Regex.Replace(result, @"(<html\s+.*?\?>\s*<\w+).*(</\w+>)$", "$1 ... $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			return result;
		}

		/// <summary>
		/// Formats up to 50 elements through EsOptionsPropertiesToString, with null as
		/// "&lt;null&gt;", and appends ", ..." beyond that. The header is the list's ToString
		/// without its namespace and with "[]" replaced by the size: a 3-element array of A.B.Foo
		/// gives "Foo(3) [{ a }, { b }, { c }]".
		/// </summary>
		private static string ListToString(object list) {
			IList listIface = list as IList;
			if (listIface == null) {
				return "";
			}

			Array asArray = list as Array;
			IList asIList = list as IList;
			string xArraySize = asArray != null ? asArray.Length.ToString() : (asIList != null ? asIList.Count.ToString() : "-");

			List<string> thisProps = new List<string>();
			int maxPropsNum = 50;
			for (int i = 0; i < maxPropsNum && i < listIface.Count; i++) {
				thisProps.Add(listIface[i] != null ? listIface[i].EsOptionsPropertiesToString() : "<null>");
			}

			return $"{list.ToString().Substring(list.GetType().Namespace.Length+1).Replace("[]", "(" + xArraySize + ")")} [{(thisProps.Count > 0 ? "{ " + string.Join(" }, { ", thisProps) + " }" : "")}{(listIface.Count > maxPropsNum ? ", ..." : "")}]";
		}
	}
}
