/*
 * Models one share recipient (a person, group or external entity) for a WPF view, with its contact
 * fields, recipient kind and check state. Input can be checked two ways: IsValid tests name, email
 * and mobile against regex patterns held in application resources, while Validate and GetErrors
 * test the mobile against the list of patterns given to the constructor. The class also writes and
 * reads one CSV row per recipient, using the current culture's list separator, and GetCsvHeader
 * supplies a matching header row.
 */
using GalsaRio.Common.Wpf.Validators;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class UserItem : INotifyDataErrorInfo
    {
        // 为 -1 代表是选择群成员列表
        public static int USER_FOR_GROUP = -1;
   
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
       
        public bool IsExternal
        {
            get { return RecipientType.External == RecipientType || RecipientType.ExternalGroup == RecipientType; }
        }

        public bool IsGroup
        {
            get { return RecipientType.Group == RecipientType || RecipientType.ExternalGroup == RecipientType; }
        }

        //是外部群组
        public bool IsExternalGroup
        {
            get { return RecipientType.ExternalGroup == RecipientType; }
        }

        /// <summary>
        /// IsExternal already covers ExternalGroup, so this is true exactly when IsExternal is.
        /// </summary>
        public bool IsExternalEntity
        {
            get { return IsExternal || IsExternalGroup; }
        }

        public RecipientType RecipientType { get; set; }

        public bool IsShowMemebers { get; set; }

        public bool? IsChecked { get; set; }

        public int? GroupId { get; set; }
        /// <summary>
        /// The resource getters look up Application.Current on every read, so they need a running
        /// WPF application.
        /// </summary>
        private static String sStringMobileNoRegex
        {
            get { return Application.Current.Resources["StringMobileNoRegex"] as String; }
        }

        private static String sStringEmailRegex
        {
            get { return Application.Current.Resources["StringEmailRegex"] as String; }
        }

        /// <summary>
        /// The titles are in the same order as the columns ToCsvString writes: name, email, mobile.
        /// </summary>
        private static String[] sCsvHeaderTitles
        {
            get
            {
                return new[]
                {
                    (string) Application.Current.Resources["StringName"],
                    (string) Application.Current.Resources["StringEmail"],
                    (string) Application.Current.Resources["StringMobile"]
                };
            }
        }

        private static String sStringValidatorMobileNotValid
        {
            get { return Application.Current.Resources["StringValidatorMobileNotValid"] as String; }
        }

        public String Tooltip
        {
			get
			{
			    // Mobile and UserName only appear when filled in, and UserName only when Email is
			    // also set; for example "A", "1", "e", "u" gives "A (1)", a line break, then
			    // "e(u)".
			    return FullName + (string.IsNullOrEmpty(Mobile) ? "" : " (" + Mobile + ")") + (string.IsNullOrEmpty(Email) ? "" : "\n" + Email + (string.IsNullOrEmpty(UserName)  ? "" : "(" + UserName + ")"));
			}
        }

        /// <summary>
        /// FullName and a matching Email are required, and Mobile is checked only when present.
        /// </summary>
        public virtual bool IsValid()
        {
            if (String.IsNullOrEmpty(FullName))
            {
                return false;
            }
            if (!CheckEmail())
            {
                return false;
            }

            if (!String.IsNullOrEmpty(Mobile) && !CheckMobile())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Regex.Match throws on a null Mobile, so callers check it first, as IsValid does.
        /// </summary>
        public bool CheckMobile()
        {
            var result = Regex.Match(Mobile, sStringMobileNoRegex, RegexOptions.IgnoreCase).Success;
            return result;
        }

        public bool CheckEmail()
        {
            // A null Email fails at once instead of reaching Regex.Match.
            var result = Email != null && Regex.Match(Email, sStringEmailRegex, RegexOptions.IgnoreCase).Success;
            return result;
        }

        public static String GetCsvHeader()
        {
            return String.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, UserItem.sCsvHeaderTitles);
        }

        public String ToCsvString()
        {
            // Each value is wrapped in double quotes and a null value becomes an empty pair, so
            // "A", "e", null with a comma separator gives "A","e","".
            var result = String.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator,
                (new[] {FullName, Email, Mobile}).Select(value => "\"" + value + "\"")
            );
            return result;
        }

        public static UserItem FromCsvString(string csvString, int[] indexes = null)
        {
            // Splits on the culture's separator and always on comma as well, so both ';' and ','
            // files can be read.
            var seps = CultureInfo.CurrentCulture.TextInfo.ListSeparator.ToCharArray()
                    .Union(new[] { ',' }).ToArray();

            var quotes = new[] { '"', ' ', '\'' };
            // Trimming removes double quotes, single quotes and spaces from both ends of each
            // field, not from inside it.
            var values =
                    csvString.Split(seps)
                        .Select(s => s.Trim(quotes))
                        .ToArray();
            var result = new UserItem();
            // The indexes give the columns of FullName, Email and Mobile in that order, and are
            // used only when exactly three are given; otherwise columns 0, 1 and 2 are assumed.
            if (indexes != null && indexes.Length == 3)
            {
                // A column beyond the end of the row leaves its property null, so a row "A;e"
                // yields no Mobile.
                if (values.Length > indexes[0])
                {
                    result.FullName = values[indexes[0]];
                }

                if (values.Length > indexes[1])
                {
                    result.Email = values[indexes[1]];
                }

                if (values.Length > indexes[2])
                {
                    result.Mobile = values[indexes[2]];
                }
            }
            else
            {
                if (values.Length > 0)
                {
                    result.FullName = values[0];
                }

                if (values.Length > 1)
                {
                    result.Email = values[1];
                }

                if (values.Length > 2)
                {
                    result.Mobile = values[2];
                }
            }
            return result;
        }

        public Boolean HasErrors
        {
            get
            {
                return true;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A null target is ignored, and IsChecked and GroupId are left unchanged on the target.
        /// </summary>
        public void CopyTo(UserItem item)
        {
            if (item == null)
                return;
            item.UserId = this.UserId;
            item.UserName = this.UserName;
            item.FullName = this.FullName;
            item.Email = this.Email;
            item.Mobile = this.Mobile;
            item.RecipientType = this.RecipientType;
            item.IsShowMemebers = this.IsShowMemebers;
        }

        /// <summary>
        /// Only the Mobile errors from GetErrors count here; the name and email rules of IsValid
        /// are not applied.
        /// </summary>
        public virtual bool Validate()
        {
            var mobileErrorsCount = GetErrors("Mobile").Cast<string>().Count();
            return mobileErrorsCount==0;
        }

        /// <summary>
        /// Any property name other than "Mobile" yields an empty list.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var result = new List<string>();

            if ("Mobile".Equals(propertyName))
            {
                var validator = new RegexValidator()
                                    {
                                        FieldName = propertyName, ErrorMessage = sStringValidatorMobileNotValid,IsAllowEmpty = true
                                    };

                // The patterns are tried in order; the first one that accepts the mobile clears
                // any earlier messages and ends the loop, so one match is enough. With no patterns
                // the list stays empty and the mobile counts as valid.
                foreach (var regex in _otpRegexs??new List<string>())
                {
                    validator.Regex = regex;

                    var validationResult = validator.Validate(Mobile, Thread.CurrentThread.CurrentCulture);
                    if(validationResult.IsValid)
                    {
                        result.Clear();
                        break;
                    }
                    // Each pattern that rejects the mobile adds one message, so three failing
                    // patterns give three entries.
                    if(validationResult?.ErrorContent != null)
                        result.Add(validationResult.ErrorContent.ToString());

                }

            }
            return result;
        }


        /// <summary>
        /// Two UserItem objects are equal when their UserId values match, even if every other field
        /// differs; any other object falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as UserItem;
            if(item != null)
                return this.UserId == item.UserId;
            return base.Equals(obj);
        }


	    /// <summary>
	    /// Holds the mobile patterns for GetErrors; it may be null, which GetErrors treats as an
	    /// empty list.
	    /// </summary>
	    private List<string> _otpRegexs = new List<string>();

	    public UserItem()
	    {
	    }

	    public UserItem(List<string> otpRegexs)
	    {
	        _otpRegexs = otpRegexs;
	    }
    }
}
