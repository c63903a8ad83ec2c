/*
 * Converts between a fixed-layout text string and an object of type T, using the type from
 * DataAccess.GetGenericType<T> as the layout and GenericData for parsing and formatting. Blank
 * input, a missing layout type or a failed conversion give default(T) or null instead of an
 * exception, and failures are logged through Helper.WriteLog.
 */
using IDAL;
using PRUtility;
using System;
using DALFactory;

namespace FileReadWriterDAL
{
    public class GenericConverterData<T> : IGenericData<T>
    {
        public T GetGenericObject(string DATA)
        {
            if (String.IsNullOrWhiteSpace(DATA)) return default(T);
            GenericData G_DATA = new GenericData();
            T typeGeneric = default(T);
            Type GENERIC_T = DataAccess.GetGenericType<T>();
            if (GENERIC_T == null)
            {
                return default(T);
            }
            try
            {
                // Passes false for the flag that DynamicMishudarMasof.GetObject forwards as
                // IS_TANDEM.
                typeGeneric = G_DATA.GET_OBJECT_DATA<T>(GENERIC_T, DATA.ToCharArray(), false);
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
            }
            return typeGeneric;

        }

        public string GetDataFromGenericObject(T val)
        {
            try
            {
                Type GENERIC_T = null;
                GENERIC_T = DataAccess.GetGenericType<T>();
                GenericData G_DATA = new GenericData();
                if (GENERIC_T != null)
                {
                    // Uses the "F" mode, where DynamicMishudarMasof's formatting calls pass "N".
                    return G_DATA.GetFromoGenericObject<T>(val, GENERIC_T, "F");
                }
                else return null;
            }
            catch (Exception E)
            {
                Helper.WriteLog(E.Message);
                return null;
            }

        }
    }
}
