using System;
using System.ComponentModel;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Text of an enum value's [Description] attribute, for logs and receipts.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// A value with no named member, or a member without a description, gives its plain name.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
