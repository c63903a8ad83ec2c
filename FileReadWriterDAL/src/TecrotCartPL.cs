/*
 * Reads and writes TecrotCartPLInfo_4_1 records in a fixed-width text format described by
 * StructElementAttribute on each field. GetTecrotCartPL, WriteToTecrotCartPL, GetObject and
 * GetDataFromObject hand the work to GenericData, with the record type supplied by DataAccess. The
 * older GetTecrotCartPL1/WriteToTecrotCartPL1 path parses and formats by reflection in this class.
 * FILE_PATH starts from the TekrotCartPL setting and is rewritten by each read or write, and
 * INDEX_POSITION is a cursor shared by the recursive parser, so both are state common to every
 * operation on an instance. Writes happen only when no stored record exists or the stored one
 * compares greater than the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Model;
using StructSerializer;
using System.Configuration;
using System.IO;
using System.Reflection;
using DALFactory;
using PRUtility;
using IDAL;

namespace FileReadWriterDAL
{
    public class TecrotCartPL:ITecrotCartPL
    {
        /// <summary>
        /// Character offset into the current line used by TecrotCartPLTypes. A value of 0 or less
        /// sends fields through Serializer.SetObjectData with offset 0 instead of the cursor, and
        /// GET_TECROT_CART resets it to -1 after each line.
        /// </summary>
        public int INDEX_POSITION { get; set; }
        /// <summary>
        /// Target file, taken from the TekrotCartPL setting (default 1201.txt) and replaced on
        /// every path resolution.
        /// </summary>
        private string FILE_PATH;
        private string WD;
        public TecrotCartPL() 
        {
            //construct default path
            INDEX_POSITION = -1;
            try { FILE_PATH = String.IsNullOrEmpty(ConfigurationManager.AppSettings["TekrotCartPL"]) ? "1201.txt" : ConfigurationManager.AppSettings["TekrotCartPL"]; }
            catch { FILE_PATH = "1201.txt"; }
            try { WD = ConfigurationManager.AppSettings["WorkingDirectory"]; } catch { WD = null; }
        }
        /// <summary>
        /// Loads the record through GenericData.GET_OBJECT. Any non-null FP, even an empty one,
        /// goes through GetFilePath, and an empty FP leaves FILE_PATH as it was. A null FP expands
        /// FILE_PATH against WD. Errors from path handling or reading come back in Err.
        /// </summary>
        public TecrotCartPLInfo_4_1 GetTecrotCartPL(out string Err, string FP = null)
        {
            Err = "";
            if (FP != null)
            {
                try
                {
                    GetFilePath(FP, out Err);
                }
                catch (Exception E) { Err = E.Message; FILE_PATH = null; }
            }
            else
                FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

            if (String.IsNullOrEmpty(FILE_PATH))
            {
                Err = "ERROR: Path to File not found...";
                return null;
            }
            // The returned record carries a new default HeaderInfo, not one read from the file.
            HeaderInfo MyHeader = new HeaderInfo();
            GenericData M_DATA = new GenericData();
            Type H_TYPE = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeTecrotCartPL(ref H_TYPE);
            if (String.IsNullOrEmpty(FILE_PATH) || H_TYPE == null) return null;
            TecrotCartPLInfo_4_1 MyCart = M_DATA.GET_OBJECT<TecrotCartPLInfo_4_1>(H_TYPE, FILE_PATH, out Err);
            if (MyCart != null && MyHeader != null)
            {
                MyCart.header = MyHeader;
                return MyCart;
            }
            return null;
        }
        /// <summary>
        /// Resolves FP into FILE_PATH. A path whose attributes cannot be read, or an existing path
        /// with a file name that is not a directory, is used as given. For an existing directory,
        /// the current file name is moved into it: with FILE_PATH 1201.txt and FP an existing
        /// folder named data, the result is data combined with 1201.txt. In any other case
        /// FILE_PATH is left unchanged.
        /// </summary>
        private void GetFilePath(string FP, out string Err)
        {
            Err = "";
            if (!String.IsNullOrEmpty(FP))
            {
                FileAttributes? attrs = null;
                try
                {
                    attrs = File.GetAttributes(FP);
                }
                catch {attrs = null;}

                if (!attrs.HasValue || ((attrs & FileAttributes.Directory).Value != FileAttributes.Directory && !String.IsNullOrEmpty(Path.GetFileName(FP))))
                    /*** FP is not an existing directory path  or FP is  a file path with filename ***/
                    FILE_PATH = FP;
                else
                {
                    if ((attrs & FileAttributes.Directory).Value == FileAttributes.Directory && !String.IsNullOrEmpty(FILE_PATH) && !String.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
                    {
                        FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when no path results or any exception occurs (logged). When a write is
        /// attempted it returns the GenericData write result, and it returns true when the
        /// comparison skips the write.
        /// </summary>
        public bool WriteToTecrotCartPL(TecrotCartPLInfo_4_1 t_cart , string FP = null)
        {
            string Err = "";
            try
            {
                if (FP != null)
                {
                    try
                    {
                        GetFilePath(FP, out Err);
                    }
                    catch { throw; }
                }
                else FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD);

                if (String.IsNullOrEmpty(FILE_PATH))
                {
                    throw new System.ApplicationException("ERROR: Path to File not found...");
                }
                /*** COMPARE TO FILE VALUES ***/
                TecrotCartPLInfo_4_1 MyHeader = GetTecrotCartPL(out Err, FP);
                // The current file is read with the same FP, which resolves FILE_PATH once more. A
                // write happens when nothing was read and the error either reports a missing file
                // or is empty, or when the stored record's CompareTo against t_cart is greater
                // than zero.
                if ((MyHeader == null && PRUtility.Helper.IsFileNotExist(Err)) || (MyHeader == null && String.IsNullOrWhiteSpace(Err)) || MyHeader.CompareTo(t_cart) > 0)
                {
                    /*** WRITE TO FILE ***/
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeTecrotCartPL(ref H_TYPE);
                    GenericData M_DATA = new GenericData();
                    if (H_TYPE != null && !String.IsNullOrEmpty(FILE_PATH))
                    {
                        // Serialization and the file write are left to GenericData, and its result
                        // becomes the return value.
                        return M_DATA.WriteToGenericObject<TecrotCartPLInfo_4_1>(t_cart, H_TYPE, FILE_PATH, "N");
                    }
                }
            }
            catch (Exception E) { PRUtility.Helper.WriteLog(E.Message); return false; }
            return true;
        }

        //======== Implementation based on new design =================//

        public TecrotCartPLInfo_4_1 GetObject(String DATA, bool IS_TANDEM = false)
        {
            // Parses a record from text in memory instead of a file. Blank DATA, a missing type or
            // a parse exception (logged) give null. IS_TANDEM is passed unchanged to
            // GET_OBJECT_DATA, and the result gets a new default HeaderInfo.
            HeaderInfo MyHeader = new HeaderInfo();
            GenericData M_DATA = new GenericData();
            Type H_TYPE = null;
            TecrotCartPLInfo_4_1 Tcart = null;
            Assembly H_ASS = DataAccess.GetAssemblyTypeTecrotCartPL(ref H_TYPE);
            if (String.IsNullOrWhiteSpace( DATA)||H_TYPE == null) return null;
            try { Tcart = M_DATA.GET_OBJECT_DATA<TecrotCartPLInfo_4_1>(H_TYPE, DATA.ToCharArray(), IS_TANDEM); }
            catch (Exception E)
            {
                PRUtility.Helper.WriteLog(E.Message);
                return null;
            }
            if (Tcart != null && MyHeader != null)
            {
                Tcart.header = MyHeader;
                return Tcart;
            }
            return null;
        }


        /// <summary>
        /// Formats the record as text through GenericData; returns null when no type is available
        /// or formatting throws.
        /// </summary>
        public string GetDataFromObject(TecrotCartPLInfo_4_1 oTecrotCartPLInfo_4_1)
        {
            try
            {
                Type H_TYPE = null;
                Assembly H_ASS = DataAccess.GetAssemblyTypeTecrotCartPL(ref H_TYPE);
                GenericData M_DATA = new GenericData();
                if (H_TYPE != null)
                {
                    return M_DATA.GetFromoGenericObject<TecrotCartPLInfo_4_1>(oTecrotCartPLInfo_4_1, H_TYPE, "N");
                }
                else return null;
            }
            catch (Exception E) { PRUtility.Helper.WriteLog(E.Message); return null; }
        }


        //======== Implementation based on OLD  design =================//
        public TecrotCartPLInfo_4_1 GetTecrotCartPL1()
        {
            // Old path: the header comes from Header.GetHeader and the body from GET_TECROT_CART,
            // both using FILE_PATH as currently stored without expanding it against WD. Returns
            // null unless both succeed.
            string Err = "";
            Header MyHeader = new Header();
            HeaderInfo OHeader = MyHeader.GetHeader(FILE_PATH, out Err);
            TecrotCartPLInfo_4_1 MyCart = GET_TECROT_CART();
            if (MyCart != null && OHeader != null)
            {
                MyCart.header = OHeader;
                return MyCart;
            }
            return null;
        }
        /// <summary>
        /// Old write path: the check calls GetTecrotCartPL without FP, which expands FILE_PATH
        /// against WD before writing. If the stored record cannot be read for any reason other than
        /// a missing file or an empty error, the write is skipped and the method still returns
        /// true.
        /// </summary>
        public bool WriteToTecrotCartPL1(TecrotCartPLInfo_4_1 t_cart)
        {
            string Err = "";
            if (t_cart == null) return false;
            try
            {
                TecrotCartPLInfo_4_1 MyHeader = GetTecrotCartPL(out Err);
                if ((MyHeader == null && PRUtility.Helper.IsFileNotExist(Err)) || (MyHeader == null && String.IsNullOrWhiteSpace(Err)) || (MyHeader != null && MyHeader.CompareTo(t_cart) > 0))
                {
                    if (String.IsNullOrEmpty(FILE_PATH)) return false;
                    Type H_TYPE = null;
                    Assembly H_ASS = DataAccess.GetAssemblyTypeTecrotCartPL(ref H_TYPE);
                    StringBuilder HDR_DATA = new StringBuilder();
                    if (H_TYPE != null && H_ASS != null)
                    {
                        // Output is built field by field in the order GetFields returns them. The
                        // header field is formatted by Header.GetWriteHeaderData and every other
                        // field by GetWriteTecrotCartPLData, all appended to one buffer.
                        FieldInfo[] CART_F_INFO = H_TYPE.GetFields();
                        foreach (FieldInfo FLD in CART_F_INFO)
                        {
                            if (FLD.Name == "header")
                            {
                                Header MyNewHeader = new Header();
                                MyNewHeader.GetWriteHeaderData(t_cart.header, ref HDR_DATA);
                            }
                            else { GetWriteTecrotCartPLData(t_cart, FLD, H_ASS, H_TYPE, ref HDR_DATA); }
                        }
                        if (HDR_DATA != null && HDR_DATA.Length > 0)
                        {
                            PRUtility.Helper.WriteDataToFiles(FILE_PATH, HDR_DATA.ToString(), 1255);
                        }
                    }
                }
            }
            catch (Exception E) { PRUtility.Helper.WriteLog(E.Message); return false; }
            return true;
        }
        /// <summary>
        /// Appends the fixed-width text of one field of m_cal to S_B. Strings and primitives are
        /// formatted by GetFormatData with SEA.Size. Of array fields only Floor_Defs[] is written:
        /// each element's attributed fields in turn, and within them each Shekel_Floor element's
        /// attributed fields. Other arrays and other field types add nothing.
        /// </summary>
        private void GetWriteTecrotCartPLData(TecrotCartPLInfo_4_1 m_cal, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
        {
            Type FLD_TYPE = Serializer.GetFieldType(NEXT_FIELD);
            object[] FLD_ATTR = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (FLD_ATTR != null)
            {
                string NEXT_FIELD_NAME = NEXT_FIELD.Name;
                foreach (Attribute ATT in FLD_ATTR)
                {
                    StructElementAttribute SEA = ATT as StructElementAttribute;
                    if (SEA == null)  continue;   /** skip to next one... **/
                    if (FLD_TYPE == typeof(string) || FLD_TYPE.IsPrimitive)
                    {
                        S_B.Append(PRUtility.Helper.GetFormatData(NEXT_FIELD.GetValue(m_cal).ToString(), SEA.Size, true, true));
                    }
                    else if (FLD_TYPE.IsArray)
                    {
                        Type ARR_T = Serializer.GetFieldType(NEXT_FIELD);
                        if (ARR_T == typeof(Floor_Defs[]))
                        {
                            // The loop follows m_cal.floor_defs directly, so that array's length
                            // decides how many entries are written.
                            for (int i = 0; i < m_cal.floor_defs.Length; i++)
                            {
                                FieldInfo[] FD_T = m_cal.floor_defs[i].GetType().GetFields();
                                foreach (FieldInfo FD_F in FD_T)
                                {
                                    Type FD_TYPE = Serializer.GetFieldType(FD_F);
                                    string FD_NEXT_FIELD_NAME = FD_F.Name;
                                    object[] FD_ATTR = FD_F.GetCustomAttributes(typeof(StructElementAttribute), false);
                                    if (FD_ATTR != null && FD_ATTR.Length > 0)
                                    {
                                        foreach (Attribute ATR in FD_ATTR)
                                        {
                                            StructElementAttribute FD_SEA = ATR as StructElementAttribute;
                                            if (FD_SEA == null) continue;
                                            if (FD_TYPE.IsArray)
                                            {
                                                if (FD_TYPE == typeof(Shekel_Floor[]))
                                                {
                                                    for (int j = 0; j < m_cal.floor_defs[i].shekel_floor.Length; j++)
                                                    {
                                                        FieldInfo[] SP_T = m_cal.floor_defs[i].shekel_floor[j].GetType().GetFields();
                                                        foreach (FieldInfo SP_F in SP_T)
                                                        {
                                                            Type SP_TYPE = Serializer.GetFieldType(SP_F);
                                                            string SP_NEXT_FIELD_NAME = SP_F.Name;
                                                            object[] SP_ATTR = SP_F.GetCustomAttributes(typeof(StructElementAttribute), false);
                                                            if (SP_ATTR != null && SP_ATTR.Length > 0)
                                                            {
                                                                foreach (Attribute ATR1 in SP_ATTR)
                                                                {
                                                                    StructElementAttribute SP_SEA = ATR1 as StructElementAttribute;
                                                                    if (SP_SEA == null) continue;
                                                                    S_B.Append(PRUtility.Helper.GetFormatData(SP_F.GetValue(m_cal.floor_defs[i].shekel_floor[j]).ToString(), SP_SEA.Size, true, true));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                S_B.Append(PRUtility.Helper.GetFormatData(FD_F.GetValue(m_cal.floor_defs[i]).ToString(), FD_SEA.Size, true, true));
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

        /// <summary>
        /// Old reader: every non-blank line is parsed into a fresh object, so only the result for
        /// the last such line is returned. A file with no non-blank lines returns null, and read
        /// errors are logged and give null.
        /// </summary>
        public TecrotCartPLInfo_4_1 GET_TECROT_CART()
        {
            if (String.IsNullOrEmpty(FILE_PATH)) return null;
            Type T = null;
            Assembly Ass = DataAccess.GetAssemblyTypeTecrotCartPL(ref T);
            object MyCart = null;
            if (Ass != null && T != null)
            {
                try
                {
                    IEnumerable<string> data = File.ReadAllLines(FILE_PATH).Where(line => !String.IsNullOrWhiteSpace(line));
                    foreach (string Line in data)
                    {
                        MyCart = TecrotCartPLTypes(Line.ToString(), T, null);
                        // Resets the shared cursor so the next line does not start from the
                        // previous line's offset.
                        INDEX_POSITION = -1;
                    }
                    return (TecrotCartPLInfo_4_1)MyCart;
                }
                catch (Exception E) {PRUtility.Helper.WriteLog(E.Message); }
            }
            return null;
        }

        /// <summary>
        /// Recursively fills O (created from T when null) from the characters of Line, skipping
        /// header and any field without StructElementAttribute. When a field has several
        /// attributes, the last one found is used. Strings and primitives are read through
        /// Serializer, while Floor_Defs[] and Shekel_Floor[] arrays are built and each element is
        /// filled by a recursive call on the same Line. Other field types are left unset. Returns
        /// O, unchanged when Line is empty or T is null or not a class.
        /// </summary>
        private object TecrotCartPLTypes(string Line, Type T, object O = null)
        {
            if (!String.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] FS = T.GetFields();
                char[] LN = Line.ToCharArray();
                Type CUR_T = null;
                if (O == null) // create object instance 
                {
                    O = Activator.CreateInstance(T);
                }
                for (int i = 0; i < FS.Length; i++)
                {
                    if (FS[i].Name == "header") continue;
                    if (FS[i].MemberType == MemberTypes.Field)
                    {
                        CUR_T = Serializer.GetFieldType(FS[i]);
                        object[] ATS = FS[i].GetCustomAttributes(typeof(StructElementAttribute), false);
                        if (ATS != null && ATS.Length > 0)
                        {
                            string NEXT_FIELD_NAME = FS[i].Name;
                            StructElementAttribute SEA = null;
                            foreach (Attribute ATR in ATS)
                            {
                                SEA = ATR as StructElementAttribute;
                                if (SEA == null) continue;
                            }
                            if (CUR_T.IsArray)
                            {
                                // Floor_Defs entries are built only for a TecrotCartPLInfo_4_1
                                // owner. The count comes from its no_entries field, so no_entries
                                // must be parsed before floor_defs in field order.
                                if (CUR_T == typeof(Floor_Defs[]))
                                {
                                    // *** need to check if we're working with TC version 4.1 ***** //
                                    if (O != null && O.GetType() == typeof(TecrotCartPLInfo_4_1))
                                    {
                                        // ** TecrotCartPL ** //
                                        /* create the array at a certain length */
                                        Array arr = Array.CreateInstance(CUR_T.GetElementType(), Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O)));
                                        // set the array object to the correct member object
                                        FS[i].SetValue(O, arr);
                                        // create instance of the element in the array
                                        for (int j = 0; j < arr.Length; j++)
                                        {
                                            //create a new instance of the class
                                            object O2 = CUR_T.GetElementType().GetConstructor(new Type[0]).Invoke(new object[] { });
                                            // Each entry starts j * Size + Position characters in,
                                            // and entry 0 gets 0 so its fields take the non-cursor
                                            // path. With Size 40 and Position 10, entries 0, 1 and
                                            // 2 start at 0, 50 and 90.
                                            INDEX_POSITION = (j * SEA.Size > 0) ? j * SEA.Size + SEA.Position : 0;
                                            TecrotCartPLTypes(Line, O2.GetType(), O2);
                                            arr.SetValue(O2, j);
                                        }
                                    }
                                }
                                else
                                    if (CUR_T == typeof(Shekel_Floor[]))
                                    {
                                        // Shekel_Floor arrays are built only inside a Floor_Defs
                                        // owner, with SEA.Occurs elements.
                                        if (O != null && O.GetType() == typeof(Floor_Defs))
                                        {
                                            // ** TecrotCartPL ** //
                                            /* create the array at a certain length */
                                            Array arr = Array.CreateInstance(CUR_T.GetElementType(), SEA.Occurs);
                                            // set the array object to the correct member object
                                            FS[i].SetValue(O, arr);
                                            // create instance of the element in the array
                                            int Item_offset = Serializer.GetSizeOfArrayEntity(SEA.Occurs, SEA.Size);
                                            for (int j = 0; j < arr.Length; j++)
                                            {
                                                //create a new instance of the class
                                                object O2 = CUR_T.GetElementType().GetConstructor(new Type[0]).Invoke(new object[] { });
                                                // The cursor is set only while it is still 0, to j *
                                                // Item_offset + Position; otherwise each element
                                                // continues from where the previous fields left it.
                                                // Inside entry 0 with Position 5, element 0 starts
                                                // at 5 and later elements follow on from the
                                                // advanced cursor.
                                                INDEX_POSITION = (INDEX_POSITION == 0) ? INDEX_POSITION + j * Item_offset + SEA.Position : INDEX_POSITION;
                                                TecrotCartPLTypes(Line, O2.GetType(), O2);
                                                arr.SetValue(O2, j);
                                            }
                                        }
                                    }
                            }
                            else if (CUR_T.IsPrimitive || CUR_T == typeof(string))
                            {
                                // With a positive cursor, the field is read at that offset and the
                                // cursor moves past it, so a cursor of 50 and Size 4 leave it at
                                // 54 for the next field. Otherwise SetObjectData is called with
                                // offset 0 and the cursor stays where it is.
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectDataByPosition(LN, CUR_T, O, SEA, ref FS[i], INDEX_POSITION);
                                    INDEX_POSITION += SEA.Size;
                                }
                                else
                                    Serializer.SetObjectData(LN, CUR_T, O, SEA, ref FS[i], 0);
                            }
                        }
                    }
                }
            }
            return O;
        }

    }
}
