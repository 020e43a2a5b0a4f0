/*
 * Holds one OTP format rule: a format type, a regex, validation text and a list of policy
 * settings. It can be copied from EsStorage.OtpFormat, from EsShare2.OtpFormat or from another
 * instance, and it has value equality over all four members.
 */
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Provision
{
    public class OtpFormat
    {
        private EsShare2.OtpFormatType FormatType;

        public string RegEx;

        public string Validation;

        public List<string> PolicySettings;

        public OtpFormat()
        {
        }

        public OtpFormat(EsStorage.OtpFormat otpFormat)
        {
            // Any source FormatType whose integer value is 0 maps to Numeric, and every other
            // value maps to String.
            this.FormatType = ((int)otpFormat.FormatType == 0 ? EsShare2.OtpFormatType.Numeric : EsShare2.OtpFormatType.String);
            this.RegEx = otpFormat.RegEx;
            this.Validation = otpFormat.Validation;
            // Each copy constructor needs a non-null PolicySettings, because the List constructor
            // throws on null.
            this.PolicySettings = new List<string>(otpFormat.PolicySettings);
        }

        public OtpFormat(OtpFormat otpFormat)
        {
            this.FormatType = otpFormat.FormatType;
            this.RegEx = otpFormat.RegEx;
            this.Validation = otpFormat.Validation;
            this.PolicySettings = new List<string>(otpFormat.PolicySettings);
        }

        public OtpFormat(EsShare2.OtpFormat otpFormat)
        {
            this.FormatType = otpFormat.FormatType;
            this.RegEx = otpFormat.RegEx;
            this.Validation = otpFormat.Validation;
            this.PolicySettings = new List<string>(otpFormat.PolicySettings);
        }


        public override bool Equals(object obj)
        {
            if (obj is OtpFormat otpFormat)
            {
                // PolicySettings are compared after joining them with ";", so the same strings in
                // another order compare unequal. Objects of other types fall back to reference
                // equality.
                return this.FormatType == otpFormat.FormatType && this.RegEx == otpFormat.RegEx && this.Validation == otpFormat.Validation && string.Join(";", this.PolicySettings) == string.Join(";", otpFormat.PolicySettings);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
