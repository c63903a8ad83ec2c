/*
 * Loads and saves one VectorInfo_5_4 record kept as fixed-width text in a file. The path comes
 * from configuration or from a caller-supplied file or directory, and the record type used for
 * conversion comes from DataAccess.GetAssemblyTypeVector4. GenericData does the actual conversion
 * between file or string and object. Both write methods first read the stored record and write
 * only when nothing usable was read or the stored record compares greater than the new one.
 * FILE_PATH is mutable state shared by every call, so each read or write can change the path later
 * calls use. A reflection-based path builds a line field by field and parses it back, tracking the
 * read offset in INDEX_POSITION.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Model;
using IDAL;
using PRUtility;
using System.IO;
using System.Configuration;
using StructSerializer;
using System.Reflection;
using DALFactory;

namespace FileReadWriterDAL
{
    public class Vector_5_4 : IVector_5_4
    {
        /// <summary>
        /// Starts as the configured file name or the literal fallback, then is overwritten by
        /// GetFilePath or Helper.GetfullPath on each call, so later calls start from the value an
        /// earlier call left.
        /// </summary>
        private string FILE_PATH;
        /// <summary>
        /// The AppSettings indexer returns null for a missing key, so WD is null both when the
        /// setting is absent and when the lookup throws.
        /// </summary>
        private string WD;

        #region Properties
        /// <summary>
        /// Character offset into the line being parsed by VectorTypes4; any value of zero or below
        /// means no positioned read has begun on this line.
        /// </summary>
        public int INDEX_POSITION { get; set; }
        #endregion Properties

        public Vector_5_4()
        {
            // -1 makes the first array field parsed in VectorTypes4 take its start from its
            // attribute Position.
            INDEX_POSITION = -1;

            try
            {
                // An empty or missing "Vector4" setting falls back to the literal file name.
                FILE_PATH = (string.IsNullOrEmpty(ConfigurationManager.AppSettings["Vector4"])) ? "1304.txt" :
                    ConfigurationManager.AppSettings["Vector4"];
            }
            catch
            {
                FILE_PATH = "1304.txt";
            }

            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }
        }

        /// <summary>
        /// With FP given, GetFilePath rebuilds FILE_PATH from it; otherwise FILE_PATH is resolved
        /// against WD. Returns null with Err set when no path remains; otherwise Err comes from
        /// GET_OBJECT. The header attached to the result is a new HeaderInfo, not one read from the
        /// file.
        /// </summary>
        public VectorInfo_5_4 GetVector_5_4(out string Err, string FP = null)
        {
            Err = "";
            if (FP != null)
            {
                try
                {
                    // GetFilePath only ever sets Err to an empty string, so any message here comes
                    // from an exception.
                    GetFilePath(FP, out Err);
                }
                catch (Exception es)
                {
                    Err = es.Message;
                    // Clearing the path sends control into the empty-path branch below, which
                    // replaces the exception message with the path error.
                    FILE_PATH = null;
                }
            }
            else
            {
                // The resolved result is stored back, so the next call resolves that result again
                // rather than the configured name.
                FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
            }
            
            if (string.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            HeaderInfo header = new HeaderInfo();
            GenericData gd = new GenericData();
            VectorInfo_5_4 vect_5_4 = null;
            Type T_H = null;
            // T_H is filled by reference with the record type; without it nothing can be parsed.
            Assembly as_v4 = DataAccess.GetAssemblyTypeVector4(ref T_H);
            if (string.IsNullOrEmpty(FILE_PATH) || T_H == null)
                return null;
            // Err receives GET_OBJECT's message, which WriteToVector_5_4 inspects to decide
            // whether a missing file should allow a write.
            vect_5_4 = gd.GET_OBJECT<VectorInfo_5_4>(T_H, FILE_PATH, out Err);
            if (vect_5_4 != null && header != null)
            {
                vect_5_4.header = header;
                return vect_5_4;
            }
            return null;
        }

        /// <summary>
        /// Turns FP into a file path. A path that does not exist, or an existing file, is used as
        /// is. For an existing directory, the current file name is kept: for example, directory
        /// "C:\data" with FILE_PATH "1304.txt" gives "C:\data\1304.txt", and with no file name part
        /// it gives "C:\data\Data.txt". An empty FP leaves FILE_PATH unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!string.IsNullOrEmpty(FP))
            {
                FileAttributes? attr = null;
                try
                {
                    // GetAttributes throws for a path that does not exist; the catch turns that
                    // into null so a file not yet created is still accepted as the target.
                    attr = File.GetAttributes(FP);
                }
                catch
                {
                    attr = null;
                }
                if (attr == null || ((attr & FileAttributes.Directory) != FileAttributes.Directory 
                    && !string.IsNullOrEmpty(Path.GetFileName(FP))))
                {
                    FILE_PATH = FP;
                }
                else
                {
                    // attr is non-null here because the null case took the first branch.
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory 
                        && !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }
                    else
                    {
                        FILE_PATH = Path.Combine(FP, "Data.txt");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null V4 or for any exception, which is logged. Returns the writer's
        /// result when a write happens. It also returns true when the write is skipped, either
        /// because the stored record does not compare greater or because no type or path was
        /// available.
        /// </summary>
        public bool WriteToVector_5_4(VectorInfo_5_4 V4, string FP = null)
        {
            try
            {
                if (V4 == null)
                    return false;

                string Err = "";
              
                if (FP != null)
                {
                    try
                    {
                        // Any exception here reaches the outer catch, is logged, and yields false.
                        GetFilePath(FP, out Err);
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    // Same resolution as in GetVector_5_4; the GetVector_5_4 call below passes FP,
                    // so with FP null it resolves this stored path once more.
                    FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
                }

                if (string.IsNullOrEmpty(FILE_PATH))
                {
                    // Caught by the outer handler, so the caller sees false rather than the
                    // exception.
                    throw new ApplicationException("ERROR: Path to File not found...");
                }

                // GetVector_5_4 is given the same FP, so it reads the file that is written.
                VectorInfo_5_4 vect = GetVector_5_4(out Err, FP);
                // A write goes ahead when the read failed with a file-not-found message, when the
                // read failed with any non-blank message, or when the stored record's CompareTo
                // against V4 is positive.
                if ((vect == null && Helper.IsFileNotExist(Err)) || (vect == null && !string.IsNullOrWhiteSpace(Err))
                    || vect.CompareTo(V4) > 0)
                {

                    Type T_H = null;
                    Assembly as_v4 = DataAccess.GetAssemblyTypeVector4(ref T_H);
                    GenericData gd = new GenericData();
                    if (T_H != null && !string.IsNullOrEmpty(FILE_PATH))
                    {
                        // The string "N" is passed through unchanged to the writer.
                        return gd.WriteToGenericObject<VectorInfo_5_4>(V4, T_H, FILE_PATH, "N");
                    }
                }
            }
            catch(Exception e)
            {
                Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a record from an in-memory string instead of a file, passing IS_TANDEM on to
        /// GET_OBJECT_DATA. Blank input or a missing type gives null. On an exception the message
        /// is logged and vect_4 is returned as it stands, which is null if GET_OBJECT_DATA threw.
        /// </summary>
        public VectorInfo_5_4 GetObject(string DATA, bool IS_TANDEM = false)
        {
            if (string.IsNullOrWhiteSpace(DATA))
                return null;
            HeaderInfo header = new HeaderInfo();
            GenericData gd = new GenericData();
            Type T_H = null;
            VectorInfo_5_4 vect_4 = null;
            Assembly as_v4 = DataAccess.GetAssemblyTypeVector4(ref T_H);
            if (T_H == null)
                return null;
            try
            {
                vect_4 = gd.GET_OBJECT_DATA<VectorInfo_5_4>(T_H, DATA.ToCharArray(), IS_TANDEM);
                if (vect_4 != null && header != null)
                {
                    vect_4.header = header;
                    return vect_4;
                }
                else
                    return null;
            }
            catch(Exception es)
            {
                Helper.WriteLog(es.Message);
                return vect_4;
            }
        }

        /// <summary>
        /// Converts d to its text form with the same type and "N" argument used for writing. A
        /// missing type or any exception gives null, and the exception is logged.
        /// </summary>
        public string GetDataFromObject(VectorInfo_5_4 d)
        {
            try
            {
                Type T_H = null;
                Assembly as_v4 = DataAccess.GetAssemblyTypeVector4(ref T_H);
                GenericData gd = new GenericData();
                if (T_H != null)
                {
                    return gd.GetFromoGenericObject<VectorInfo_5_4>(d, T_H, "N");
                }
                return null;
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reflection-based write. The stored record is read with no FP, so FILE_PATH is resolved
        /// against WD. A missing record or a stored record that compares greater triggers a write.
        /// The line is built in the order GetFields returns the fields: the header field goes
        /// through Header.GetWriteHeaderData and every other field through GetWriteVectorData.
        /// Returns true also when nothing is written; any exception is logged and gives false.
        /// </summary>
        public bool WriteToVector_5_4x(VectorInfo_5_4 V4)
        {
            if (V4 == null)
                return false;
            string Err = "";
            try
            {
                VectorInfo_5_4 vect = GetVector_5_4(out Err);

                // A missing stored record lets the write go ahead; otherwise the new record is
                // written only when the stored one compares greater than V4.
                if (vect == null || vect.CompareTo(V4) > 0)
                {
                    Type T_H = null;
                    Assembly as_v3 = DataAccess.GetAssemblyTypeVector4(ref T_H);
                    StringBuilder S_B = new StringBuilder();
                    if (T_H != null && as_v3 != null)
                    {
                        // The output layout follows this field order, so it must match the order
                        // the reader expects.
                        FieldInfo[] T_F = T_H.GetFields();
                        foreach (FieldInfo NEXT_FIELD in T_F)
                        {
                            if (NEXT_FIELD.Name == "header")
                            {
                                Header header = new Header();
                                header.GetWriteHeaderData(V4.header, ref S_B);
                            }
                            else
                            {
                                GetWriteVectorData(V4, NEXT_FIELD, as_v3, T_H, ref S_B);
                            }
                        }

                        // An empty builder means no file is written, but the method still reports
                        // true.
                        if (S_B != null && S_B.Length > 0)
                        {
                            Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(),1255);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(e.Message);
                return false;
            }
            return true;
        }

        #region Write
        /// <summary>
        /// Appends one field of V to S_B, formatted to the attribute's Size. Strings and primitives
        /// use the flags true,true. Each element of a string[] or int[] uses false,true. Other
        /// arrays contribute each element's own attributed fields. Fields of any other type append
        /// nothing.
        /// </summary>
        private  void GetWriteVectorData(VectorInfo_5_4 V, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            Type F_TYPE = Serializer.GetFieldType(NEXT_FIELD);
            // GetCustomAttributes returns an empty array when there are none, so the loop simply
            // does not run.
            Attribute[] AT_T = (Attribute[])NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);

            if (AT_T != null)
            {
                string NAME_ELT = NEXT_FIELD.Name;
                foreach (Attribute V_AT in AT_T)
                {
                    StructElementAttribute STRUCT_ELEMENT_ATTRIBUTE = V_AT as StructElementAttribute;
                    if (STRUCT_ELEMENT_ATTRIBUTE == null)
                    {
                        continue;
                    }
                    if (F_TYPE == typeof(String) || F_TYPE.IsPrimitive)
                    {
                        // A null field value throws on ToString; WriteToVector_5_4x catches it and
                        // returns false.
                        S_B.Append(Helper.GetFormatData(NEXT_FIELD.GetValue(V).ToString(), STRUCT_ELEMENT_ATTRIBUTE.Size, true,true));
                    }
                    else if (F_TYPE.IsArray)
                    {
                        if (F_TYPE == typeof(String[]) || F_TYPE == typeof(Int32[]))
                        {
                            Array OBJ_FIELD_ARRAY = (Array)NEXT_FIELD.GetValue(V);
                            for (int I_OC = 0; I_OC < OBJ_FIELD_ARRAY.Length; I_OC++)
                            {
                                S_B.Append(Helper.GetFormatData(OBJ_FIELD_ARRAY.GetValue(I_OC).ToString(), STRUCT_ELEMENT_ATTRIBUTE.Size, false,true));
                            }
                        }
                        else
                        {
                            Type ARR_TYPE = Serializer.GetFieldType(NEXT_FIELD);
                            Object[] ORBJECT_F_ARRAY = (Object[])NEXT_FIELD.GetValue(V);
                            for (int I_OC = 0; I_OC < ORBJECT_F_ARRAY.Length; I_OC++)
                            {
                                FieldInfo[] A_T_F = ORBJECT_F_ARRAY[I_OC].GetType().GetFields();
                                foreach (FieldInfo NEXT_FIELD_A in A_T_F)
                                {

                                    Type T_S = Serializer.GetFieldType(NEXT_FIELD_A);
                                    string NAME_ELT_FIELD = NEXT_FIELD_A.Name;
                                    Object[] ATTR_F = NEXT_FIELD_A.GetCustomAttributes(typeof(StructElementAttribute), false);
                                    if (ATTR_F != null && ATTR_F.Length > 0)
                                    {
                                        foreach (Attribute V_AT_ARR in ATTR_F)
                                        {
                                            StructElementAttribute STRUCT_ELEMENT_ATTRIBUTE_ARR = V_AT_ARR as StructElementAttribute;
                                            if (STRUCT_ELEMENT_ATTRIBUTE_ARR == null)
                                            {
                                                continue;
                                            }
                                            // Array fields nested inside array elements add
                                            // nothing to the output.
                                            if (T_S.IsArray)
                                            { }
                                            else
                                            {
                                                S_B.Append(Helper.GetFormatData(NEXT_FIELD_A.GetValue(ORBJECT_F_ARRAY[I_OC]).ToString(), STRUCT_ELEMENT_ATTRIBUTE_ARR.Size, true, true));
                                            }

                                        }
                                    }
                                }
                            }


                        }
                       
                    }
                }
            }

        }
        #endregion
        #region Read
        /// <summary>
        /// Reads every non-blank line with Serializer.encoding and parses each into a new object.
        /// Only the object from the last line is returned. A file with no such lines gives null,
        /// and any exception is logged and gives null.
        /// </summary>
        private VectorInfo_5_4 GET_VECTOR()
        {
            if (string.IsNullOrEmpty(FILE_PATH)) return null;

            Type T_H = null;
            Assembly as_v4 = DataAccess.GetAssemblyTypeVector4(ref T_H);
            object O = null;
            if (as_v4 != null && T_H != null)
            {
                try
                {
                    IEnumerable<string> LINES = File.ReadAllLines(FILE_PATH, Encoding.GetEncoding(Serializer.encoding))
                        .Where(line => !String.IsNullOrWhiteSpace(line));
                    foreach (string NEXT_LINE in LINES)
                    {
                        O = VectorTypes4(NEXT_LINE.ToString(), T_H, null);
                        // Resetting after each line makes the next line's first array start again
                        // from its attribute Position.
                        INDEX_POSITION = -1;
                    }
                    return (VectorInfo_5_4)O;
                }
                catch (Exception e)
                {
                    PRUtility.Helper.WriteLog(e.Message);
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Fills the public fields of a new T from the fixed-width Line and returns O unchanged for
        /// an empty line, a null T, or a non-class T. Fields named "header" are skipped. Only
        /// fields carrying a StructElementAttribute are read. Arrays whose element type is not
        /// primitive or string are left unset.
        /// </summary>
        private object VectorTypes4(string Line, Type T, object O = null)
        {
            if (string.IsNullOrEmpty(Line) || T == null || !T.IsClass)
                return O;

            FieldInfo[] T_F = T.GetFields();
            Char[] DATA = Line.ToCharArray();

            Type T_S = null;
            if (O == null)
            {
                O = Activator.CreateInstance(T);
            }

            int I_INDEX = 0;
            while (I_INDEX < T_F.Length)
            {
                if (T_F[I_INDEX].Name == "header")
                {
                }
                else if (T_F[I_INDEX].MemberType == MemberTypes.Field)
                {
                    T_S = Serializer.GetFieldType(T_F[I_INDEX]);
                    Object[] AT_T = T_F[I_INDEX].GetCustomAttributes(typeof(StructElementAttribute), false);
                    if (AT_T != null && AT_T.Length != 0)
                    {
                        string NAME_ELT = T_F[I_INDEX].Name;
                        StructElementAttribute STRUCT_ELEMENT_ATTRIBUTE = null;
                        foreach (Attribute V_AT in AT_T)
                        {
                            // After this loop STRUCT_ELEMENT_ATTRIBUTE holds the last attribute
                            // found, and that one drives the reads below.
                            STRUCT_ELEMENT_ATTRIBUTE = V_AT as StructElementAttribute;
                            if (STRUCT_ELEMENT_ATTRIBUTE == null)
                            {
                                continue;
                            }
                        }

                        //NEED TO CHK IF OBJ IS ARRAY
                        if (T_S.IsArray)
                        {
                            int OCCUR_CNT = 0;
                            if (T_S.GetElementType().IsPrimitive
                                || T_S.GetElementType() == typeof(string))
                            {
                                // A positive Occurs fixes the element count; otherwise the count
                                // comes from the no_entries field already read into O, so that
                                // field must come earlier in field order.
                                if (STRUCT_ELEMENT_ATTRIBUTE.Occurs > 0)
                                    OCCUR_CNT = Serializer.GetSizeOfArrayEntity(STRUCT_ELEMENT_ATTRIBUTE.Occurs, STRUCT_ELEMENT_ATTRIBUTE.Size);
                                else
                                {
                                    try
                                    {
                                        // A missing no_entries field or an unconvertible value
                                        // throws here; the empty catch leaves the count at 0, so
                                        // the array stays unset.
                                        OCCUR_CNT = Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O));
                                    }
                                    catch
                                    { }
                                }
                                if (OCCUR_CNT > 0)
                                {

                                    Array OBJECT_ARRAY = Array.CreateInstance(T_S.GetElementType(), OCCUR_CNT);
                                    T_F[I_INDEX].SetValue(O, OBJECT_ARRAY);

                                    // Example: Position 20, Size 5, count 3 puts the elements at
                                    // 20, 25 and 30 and leaves INDEX_POSITION at 35 for the next
                                    // field.
                                    INDEX_POSITION = INDEX_POSITION <=0 ? STRUCT_ELEMENT_ATTRIBUTE.Position : INDEX_POSITION;
                                    for (int k = 0; k < OBJECT_ARRAY.Length; k++)
                                    {
                                        OBJECT_ARRAY.SetValue(Serializer.GetEnurableData(DATA, INDEX_POSITION, STRUCT_ELEMENT_ATTRIBUTE.Size), k);
                                        INDEX_POSITION += STRUCT_ELEMENT_ATTRIBUTE.Size;
                                    }
                                    T_F[I_INDEX].SetValue(O, OBJECT_ARRAY);
                                }
                            }

                        }
                            // NEED TO CHK IF OBJ IS PRIMITIVE
                        else if (T_S.IsPrimitive
                                 || T_S == typeof(string))
                        {
                            // After an array has moved INDEX_POSITION past zero, scalar fields are
                            // read in sequence from there, for example at 35 and then 35 plus
                            // their Size. Before that, SetObjectData is called with 0.
                            if (INDEX_POSITION > 0)
                            {
                                Serializer.SetObjectDataByPosition(DATA, T_S, O, STRUCT_ELEMENT_ATTRIBUTE, ref T_F[I_INDEX], INDEX_POSITION);
                                INDEX_POSITION += STRUCT_ELEMENT_ATTRIBUTE.Size;
                            }
                            else
                                Serializer.SetObjectData(DATA, T_S, O, STRUCT_ELEMENT_ATTRIBUTE, ref T_F[I_INDEX], 0);
                        }
                    }
                }
                I_INDEX++;
            }

            return O;
        }

        #endregion

    }
}
