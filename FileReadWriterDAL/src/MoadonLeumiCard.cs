/*
 * Reads and writes the MoadonLeumiCardInfo_3_6_3 record to a text file, and converts it to and
 * from a data string. FILE_PATH comes from configuration and is rewritten by each call through
 * GetFilePath or GetfullPath, so it carries state between calls. GetMoadonLeumiCard and
 * WriteMoadonLeumiCard go through GenericData with the type DALFactory resolves.
 * GetMoadonLeumiCard1 and WriteMoadonLeumiCard1 work by hand instead: the first reads the header
 * with Header and the body with the reflection parser GetMoadonLeumiCardTypes, and the second
 * builds the text field by field before writing it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FileReadWriterDAL
{
    public class MoadonLeumiCard : IDAL.IMoadonLeumiCard
    {
        /// <summary>
        /// Target file, shared across calls; each read or write may replace it, so a later
        /// directory-only FP reuses the file name left here.
        /// </summary>
        string FILE_PATH = "";
        string WD;               // WORKING_DIRECTORRY;

        public MoadonLeumiCard()
        {
            try
            {
                 // The setting key is MuadonLeumiCard; 1102.txt is used when the setting is empty
                 // or missing, or when reading configuration throws.
                 FILE_PATH = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["MuadonLeumiCard"]) ? "1102.txt" : System.Configuration.ConfigurationManager.AppSettings["MuadonLeumiCard"];
            }
            catch {
                FILE_PATH = "1102.txt";
           }

            try
            {  // Add WorkingDirectory
                 WD = System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch {  WD = null;  }

        }

        /// <summary>
        /// A non-null FP goes through GetFilePath, otherwise FILE_PATH is expanded against WD. A
        /// failed resolution sets Err and returns null. The record gets a fresh, empty HeaderInfo
        /// rather than one read from the file.
        /// </summary>
        public Model.MoadonLeumiCardInfo_3_6_3 GetMoadonLeumiCard(out string Err, string FP = null)
        {
            Err = "";

            if (FP != null) {
               try { GetFilePath(FP,out Err); }
               catch (Exception ex) {
                Err = ex.Message;
                // Nulling the path routes the call to the not-found error below.
                FILE_PATH = null;
                } 
              }
            else {
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
            }
            if (string.IsNullOrEmpty(FILE_PATH)) {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            Model.HeaderInfo header = new Model.HeaderInfo();
            GenericData pdh = new GenericData();
            System.Type DATA_TYPE = null;

            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);

            if (string.IsNullOrEmpty(FILE_PATH) || DATA_TYPE == null) return null;

            Model.MoadonLeumiCardInfo_3_6_3 m_leumi = pdh.GET_OBJECT<Model.MoadonLeumiCardInfo_3_6_3>(DATA_TYPE, FILE_PATH, out Err);

            if ( m_leumi != null && header != null) {
                m_leumi.header = header;
                return m_leumi;
                }
            return null;
        }
        /// <summary>
        /// Sets FILE_PATH from FP. An unreadable path (for example, one not yet created) or a
        /// non-directory with a file name becomes the path, and an existing directory receives the
        /// current file name. Any other FP, and an empty one, leaves FILE_PATH alone; Err is never
        /// filled.
        /// </summary>
        void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP)) {
                FileAttributes? attr = null;
                try { attr = System.IO.File.GetAttributes(FP);  }
                catch { attr = null; }
                if (attr == null || (attr & FileAttributes.Directory) != FileAttributes.Directory &&
                    !string.IsNullOrEmpty(System.IO.Path.GetFileName(FP)))
                    {
                        // File in use
                        FILE_PATH = FP;
                    }
                else if (attr != null && (attr & FileAttributes.Directory) == FileAttributes.Directory &&
                    !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(System.IO.Path.GetFileName(FILE_PATH)))
                    {
                        // Add file name to Derektory
                        FILE_PATH = System.IO.Path.Combine(FP, System.IO.Path.GetFileName(FILE_PATH));
                    }
            }
       }
       /// <summary>
       /// Rereads the stored card at the resolved path and writes m_leumi through GenericData only
       /// when nothing usable is stored or the stored card compares greater. Exceptions are logged
       /// and return false; a skipped write returns true.
       /// </summary>
       public bool WriteMoadonLeumiCard(Model.MoadonLeumiCardInfo_3_6_3 m_leumi, string FP = null)
       {
            string Err = "";
            try {

               if (FP != null) {
                try {  GetFilePath(FP,out Err);  }
                     catch { throw; }
               }
               else {
                    FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);
               }
              if (string.IsNullOrEmpty(FILE_PATH)) {
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                Model.MoadonLeumiCardInfo_3_6_3 m_leumi1 = GetMoadonLeumiCard(out Err, FP);
                // With a stored card, the choice rests on CompareTo alone. Without one, writing
                // proceeds when Err is blank or IsFileNotExist(Err) is true.
                if (!(((m_leumi1 != null) || (!PRUtility.Helper.IsFileNotExist(Err))) && 
                        ((m_leumi1 != null) || (!string.IsNullOrWhiteSpace(Err)))) ||
                        m_leumi1.CompareTo(m_leumi) > 0) {
                        System.Type DATA_TYPE = null;
                        System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);
                        GenericData pdh = new GenericData();
                        
                        if (DATA_TYPE != null && !string.IsNullOrEmpty(FILE_PATH))
                        {
                             return pdh.WriteToGenericObject<Model.MoadonLeumiCardInfo_3_6_3>(m_leumi, DATA_TYPE, FILE_PATH, "N");
                        }
                   } 
                }  
            catch (Exception e)
            {
                PRUtility.Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Parses one data string with GET_OBJECT_DATA, passing IS_TANDEM through. The result is
        /// null for blank input, an unresolved type or a logged parse exception.
        /// </summary>
        public Model.MoadonLeumiCardInfo_3_6_3 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA)) return null;
            
            Model.HeaderInfo header = new Model.HeaderInfo();

            GenericData h_pdh = new GenericData();
            System.Type DATA_TYPE = null;
            Model.MoadonLeumiCardInfo_3_6_3 m_leumi = null;

            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);
            if (DATA_TYPE == null) return null;

            try {
               m_leumi = h_pdh.GET_OBJECT_DATA<Model.MoadonLeumiCardInfo_3_6_3>(DATA_TYPE, DATA.ToCharArray(), IS_TANDEM);
               if ( m_leumi != null && header != null) {
                    m_leumi.header = header;
                }
            }
            catch (Exception e) { PRUtility.Helper.WriteLog(e.Message);}

            return m_leumi;
        }

        /// <summary>
        /// Turns d back into its string form; the result is null for an unresolved type or a logged
        /// exception.
        /// </summary>
        public string GetDataFromObject(Model.MoadonLeumiCardInfo_3_6_3 d)
        {
            try
            {
            System.Type DATA_TYPE = null;
            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);
            GenericData g_dh = new GenericData();
            if (DATA_TYPE != null)
            {
                return g_dh.GetFromoGenericObject<Model.MoadonLeumiCardInfo_3_6_3>(d, DATA_TYPE, "N");
            }

                return null;
            }
            catch (Exception e) { PRUtility.Helper.WriteLog(e.Message); return null; }
         }


        /// <summary>
        /// Unlike GetMoadonLeumiCard, reads the real header from FILE_PATH with Header.GetHeader
        /// and uses FILE_PATH without WD expansion. A null header or body gives null, and the Err
        /// from GetHeader is dropped.
        /// </summary>
        public  Model.MoadonLeumiCardInfo_3_6_3 GetMoadonLeumiCard1()
        {
            string Err = "";

            Header h = new Header();
            Model.HeaderInfo header = h.GetHeader(FILE_PATH, out Err);
            Model.MoadonLeumiCardInfo_3_6_3 m_leumi = GET_M_LEUMI_CARD();
            if (m_leumi != null && header != null) {
                m_leumi.header = header;
                return m_leumi;
              }
            return null;
        }

        /// <summary>
        /// Hand-built writer. It rereads the stored card through GetMoadonLeumiCard with no FP, so
        /// FILE_PATH is expanded against WD first, and it writes only when the stored card compares
        /// greater than m_leumi. It returns false for a null argument or a logged exception, and
        /// true otherwise, including when nothing is written.
        /// </summary>
        public bool WriteMoadonLeumiCard1(Model.MoadonLeumiCardInfo_3_6_3 m_leumi)
        {
            string Err = "";
            if (m_leumi == null) return false;
            try
            {

               Model.MoadonLeumiCardInfo_3_6_3 m_leumi1 = GetMoadonLeumiCard(out Err);
                if (m_leumi1.CompareTo(m_leumi) > 0) {
                    if (string.IsNullOrEmpty(FILE_PATH)) return false;

                System.Type DATA_TYPE = null;
                    System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);

                    StringBuilder S_B =new StringBuilder();

                        // Text is built in DATA_TYPE's GetFields order, so that order fixes the
                        // column layout. header is serialized by Header.GetWriteHeaderData and
                        // each other field by GetWriteMoadonLeumiCardData.
                        if (DATA_TYPE != null && H_ASS != null) {
                            FieldInfo[] FIs = DATA_TYPE.GetFields();
                            foreach (FieldInfo NEXT_FIELD in FIs)
                            {
                                if (NEXT_FIELD.Name == "header")
                                 {
                                 Header d = new Header();
                                 d.GetWriteHeaderData(m_leumi.header, ref S_B);
                                }
                                else
                                {
                                GetWriteMoadonLeumiCardData(m_leumi, NEXT_FIELD, H_ASS, DATA_TYPE, ref S_B);
                                }
                            }
                             // Nothing is written when the builder stayed empty; 1255 is passed
                             // through to WriteDataToFiles as given.
                             if (S_B != null && S_B.Length > 0)
                                PRUtility.Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(), 1255);
                        }
                   }
                }
                catch (Exception e)
                {
                    PRUtility.Helper.WriteLog(e.Message);
                    return false;
                }
             return true;
        }

        /// <summary>
        /// Appends one field of m_leumi to S_B. A string or primitive value goes through
        /// GetFormatData with its attribute Size. A MOADON_LEUMI[] field writes each ARR_M_LEUMI
        /// element, appending each element's attributed fields in turn. Fields of any other type
        /// append nothing.
        /// </summary>
        private void GetWriteMoadonLeumiCardData(Model.MoadonLeumiCardInfo_3_6_3 m_leumi, System.Reflection.FieldInfo NEXT_FIELD, 
                                                 System.Reflection.Assembly H_ASS, System.Type H_TYPE, ref StringBuilder S_B)
        {
                Type FIELD_TYPE = StructSerializer.Serializer.GetFieldType(NEXT_FIELD);
                object[] sAttributes = NEXT_FIELD.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);

                if (sAttributes != null )
                {
                string varName = NEXT_FIELD.Name;
                // There is one append pass per StructElementAttribute, so a field carrying two
                // attributes is written twice.
                foreach (Attribute attr in sAttributes)
                {
                StructSerializer.StructElementAttribute sAttribute = attr as StructSerializer.StructElementAttribute;
                    if (sAttribute == null) continue;

                    if (FIELD_TYPE == typeof(string) || (FIELD_TYPE).IsPrimitive)
                        {
                            S_B.Append(PRUtility.Helper.GetFormatData(NEXT_FIELD.GetValue(m_leumi).ToString(), sAttribute.Size, true, true));
                     }
                    else if (FIELD_TYPE.IsArray)
                    {
                        Type ARRAY_TYPE = StructSerializer.Serializer.GetFieldType(NEXT_FIELD);
                        if (ARRAY_TYPE == typeof(Model.MOADON_LEUMI[]))
                        {

                            // The array written is always m_leumi.ARR_M_LEUMI, chosen by the
                            // field's type rather than its name.
                            for (int i = 0; i < m_leumi.ARR_M_LEUMI.Length; i++)
                            {
                                var Type_Fields = m_leumi.ARR_M_LEUMI[i].GetType().GetFields();
                                foreach (var Type_Field in Type_Fields )
                                {
                                    string The_variableName = Type_Field.Name;
                                    object[] The_Tat_Attributes = Type_Field.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
                                    if (The_Tat_Attributes != null && The_Tat_Attributes.Length > 0)
                                    foreach (Attribute The_attr in The_Tat_Attributes)
                                    {
                                        StructSerializer.StructElementAttribute The_sAtt = The_attr as StructSerializer.StructElementAttribute;
                                        if (The_sAtt == null) continue;

                                        S_B.Append(PRUtility.Helper.GetFormatData(Type_Field.GetValue(m_leumi.ARR_M_LEUMI[i]).ToString(), The_sAtt.Size, true, true));

                                    }
                                  }
                              }
                        }
                    }
                }
             }
        }
        
        /// <summary>
        /// Parses each non-blank line of FILE_PATH and keeps only the last result. No lines, an
        /// unreadable file or a logged parse error give null.
        /// </summary>
        public Model.MoadonLeumiCardInfo_3_6_3 GET_M_LEUMI_CARD()
        {
            if (string.IsNullOrEmpty(FILE_PATH)) return null;
         
            System.Type DATA_TYPE = null;
            System.Reflection.Assembly H_ASS = DALFactory.DataAccess.GetAssemblyTypeMoadonLeumiCard(ref DATA_TYPE);

            if (H_ASS != null && DATA_TYPE != null) {

                object CALL_TRAN = null;  // M_LEUMI
            try
            {
            var lines = from line in System.IO.File.ReadAllLines(FILE_PATH) where !string.IsNullOrWhiteSpace(line) select line;
            foreach (var line in lines)
            {
                CALL_TRAN = GetMoadonLeumiCardTypes(line.ToString(), DATA_TYPE);
            }
                return (Model.MoadonLeumiCardInfo_3_6_3)CALL_TRAN;
            }
            catch (Exception e)  {  PRUtility.Helper.WriteLog(e.Message);  }
            }
            return null;
        }

        /// <summary>
        /// Reflection parser that fills O (created from T when null) from Line, using each public
        /// field's StructElementAttribute and skipping header and unattributed fields. Each array
        /// field, primitive or not, is treated as an array of objects built with a parameterless
        /// constructor. These arrays are filled only on the top-level record, with length
        /// No_entries, which must be set earlier in GetFields order.
        /// </summary>
        object  GetMoadonLeumiCardTypes(string Line, System.Type T, object O = null, int INDEX_POSITION = 0)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] FIs = T.GetFields();
                char[] DATA = Line.ToCharArray();
                Type ARRAY_TYPE = null;

                if (O == null) {
                    O = Activator.CreateInstance(T);
               }

                for (int INDEX = 0; INDEX < FIs.Length; INDEX++)
                {
                    if (FIs[INDEX].Name == "header")  continue;

                if (FIs[INDEX].MemberType == MemberTypes.Field)
                 {
                    ARRAY_TYPE = StructSerializer.Serializer.GetFieldType(FIs[INDEX]);
                    object[] sAttributes = FIs[INDEX].GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
                    if (sAttributes == null || sAttributes.Length == 0)
                         continue;

                    string varName = FIs[INDEX].Name;
                    StructSerializer.StructElementAttribute sAttribute = null;

                    // The last attribute found is the one used.
                    foreach (Attribute attr in sAttributes)   {
                         sAttribute = attr as StructSerializer.StructElementAttribute;
                          if (sAttribute == null) continue;
                        }

                    if (ARRAY_TYPE.IsArray)
                    {
                        Func<int, int, int> calcCounterPosition = StructSerializer.Serializer.GetLoopPosition;
                        if (O != null) {
                          if (O.GetType() == typeof(Model.MoadonLeumiCardInfo_3_6_3 ))  {
                                Array pb = Array.CreateInstance(ARRAY_TYPE.GetElementType(), Convert.ToInt32(O.GetType().GetField("No_entries").GetValue(O)));
                                FIs[INDEX].SetValue(O, pb);

                                for (int pi = 0; pi < pb.Length; pi++)
                                {
                                    Object _P = ARRAY_TYPE.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                                    // Elements sit at fixed strides of the array field's Size:
                                    // with Size 40, element 0 gets offset 0 and element 2 gets
                                    // offset 80.
                                    INDEX_POSITION =  pi * sAttribute.Size;
                                    GetMoadonLeumiCardTypes(Line, _P.GetType(), _P, INDEX_POSITION);
                                    pb.SetValue(_P, pi);
                                }
                            }
                          }
                      }
                    else if (ARRAY_TYPE.IsPrimitive || ARRAY_TYPE == typeof(string))
                    {
                         // Unlike MesparMoadonCalTypes, the offset is not advanced between fields.
                         // Each field of an element passes the same element offset to
                         // SetObjectData, and the first element passes 0.
                         if (INDEX_POSITION > 0)
                             StructSerializer.Serializer.SetObjectData(DATA, ARRAY_TYPE, O, sAttribute, ref FIs[INDEX], INDEX_POSITION);
                        else StructSerializer.Serializer.SetObjectData(DATA, ARRAY_TYPE, O, sAttribute, ref FIs[INDEX], 0);
                    }
                 }
                }
            }
            return O;
        }
    }
}
