using System;
using DAL;
using ModelData;

namespace CnpInterface
{
    /// <summary>
    /// Readable texts for the log and the output, as in EmvInterface: a code is described by its
    /// name in the enum it belongs to (a status without a name, such as a host response code, by
    /// its number).
    /// </summary>
    public static class clsDescription
    {
        public static string getAshStatusDescription(ErrorGlobal status)
        {
            return Enum.IsDefined(typeof(ErrorGlobal), status) ? status.ToString() : "status " + (int)status;
        }

        public static clsTagItem getServerOffDemandDescriptionTag(ServerOffMsg msg, string sSection)
        {
            clsTagItem item = new clsTagItem();
            item.tagName = "ServerOffDemand";
            item.tagValue = Enum.IsDefined(typeof(ServerOffMsg), msg) ? msg.ToString() : "";
            if (!sSection.Trim().Equals(""))
            {
                item.tagValue += " - " + sSection.Trim();
            }
            return item;
        }
    }
}
