using System;
using System.Linq;
using DAL;
using ModelData;

namespace EmvInterface
{
    /// <summary>
    /// Readable texts for the log and the output: a code is described by its name in the enum it
    /// belongs to, and a log entry is a tag whose value joins the code, its name, the detail and
    /// the place (method) it comes from.
    /// </summary>
    public static class clsDescription
    {
        public static clsTagItem getTagStatus(ErrorGlobal status, string sDetail, string sWhere = "")
        {
            return tag("Status", ((int)status).ToString(), getAshStatusDescription(status), sDetail, sWhere);
        }

        /// <summary>A status number of the transaction, receipt or negative file.</summary>
        public static clsTagItem getTranTagStatus(int status, string sDetail, string sWhere)
        {
            return tag("Status", status.ToString(), sDetail, sWhere);
        }

        public static clsTagItem getServerOffDemandDescriptionTag(ServerOffMsg msg, string sSection)
        {
            return tag("ServerOffDemand", name(msg), sSection);
        }

        public static clsTagItem getAuthDescriptionTag(AshReason reason)
        {
            return tag("AshReason", ((int)reason).ToString(), getAshReasonDescription(reason));
        }

        public static clsTagItem getDescriptionTag(string sMethod)
        {
            return tag("Description", sMethod);
        }

        public static clsTagItem getFieldDescriptionTag(string sField, int value)
        {
            return tag(sField, value.ToString());
        }

        /// <summary>The DCC status is an ErrorGlobal code as text (field 39 of the reply).</summary>
        public static clsTagItem getTagDccStatus(string statusDcc)
        {
            int iStatus;
            string sDescription = int.TryParse((statusDcc ?? "").Trim(), out iStatus) ? getAshStatusDescription((ErrorGlobal)iStatus) : "";
            return tag("StatusDcc", sDescription.Equals("") ? statusDcc : sDescription);
        }

        public static clsTagItem AddErrorTag(string sName, string sValue, string sDetail, string sWhere)
        {
            return tag(sName, sValue, sDetail, sWhere);
        }

        /// <summary>The reason code the host link returns with a failed authorization.</summary>
        public static clsTagItem getTandemReasonCodeDescription(int reasonCode)
        {
            return tag("ReasonCode", reasonCode.ToString());
        }

        /// <summary>
        /// The name of the status; the clean (0) and approved (777) values, which carry many names,
        /// read as the success text that clsGlobalF.updateOutputObj knows.
        /// </summary>
        public static string getAshStatusDescription(ErrorGlobal status)
        {
            if (status == ErrorGlobal.OK || status == ErrorGlobal.STATUS_777)
                return "תקין";
            return name(status);
        }

        public static string getAshReasonDescription(AshReason reason)
        {
            return name(reason);
        }

        public static string getAuthCodeDescription(int code)
        {
            return name((AuthCodeManpik)code);
        }

        static string name<T>(T value)
        {
            return Enum.IsDefined(typeof(T), value) ? value.ToString() : "";
        }

        static clsTagItem tag(string sName, params string[] parts)
        {
            clsTagItem item = new clsTagItem();
            item.tagName = sName;
            item.tagValue = string.Join(" - ", parts.Where(p => p != null && !p.Trim().Equals("")).Select(p => p.Trim()));
            return item;
        }
    }
}
