/*
 * Upload-request policy block laid out for XmlSerializer, with OTPFormats items named OtpFormat.
 * It overrides Equals to compare field by field, with OTP format lists checked in order by
 * IsOtpFormatsEquals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    public class RequestForFileUpload
    {
        public bool ExpireRequired;
        public bool OtpRequired;
        public bool NumberOfUploadRequired;
        public int NumberOfUpload;
        public bool FileSizeRequired;
        public long FileSize;
        public bool FileExtensionRequired;
        public string FileExtensions;
        public string UploadPath;
        public string FileSizeMeasure;
        public int DefaultURDuration;
        public bool WhiteList;
        [XmlArrayItem("OtpFormat")]
        public List<OtpFormat> OTPFormats;
        public global::DorviVio.Windows.Common.EsShare2.PolicyNotificationState Notifications;


        /// <summary>
        /// A null obj goes to base.Equals and returns false, and an object of another type fails
        /// the as cast and returns false. A null FileExtensions, UploadPath or FileSizeMeasure on
        /// this object gives false even when the other object's value is also null, because the ?.
        /// result is null rather than true.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj != null)
            {
                RequestForFileUpload policyObj = obj as RequestForFileUpload;
                if (policyObj != null && ExpireRequired == policyObj.ExpireRequired && OtpRequired == policyObj.OtpRequired && NumberOfUploadRequired == policyObj.NumberOfUploadRequired && NumberOfUpload == policyObj.NumberOfUpload
                    && FileSizeRequired == policyObj.FileSizeRequired && FileSize == policyObj.FileSize && FileExtensionRequired == policyObj.FileExtensionRequired && FileExtensions?.Equals(policyObj.FileExtensions) == true
                    && UploadPath?.Equals(policyObj.UploadPath) == true && FileSizeMeasure?.Equals(policyObj.FileSizeMeasure) == true && DefaultURDuration == policyObj.DefaultURDuration && WhiteList == policyObj.WhiteList && Notifications == policyObj.Notifications
                    && IsOtpFormatsEquals(OTPFormats, policyObj.OTPFormats))
                    return true;
                return false;
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// True only when both lists are non-null with the same Count and equal elements at each
        /// index, so [a, b] against [b, a] fails when a differs from b. Two null lists give false.
        /// If both arguments are the same list, the element checks are skipped and the result is
        /// true.
        /// </summary>
        public static bool IsOtpFormatsEquals(List<OtpFormat> obj1, List<OtpFormat> obj2)
        {
            if (obj1?.Count == obj2?.Count && obj1 != null)
            {
                for (int i = 0; i < obj1.Count; i++)
                {
                    if (!ReferenceEquals(obj1, obj2))
                    {
                        if (!obj1[i].Equals(obj2[i]))
                            return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
