/*
 * Converts objects to and from fixed-width text records. It reflects over their public fields in
 * declaration order, and each field's StructElementAttribute gives its width, start position and
 * repeat count. Writing walks the fields, skips any named header, fits each value to its width
 * through Helper.GetFormatData and concatenates the results with no separators, recursing into
 * nested classes and arrays. Reading has two families: GET_STRUCT_DATA and GET_VECTOR parse every
 * non-blank line into a fresh object, keep the last one and steer offsets through the shared
 * INDEX_POSITION property. GET_OBJECT and GET_OBJECT_DATA instead thread a local cursor from
 * offset 0 and reject records longer than the structure. Most failures are logged through
 * Helper.WriteLog and become null, false or default results, but GET_OBJECT_DATA lets exceptions
 * escape.
 */
using PRUtility;
using StructSerializer;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
namespace FileReadWriterDAL
{
  /// <summary>
  /// Holds one mutable cursor, INDEX_POSITION, that every reader call on the same instance reads
  /// and writes, so calls running at the same time on one instance would share and disturb it.
  /// </summary>
  public sealed class GenericData
  {
        /// <summary>
        /// Sets the cursor to -1, the value the line-based readers treat as no running offset, so
        /// parsing of the first line starts in attribute-position mode.
        /// </summary>
        public GenericData()
        {
            INDEX_POSITION = -1;
        }

        /// <summary>
        /// Running character offset used only by DataStructTypes and DataTypes. A value of 0 or
        /// less means scalar fields are handed over without a cursor. A positive value means each
        /// field is read at this offset, which then grows by the field's Size. GET_STRUCT_DATA and
        /// GET_VECTOR reset it to -1 after every line. The GET_OBJECT_DATA overloads have a
        /// parameter of the same name that hides it, so they never change it.
        /// </summary>
        public int INDEX_POSITION
        {
            set;get;
        }

        #region WRITER_DATA


        /// <summary>
        /// This method for Writing text sequences data from generic types in string 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="O"></param>
        /// <param name="T_Type"></param>
        /// <returns>
        /// null - if fail
        /// else  - data
        /// </returns>
        public string GetFromoGenericObject<T>(T O, Type T_Type, string DT_PREF="N")
        {
            // Stays null unless at least one field produced text, so an empty record and a caught
            // exception look the same to the caller.
            string data = null;
            if (O == null) return data;
            try
            {
                StringBuilder sb = new StringBuilder();
                if (T_Type != null)
                {
                    // Asks for public instance fields only, whereas WriteToGenericObject and
                    // WriteFromGenericObjectToString call GetFields(), which also returns public
                    // static fields; the three can therefore emit different records for a type
                    // with static fields.
                    FieldInfo[] ffd = T_Type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                    // GetFields gives no ordering guarantee, so sorting by MetadataToken fixes the
                    // column order of the record to the order the field definitions were emitted.
                    ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                    foreach (FieldInfo fd in ffd)
                    {
                        // A field named header in any letter case is left out of the record
                        // entirely.
                        if (fd.Name.Trim().ToLower().Equals("header"))
                        {
                            continue;
                        }
                        GetWriteGenericData(O, fd, DT_PREF, ref sb);
                    }
                    if (sb != null && sb.Length > 0)
                    {
                        data = sb.ToString();
                    }
                }
            }
            catch(Exception ex)
            {
                // Any reflection or formatting exception is logged and reported as null instead of
                // being thrown.
                Helper.WriteLog(ex.Message);
                data = null;
            }

            return data;

        }
        /// <summary>
        /// Builds the same concatenated record as GetFromoGenericObject, but from all public fields
        /// including static ones, and hands it to Helper.WriteDataToFiles, returning that call's
        /// result. It returns false when T_Type is null, when no field produced text, or after a
        /// caught and logged exception.
        /// </summary>
        public bool WriteToGenericObject<T>(T O, Type T_Type, string FILE_PATH, string DT_PREF = "N")
        {
            if (O == null && !string.IsNullOrWhiteSpace(FILE_PATH)) return false;

            try
            {
                StringBuilder sb = new StringBuilder();
                if (T_Type != null)
                {
                    FieldInfo[] ffd = T_Type.GetFields();
                    ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                    foreach (FieldInfo fd in ffd)
                    {
                        if (fd.Name.ToLower().Trim().Equals("header") )
                        {
                            continue;
                        }
                        GetWriteGenericData(O, fd, DT_PREF,  ref sb);
                    }
                    if (sb != null && sb.Length > 0)
                    {
                        // Only a non-empty record reaches the file; an empty one returns false
                        // without writing anything.
                        return Helper.WriteDataToFiles(FILE_PATH, sb.ToString(),1255);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Produces the same record as WriteToGenericObject but returns it as a string, with the
        /// date prefix fixed at N. Null means a null object, a null T_Type, an empty record or a
        /// logged exception.
        /// </summary>
        public string WriteFromGenericObjectToString<T>(T O, Type T_Type)
        {
            if (O == null) return null;

            try
            {
                StringBuilder sb = new StringBuilder();
                string dt_pred = "N";
                if (T_Type != null)
                {
                    FieldInfo[] ffd = T_Type.GetFields();
                    ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                    foreach (FieldInfo fd in ffd)
                    {
                        if (fd.Name.ToLower().Trim().Equals("header"))
                        {
                            continue;
                        }
                        GetWriteGenericData(O, fd,dt_pred, ref sb);
                    }
                    if (sb != null && sb.Length > 0)
                    {
                        return sb.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Appends the text for one field of V, once per StructElementAttribute on it, choosing a
        /// branch by the field's type: string or primitive, DateTime, non-array class, or array. A
        /// field without the attribute adds nothing. Decimal and other non-primitive structs
        /// besides DateTime match no branch, so such a scalar field also adds nothing. Nested
        /// objects and array elements are written through the three-argument overload, so DT_PREF
        /// affects only DateTime fields at this top level.
        /// </summary>
        private void GetWriteGenericData(object V, FieldInfo NEXT_FIELD, string DT_PREF, ref StringBuilder S_B)
        {
            Type fT = Serializer.GetFieldType(NEXT_FIELD);
            object[] elements = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (elements != null)
            {
                string name = NEXT_FIELD.Name;
                // A field carrying several StructElementAttributes is written once per attribute,
                // each time fitted to that attribute's Size.
                foreach (Attribute element in elements)
                {
                    StructElementAttribute sea = element as StructElementAttribute;
                    if (sea == null) continue;
                    if (fT == typeof(string) || fT.IsPrimitive)
                    {
                        // For a string both flags come from IsNumeric, and for a primitive both
                        // are true. Convert.ToString turns a null string field into an empty
                        // string before it is fitted to Size.
                        S_B.Append(Helper.GetFormatData(Convert.ToString(NEXT_FIELD.GetValue(V)), sea.Size, 
                            fT == typeof(string)? sea.IsNumeric: true, 
                            fT == typeof(string) ? sea.IsNumeric : true));
                        continue;
                    }
                    if (fT == typeof(DateTime))
                    {
                        string dd = NEXT_FIELD.GetValue(V).ToString();
                        // The date is rendered by Helper.GetStringFromShortDate using DT_PREF,
                        // then fitted to Size as non-numeric text.
                        S_B.Append(Helper.GetFormatData(Helper.GetStringFromShortDate(Convert.ToDateTime(NEXT_FIELD.GetValue(V)),DT_PREF), sea.Size, false, false));
                        continue;
                    }
                    // String is also a class, but it was handled above, so only other reference
                    // types reach here. A null nested object is skipped without any filler, so
                    // every later field in the record shifts left by that object's width.
                    if (fT.IsClass && !fT.IsArray)//  <= сложный тип
                    {
                        var objComlex = NEXT_FIELD.GetValue(V);
                        if (objComlex == null) continue;
                        // Uses the nested object's runtime type, and a header field at this depth
                        // is not skipped.
                        FieldInfo[] ffd = objComlex.GetType().GetFields();
                        ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                        foreach (FieldInfo fd in ffd)
                        {
                            GetWriteGenericData(objComlex, fd, ref S_B);
                        }
                        
                    }
                    else if (fT.IsArray) // array
                    {
                        // These element types are written element by element, each fitted to the
                        // same Size, so an int[] of 3 with Size 5 takes 15 characters. String
                        // elements are formatted as non-numeric regardless of IsNumeric, and the
                        // other listed types as numeric.
                        if (fT == typeof(string[])
                            || fT == typeof(int[])
                            || fT == typeof(Int64[])
                            || fT == typeof(Int16[])
                            || fT == typeof(Single[])
                            || fT == typeof(double[])
                            || fT == typeof(decimal[])
                            )
                        {
                            Array arrPrime = (Array)NEXT_FIELD.GetValue(V);
                            // A null or empty array leaves the attribute loop and writes nothing,
                            // so the record has no filler for this field.
                            if(arrPrime == null || arrPrime.Length == 0) break;

                            for (int c = 0; c < arrPrime.Length;c++ )
                            {
                                S_B.Append(Helper.GetFormatData(arrPrime.GetValue(c).ToString(), sea.Size,
                                fT.GetElementType() == typeof(string) ?false: true,
                                fT.GetElementType() == typeof(string) ? false : true));    
                            }
                            continue;
                        }
                        else
                        if (fT != typeof(string))
                        {
                            // Any other array is cast to object[], which succeeds through array
                            // covariance for arrays of reference types. Each element's public
                            // fields are then written in declaration order.
                            object[] objArr = (object[])NEXT_FIELD.GetValue(V);
                            if (objArr == null || objArr.Length == 0) break;
                            
                            for(int c = 0; c < objArr.Length; c++)
                            {
                                FieldInfo[] ffd = objArr[c].GetType().GetFields();
                                ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                                foreach (FieldInfo fd in ffd)
                                {
                                    GetWriteGenericData(objArr[c], fd, ref S_B);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same as the overload above but with the prefix fixed to N and string fields always
        /// formatted as non-numeric.
        /// </summary>
        private void GetWriteGenericData(object V, FieldInfo NEXT_FIELD, ref StringBuilder S_B)
        {
            // Every nested object and array element reached from either overload is written here,
            // so the fixed N prefix and non-numeric strings apply at all depths below the top
            // level.
            Type fT = Serializer.GetFieldType(NEXT_FIELD);
            object[] elements = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (elements != null)
            {
                string name = NEXT_FIELD.Name;
                foreach (Attribute element in elements)
                {
                    StructElementAttribute sea = element as StructElementAttribute;
                    if (sea == null) continue;
                    if (fT == typeof(string) || fT.IsPrimitive)
                    {
                        S_B.Append(Helper.GetFormatData(Convert.ToString(NEXT_FIELD.GetValue(V)), sea.Size,
                            fT == typeof(string) ? false : true,
                            fT == typeof(string) ? false : true));
                        continue;
                    }
                    if (fT == typeof(DateTime))
                    {
                        string dd = NEXT_FIELD.GetValue(V).ToString();
                        S_B.Append(Helper.GetFormatData(Helper.GetStringFromShortDate(Convert.ToDateTime(NEXT_FIELD.GetValue(V)), "N"), sea.Size, false, false));
                        continue;
                    }
                    if (fT.IsClass && !fT.IsArray)//  <= сложный тип
                    {
                        var objComlex = NEXT_FIELD.GetValue(V);
                        // As in the other overload, a null nested object adds no filler and
                        // shortens the record by its width.
                        if (objComlex == null) continue;
                        FieldInfo[] ffd = objComlex.GetType().GetFields();
                        ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                        foreach (FieldInfo fd in ffd)
                        {
                            GetWriteGenericData(objComlex, fd, ref S_B);
                        }

                    }
                    else if (fT.IsArray) // array
                    {
                        if (fT == typeof(string[])
                            || fT == typeof(int[])
                            || fT == typeof(Int64[])
                            || fT == typeof(Int16[])
                            || fT == typeof(Single[])
                            || fT == typeof(double[])
                            || fT == typeof(decimal[])
                            )
                        {
                            Array arrPrime = (Array)NEXT_FIELD.GetValue(V);
                            // A null or empty array ends this field's attribute loop without
                            // writing filler.
                            if (arrPrime == null || arrPrime.Length == 0) break;
                            for (int c = 0; c < arrPrime.Length; c++)
                            {
                                S_B.Append(Helper.GetFormatData(arrPrime.GetValue(c).ToString(), sea.Size,
                                fT.GetElementType() == typeof(string) ? false : true,
                                fT.GetElementType() == typeof(string) ? false : true));
                            }
                            continue;
                        }
                        else
                            if (fT != typeof(string))
                            {
                                object[] objArr = (object[])NEXT_FIELD.GetValue(V);
                                if (objArr == null || objArr.Length == 0) break;
                                for (int c = 0; c < objArr.Length; c++)
                                {
                                    FieldInfo[] ffd = objArr[c].GetType().GetFields();
                                    ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();
                                    foreach (FieldInfo fd in ffd)
                                    {
                                        GetWriteGenericData(objArr[c], fd, ref S_B);
                                    }
                                }
                            }
                    }
                }
            }
        }

        #endregion
     
        #region READER_DATA

        /// <summary>
        /// Parses each non-blank line of FILE_PATH, decoded with Serializer.encoding, into a new
        /// T_Type instance and returns the object from the last line; earlier results are
        /// discarded. When the file has no non-blank line, O stays null. On an exception the
        /// message is logged and the object from the last fully parsed line, or null, is returned.
        /// </summary>
        public T GET_STRUCT_DATA<T>(Type T_Type, string FILE_PATH)
        {
            object O = null;
            try
            {
                // Whitespace-only lines are dropped before parsing, so they neither produce an
                // object nor move the cursor.
                var lines = File.ReadAllLines(FILE_PATH,Encoding.GetEncoding(Serializer.encoding)).Where(line => !string.IsNullOrWhiteSpace(line));
                foreach (string l in lines)
                {
                    O = DataStructTypes(l.ToString(), T_Type);
                    // Resets the cursor so the next line begins in attribute-position mode instead
                    // of continuing where this line ended.
                    INDEX_POSITION = -1;
                }
                return (T)O;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }

            return (T)O;
        }
        /// <summary>
        /// Fills O from one line, creating a T first when O is null. Fields are visited in
        /// declaration order, a field named exactly header (case-sensitive) is skipped, and only
        /// fields with a StructElementAttribute are set. While INDEX_POSITION is 0 or less, scalars
        /// go to Serializer.SetObjectData with no cursor. Once an array sets a positive cursor,
        /// every later field is read at that cursor, which then advances by its Size. Non-array
        /// class fields and types such as decimal get no value.
        /// </summary>
        private object DataStructTypes(string Line, Type T, object O = null)
        {
            // A null or non-class T, or an empty line, returns O unchanged, which is null on a
            // top-level call.
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {
                FieldInfo[] ffd = T.GetFields();
                  ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();

                char[] LINE = Line.ToCharArray();
                Type FieldType = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }

                for (int ofd = 0; ofd < ffd.Length; ofd++)
                {
                    if (ffd[ofd].Name == "header")
                    {
                        continue;
                    }
                    if (ffd[ofd].MemberType == MemberTypes.Field)
                    {
                        FieldType = Serializer.GetFieldType(ffd[ofd]);
                        object[] elements = ffd[ofd].GetCustomAttributes(typeof(StructElementAttribute), false);

                        if (elements != null && elements.Length > 0)
                        {
                            string name = ffd[ofd].Name;
                            StructElementAttribute S_A = null;

                            // The loop leaves S_A holding the last attribute on the field; the
                            // continue does not alter that.
                            foreach (Attribute attribute in elements)
                            {
                                S_A = attribute as StructElementAttribute;
                                if (S_A == null) continue;
                            }

                           

                            if (FieldType.IsArray)
                            {
                                // The element count comes from Occurs when it is positive.
                                // Otherwise it is the integer value of the field named by
                                // FieldSise, or of a field called no_entries. Because fields are
                                // filled in declaration order, the count field must be declared
                                // before the array to already hold its parsed value. A missing or
                                // non-numeric count field throws inside the try, the exception is
                                // swallowed, and count stays 0.
                                int count = 0;
                                if (S_A.Occurs > 0)
                                {   count = S_A.Occurs;  }
                                else
                                {
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(S_A.FieldSise))
                                        {
                                            count = Convert.ToInt32(O.GetType().GetField(S_A.FieldSise).GetValue(O));
                                        }
                                        else
                                            count = Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O));
                                    }
                                    catch {}
                                }

                                if (FieldType.GetElementType().IsPrimitive || FieldType.GetElementType() == typeof(string))
                                {
                                    // With a count of 0 the field keeps whatever value it already
                                    // had and the cursor does not move.
                                    if (count > 0)
                                    {
                                        Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                                        ffd[ofd].SetValue(O, array);
                                        // The first array on a line starts at its Position, and
                                        // any later array continues from the cursor. Example:
                                        // Position 10, Size 4, count 3 reads at offsets 10, 14 and
                                        // 18 and leaves the cursor at 22, so every field after it
                                        // is read sequentially from 22.
                                        INDEX_POSITION = INDEX_POSITION <= 0 ? S_A.Position : INDEX_POSITION;
                                        for (int index = 0; index < array.Length; index++)
                                        {
                                            array.SetValue(Serializer.GetEnurableData(LINE, INDEX_POSITION, S_A.Size), index);
                                            INDEX_POSITION += S_A.Size;
                                        }
                                        ffd[ofd].SetValue(O, array);
                                    }
                                }
                                else
                                {
                                    if (count > 0)
                                    {
                                        Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                                        ffd[ofd].SetValue(O, array);
                                        for (int index = 0; index < array.Length; index++)
                                        {
                                            // Each element type needs a public parameterless
                                            // constructor; without one GetConstructor returns null
                                            // and the Invoke call throws.
                                            object obj = FieldType.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                                            // With no active cursor, element 0 gets 0, so its
                                            // fields use attribute mode, and element i>0 starts at
                                            // i*Size+Position. Example: Position 20, Size 30:
                                            // element 0 is read by attributes; element 1 starts at
                                            // 50 and its fields advance the cursor to 80, so
                                            // element 2 continues at 80, which equals 2*30+20.
                                            INDEX_POSITION = (INDEX_POSITION > 0) ? INDEX_POSITION : (index * S_A.Size) > 0 ? (index * S_A.Size) + S_A.Position : 0;

                                            // The recursive call fills obj in place and shares the
                                            // same cursor, so offsets consumed by one element
                                            // carry over to the next element and to later fields
                                            // of O.
                                            DataStructTypes(Line, obj.GetType(), obj);

                                            array.SetValue(obj, index);
                                        }
                                    }
                                }
                            }
                            else if (FieldType == typeof(DateTime))
                            {
                                // A positive cursor means sequential mode: the value is read at
                                // the cursor, which then moves past Size characters. Otherwise
                                // SetObjectData gets no cursor and the cursor is left unchanged.
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectDataByPosition(LINE, FieldType, O, S_A, ref ffd[ofd], INDEX_POSITION);
                                    INDEX_POSITION += S_A.Size;
                                }
                                else
                                    Serializer.SetObjectData(LINE, FieldType, O, S_A, ref ffd[ofd]);
                            }
                            else if (FieldType.IsPrimitive || FieldType == typeof(string))
                            {
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectDataByPosition(LINE, FieldType, O, S_A, ref ffd[ofd], INDEX_POSITION);
                                    INDEX_POSITION += S_A.Size;
                                }
                                else
                                    Serializer.SetObjectData(LINE, FieldType, O, S_A, ref ffd[ofd]);
                            }
                        }
                    }
                }
            }
            return O;
        }
        
        /// <summary>
        /// Runs the same line loop as GET_STRUCT_DATA, but parses through DataTypes so that DT_PRED
        /// reaches date parsing. It likewise returns the last non-blank line's object and resets
        /// the cursor after each line.
        /// </summary>
        public T GET_VECTOR<T>(Type T_Type, string FILE_PATH, string DT_PRED = "N")
        {
            object O = null;
            try
            {
                var lines = File.ReadAllLines(FILE_PATH, Encoding.GetEncoding(Serializer.encoding)).Where(line => !string.IsNullOrWhiteSpace(line));
                foreach (string l in lines)
                {
                    O = DataTypes(l.ToString(), T_Type, DT_PRED);
                    INDEX_POSITION = -1;
                }
                return (T)O;
            }
            catch (Exception ex)
            {
                Helper.WriteLog(ex.Message);
            }

            return (T)O;
        }
        /// <summary>
        /// Uses the same field walk, count rules and cursor behaviour as DataStructTypes. The
        /// difference is that DT_PRED is passed to the recursive call, to both DateTime paths and
        /// to SetObjectData for primitives and strings. The cursor-based primitive and string read
        /// does not receive it.
        /// </summary>
        private object DataTypes(string Line, Type T, string DT_PRED, object O = null)
        {
            if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
            {

                FieldInfo[] ffd = T.GetFields();
                ffd = ffd.OrderBy(F => F.MetadataToken).ToArray();

                char[] LINE = Line.ToCharArray();
                Type FieldType = null;
                if (O == null)
                {
                    O = Activator.CreateInstance(T);
                }

                for (int ofd = 0; ofd < ffd.Length; ofd++)
                {
                    if (ffd[ofd].Name == "header")
                    {
                        continue;
                    }
                    if (ffd[ofd].MemberType == MemberTypes.Field)
                    {
                        FieldType = Serializer.GetFieldType(ffd[ofd]);
                        object[] elements = ffd[ofd].GetCustomAttributes(typeof(StructElementAttribute), false);

                        if (elements != null && elements.Length > 0)
                        {
                            string name = ffd[ofd].Name;
                            StructElementAttribute S_A = null;
                            foreach (Attribute attribute in elements)
                            {
                                S_A = attribute as StructElementAttribute;
                                if (S_A == null) continue;
                            }

                            if (FieldType.IsArray)
                            {
                                int count = 0;
                                if (S_A.Occurs > 0)
                                {
                                    count = S_A.Occurs;
                                }
                                else
                                {
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(S_A.FieldSise))
                                        {
                                            count = Convert.ToInt32(O.GetType().GetField(S_A.FieldSise).GetValue(O));
                                        }
                                        else
                                            count = Convert.ToInt32(O.GetType().GetField("no_entries").GetValue(O));
                                    }
                                    catch { }
                                }


                                if (FieldType.GetElementType().IsPrimitive || FieldType.GetElementType() == typeof(string))
                                {
                                    if (count > 0)
                                    {
                                        Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                                        ffd[ofd].SetValue(O, array);
                                        INDEX_POSITION = INDEX_POSITION <= 0 ? S_A.Position : INDEX_POSITION;
                                        for (int index = 0; index < array.Length; index++)
                                        {
                                            array.SetValue(Serializer.GetEnurableData(LINE, INDEX_POSITION, S_A.Size), index);
                                            INDEX_POSITION += S_A.Size;
                                        }
                                        ffd[ofd].SetValue(O, array);
                                    }
                                }
                                else
                                {
                                    if (count > 0)
                                    {
                                        Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                                        ffd[ofd].SetValue(O, array);
                                        for (int index = 0; index < array.Length; index++)
                                        {
                                            object obj = FieldType.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                                            INDEX_POSITION = (INDEX_POSITION > 0) ? INDEX_POSITION : (index * S_A.Size) > 0 ? (index * S_A.Size) + S_A.Position : 0;

                                            // DT_PRED is forwarded so that DateTime fields inside
                                            // array elements are parsed with the same prefix.
                                            DataTypes(Line, obj.GetType(), DT_PRED, obj);

                                            array.SetValue(obj, index);
                                        }
                                    }
                                }
                            }
                            else if (FieldType == typeof(DateTime))
                            {
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectDataByPosition(LINE, FieldType, O, S_A, ref ffd[ofd], INDEX_POSITION, DT_PRED);
                                    INDEX_POSITION += S_A.Size;
                                }
                                else
                                    Serializer.SetObjectData(LINE, FieldType, O, S_A, DT_PRED, ref ffd[ofd]);
                            }
                            else if (FieldType.IsPrimitive || FieldType == typeof(string))
                            {
                                if (INDEX_POSITION > 0)
                                {
                                    Serializer.SetObjectDataByPosition(LINE, FieldType, O, S_A, ref ffd[ofd], INDEX_POSITION);
                                    INDEX_POSITION += S_A.Size;
                                }
                                else
                                    Serializer.SetObjectData(LINE, FieldType, O, S_A, DT_PRED, ref ffd[ofd]);
                            }
                        }
                    }
                }
            }
            return O;
        }
       
        /// <summary>
        /// Parses only the first non-blank line of FILE_PATH through GET_OBJECT_DATA and ignores
        /// any further lines. ERROR is empty on success, and also when the file has no non-blank
        /// line, in which case null is returned. A missing file or any exception, including the
        /// length check in GET_OBJECT_DATA, sets ERROR and returns null.
        /// </summary>
        public T GET_OBJECT<T>(Type T_Type, string FILE_PATH, out string ERROR)
            where T : class
        {
            ERROR = "";
            try
            {
                if (!File.Exists(FILE_PATH))
                {
                    ERROR = "*ERROR: File " + FILE_PATH + " not found...*";
                    return default(T);
                }
                var lines = File.ReadAllLines(FILE_PATH, Encoding.GetEncoding(Serializer.encoding)).Where(line => !string.IsNullOrWhiteSpace(line));

                foreach (string l in lines)
                {
                    // Returning inside the loop stops after the first record.
                    return GET_OBJECT_DATA<T>(T_Type, l.ToString().ToCharArray());
                }

            }
            catch (Exception ex)
            {
                ERROR = ex.Message;
                Helper.WriteLog(ex.Message);
            }

            return default(T);
        }
        /// <summary>
        /// Creates a T with its public parameterless constructor and fills it starting at offset 0.
        /// The instance is built from T while the field list comes from T_Type, so SetValue works
        /// only when T_Type's fields exist on the T instance. Exceptions are rethrown unchanged, so
        /// callers see parse and length errors directly.
        /// </summary>
        public T GET_OBJECT_DATA<T>(Type T_Type, char[] Data, bool IS_TANDEM = false)
        {
            object O = null;
            try
            {
                if (O == null) O = Activator.CreateInstance<T>();
                if (O != null)
                {
                    return GET_OBJECT_DATA<T>(O, T_Type, Data, 0, IS_TANDEM);
                }
            }
            catch
            {
                throw;
            }

            return default(T);
        }

        /// <summary>
        /// Parses one field of Obj from Data at the given offset and returns the offset just after
        /// it. A field without a StructElementAttribute returns the offset unchanged and takes no
        /// width. The parameter name hides the INDEX_POSITION property, so this cursor is local and
        /// is threaded through return values rather than shared state.
        /// </summary>
        public int GET_OBJECT_DATA(object Obj, Type FieldType, char[] Data, FieldInfo NEXT_FIELD, int INDEX_POSITION, bool IS_TANDEM = false)
        {
            object[] elements = NEXT_FIELD.GetCustomAttributes(typeof(StructElementAttribute), false);
            if (elements != null && elements.Length > 0)
            {
                string name = NEXT_FIELD.Name;
                StructElementAttribute Element_S = null;

                foreach (Attribute attribute in elements)
                {
                    Element_S = attribute as StructElementAttribute;
                    if (Element_S == null) continue;
                }

                if (FieldType.IsArray)
                {
                    int count = 0;
                    if (Element_S.Occurs > 0) count = Element_S.Occurs;
                    else
                    {
                        try
                        {
                            // Uses the same count rules as DataStructTypes: Occurs, then the field
                            // named by FieldSise, then no_entries, with lookup errors swallowed
                            // into a count of 0.
                            if (!String.IsNullOrEmpty(Element_S.FieldSise)) count = Convert.ToInt32(Obj.GetType().GetField(Element_S.FieldSise).GetValue(Obj));
                            else count = Convert.ToInt32(Obj.GetType().GetField("no_entries").GetValue(Obj));
                        }
                        catch { }
                    }

                    if (FieldType.GetElementType().IsPrimitive || FieldType.GetElementType() == typeof(string))
                    {
                        if (count > 0)
                        {
                            Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                            NEXT_FIELD.SetValue(Obj, array);
                            // A negative start is clamped to 0. Only string elements are actually
                            // read, and primitive element types keep their default values. The
                            // cursor still advances by Size for every element, so an int[] of 3
                            // with Size 5 consumes 15 characters.
                            INDEX_POSITION = INDEX_POSITION < 0 ? 0 : INDEX_POSITION;
                            for (int index = 0; index < array.Length; index++)
                            {
                                if (FieldType.GetElementType() == typeof(string)) array.SetValue(Serializer.GetEnurableData<string>(Data, INDEX_POSITION, Element_S.Size, FieldType.GetElementType(), Element_S, NEXT_FIELD, IS_TANDEM), index);
                                INDEX_POSITION += Element_S.Size;
                            }
                            NEXT_FIELD.SetValue(Obj, array);
                        }
                    }
                    else
                    {
                        if (count > 0)
                        {
                            Array array = Array.CreateInstance(FieldType.GetElementType(), count);
                            NEXT_FIELD.SetValue(Obj, array);
                            for (int index = 0; index < array.Length; index++)
                            {
                                object _obj = FieldType.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                                // Each element's public fields are parsed in declaration order at
                                // the running cursor; a field named header is not skipped at this
                                // depth.
                                FieldInfo[] FDI = _obj.GetType().GetFields();
                                FDI = FDI.OrderBy(F => F.MetadataToken).ToArray();
                                for (int i = 0; i < FDI.Length; i++)
                                {
                                    Type FT = Serializer.GetFieldType(FDI[i]);
                                    INDEX_POSITION = GET_OBJECT_DATA(_obj, FT, Data, FDI[i], INDEX_POSITION, IS_TANDEM);
                                }
                                array.SetValue(_obj, index);
                            }
                        }
                    }
                }
                else if (FieldType == typeof(DateTime))
                {
                    // DateTime values are always read with IS_TANDEM false, whatever the caller
                    // passed.
                    NEXT_FIELD = Serializer.SetObjectDataByPosition(Data, FieldType, Obj, Element_S, NEXT_FIELD, INDEX_POSITION, false);
                    INDEX_POSITION += Element_S.Size;
                }
                else if (FieldType.IsPrimitive || FieldType == typeof(string))
                {
                    NEXT_FIELD = Serializer.SetObjectDataByPosition(Data, FieldType, Obj, Element_S, NEXT_FIELD, INDEX_POSITION, IS_TANDEM);
                    INDEX_POSITION += Element_S.Size;
                }
            }
            return INDEX_POSITION;
        }
        /// <summary>
        /// Walks T_Type's fields in declaration order, skipping header in any letter case, and
        /// threads the cursor through the per-field overload. Afterwards the cursor must have
        /// reached the end of Data. Example: field sizes 5 and 10 give a final cursor of 15, so an
        /// 18-character record throws while a 15-character one passes. This check does not reject a
        /// shorter record.
        /// </summary>
        public T GET_OBJECT_DATA<T>(object Obj, Type T_Type, char[] Data, int INDEX_POSITION, bool IS_TANDEM)
        {
            FieldInfo[] FDI = T_Type.GetFields();
            FDI = FDI.OrderBy(F => F.MetadataToken).ToArray();
            for (int i = 0; i < FDI.Length; i++)
            {
                Type FT = null;
                if (FDI[i].Name.ToLower() == "header")
                {
                    continue;
                }
                if (FDI[i].MemberType == MemberTypes.Field)
                {
                    FT = Serializer.GetFieldType(FDI[i]);
                    INDEX_POSITION = GET_OBJECT_DATA(Obj, FT, Data, FDI[i], INDEX_POSITION, IS_TANDEM);
                }
            }
            if (INDEX_POSITION < Data.Length) throw new ApplicationException("Received data length more then structure length!!! Name of Object : "
                + T_Type.Name + "\r\n" + " Index the last element : " + INDEX_POSITION.ToString() + "\r\n" + " Length of DATA : " + Data.Length.ToString());
            return (T)Obj;
        }

        #endregion
    }


}
