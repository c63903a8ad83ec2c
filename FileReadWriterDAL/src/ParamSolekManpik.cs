/*
 * Reads and writes a parameter record made of fixed-width text fields. It maps the record to and
 * from ParamSolekManpikInfo objects, which hold an entry count, an update date and an array of
 * ParmData entries, each with nested Ipay_defs entries. The file path comes from configuration or
 * from a path the caller passes, and it is kept in the FILE_PATH field, which reads and writes
 * update and later calls reuse. The main read and write methods hand parsing and formatting to
 * GenericData, using a type obtained from DALFactory, while the other methods walk the record by
 * reflection over StructElementAttribute positions and sizes. Most failures are written to the log
 * and reported as null or false rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;

using Model;
using IDAL;
using PRUtility;


namespace FileReadWriterDAL
{
	/// <summary>
	/// Implements IParamSolekManpik. An instance holds state: FILE_PATH can change on every call
	/// that resolves a path, so callers that share one instance also share that path.
	/// </summary>
	public class ParamSolekManpik : IParamSolekManpik
	{
		/// <summary>
		/// Current record file path. It starts as the configured name and is rewritten by path
		/// resolution, so each later call starts from the last resolved value.
		/// </summary>
		private string FILE_PATH;
		/// <summary>
		/// Working directory passed to Helper.GetfullPath when no explicit path is given. It is
		/// null when the setting is absent or cannot be read.
		/// </summary>
		private string WD;
		
		/// <summary>
		/// Slots filled by GetParamSolekManpikTypes, one per field of the record type in GetFields
		/// order. Each call replaces the whole array.
		/// </summary>
		private volatile object[] Resp = null;

		/// <summary>
		/// Reads both settings once. Any exception from the configuration system falls back to the
		/// same defaults as a missing key, so construction does not throw for configuration
		/// reasons.
		/// </summary>
		public ParamSolekManpik() 
		{
			try
			{
				// An empty or missing EVMSolecPath falls back to the bare name "1003.txt", which
				// is resolved against WD later.
				FILE_PATH = (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["EVMSolecPath"]) ? "1003.txt" : System.Configuration.ConfigurationManager.AppSettings["EVMSolecPath"]);
			}
			catch
			{ FILE_PATH = "1003.txt"; }
			
			try
			{
				WD = System.Configuration.ConfigurationManager.AppSettings["WorkingDirectory"];
			}
			catch
			{ WD = null; }
		}
		
		/// <summary>
		/// Loads the record through GenericData.GET_OBJECT and attaches a new, empty HeaderInfo. It
		/// returns null when the path cannot be resolved, when the factory yields no type, or when
		/// parsing yields nothing, and Err carries whatever message that step left.
		/// </summary>
		public ParamSolekManpikInfo GetParamSolekManpik(out string Err, string FP = null)
		{
			Err = "";

			// A non-null FP, even an empty one, goes through GetFilePath. Only a null FP resolves
			// the stored path against the working directory.
			if(FP != null)
				try
				{ GetFilePath(FP, out Err); }
				catch(Exception ex)
				{ 
					Err = ex.Message;
					// Clearing the path makes the check below return null with the path-not-found
					// message, which replaces the exception text in Err.
					FILE_PATH = null;
				}	
			else
				FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD); 
			
			if (string.IsNullOrEmpty(FILE_PATH))
			{
				Err = "ERROR: Path to File not found...";
				return null;
			}
			
			HeaderInfo H = new HeaderInfo();
			GenericData G = new GenericData();
			Type T_SOLEK = null;
			
			// T_SOLEK is filled through the ref argument and is the type that GenericData parses
			// into.
			Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);			
			
			// With no type from the factory, the method returns null while Err keeps what the path
			// step left, which is often empty.
			if (string.IsNullOrEmpty(FILE_PATH) || T_SOLEK == null)
				return null;
			
			// When this returns null, Err from parsing is the only report the caller gets.
			ParamSolekManpikInfo RESULT = G.GET_OBJECT<ParamSolekManpikInfo>(T_SOLEK, FILE_PATH, out Err);
			
			if (RESULT != null && H != null)
			{
				// H is always a fresh, empty HeaderInfo here; this method does not read the header
				// text from the file.
				RESULT.header = H;
				return RESULT;
			}
			else
				return null;
		}

		
		/// <summary>
		/// Sets FILE_PATH from FP. A path whose attributes cannot be read, or a non-directory with
		/// a file name part, is taken as is. For an existing directory, the current file name is
		/// kept and moved into that directory: with FILE_PATH "1003.txt" and FP an existing
		/// directory D, the result is D combined with "1003.txt". An empty FP, or a directory when
		/// FILE_PATH has no file name, leaves FILE_PATH unchanged.
		/// </summary>
		private void GetFilePath(string FP, out string Err)
		{
			Err = "";
			
			if(!string.IsNullOrEmpty(FP))
			{
				FileAttributes? A = null;
				
				// GetAttributes throws for a missing or invalid path; A then stays null, and FP is
				// used unchanged.
				try
				{ A = System.IO.File.GetAttributes(FP); }
				catch
				{ A = null; }
				
				if(A == null ||
				   ((FileAttributes?)(A & FileAttributes.Directory) != FileAttributes.Directory && 
				   !string.IsNullOrEmpty(Path.GetFileName(FP))))
				{
					FILE_PATH = FP;
				}
				else
				{
					// Reached for an existing directory, or for a readable path with no file name
					// part. Only the directory case changes FILE_PATH.
					if(A != null &&
					   (FileAttributes?)(A & FileAttributes.Directory) == FileAttributes.Directory &&
					   !string.IsNullOrEmpty(FILE_PATH) && !string.IsNullOrEmpty(Path.GetFileName(FILE_PATH)))
					{
						FILE_PATH = Path.Combine(FP, Path.GetFileName(FILE_PATH));
					}
				}
			}
		}
		
		
		
		/// <summary>
		/// Alternative reader that takes FP as the path without resolving it. It reads the header
		/// with Header.GetHeader and the body with GET_PARAMS_SOLEK_MANPIK, and both must succeed
		/// or the result is null.
		/// </summary>
		public ParamSolekManpikInfo GetParamSolekManpik1(out string Err, string FP = null)
		{
			Err = "";
			
			if (FP != null)
				FILE_PATH = FP;
			
			Header H = new Header();
			// Err carries only the header reader's message; body parsing failures go to the log
			// instead.
			HeaderInfo MyHeader = H.GetHeader(FILE_PATH, out Err);
			
			ParamSolekManpikInfo RESULT = GET_PARAMS_SOLEK_MANPIK();
			
			if (RESULT != null && MyHeader != null)
			{
				RESULT.header = MyHeader;
				return RESULT;
			}
			else
				return null;
		}
		
		
		/// <summary>
		/// Writes paramSolekManpik to the file when no record exists yet or when the stored record
		/// compares as greater. It returns the writer's result after a write, true when no write
		/// was needed, and false after any exception, which is logged.
		/// </summary>
		public bool WriteChangesToParamSolekManpik(ParamSolekManpikInfo paramSolekManpik, string FP = null)
		{	
			string Err = "";
			
			try
			{
				// GetParamSolekManpik below resolves FP again, starting from the updated
				// FILE_PATH. For a directory FP this yields the same combined path, because only
				// the file name is carried over.
				if(FP != null)
				try
				{ GetFilePath(FP, out Err); }
				catch
				{ throw; }	
			else
				FILE_PATH = PRUtility.Helper.GetfullPath(FILE_PATH, WD); 
			
			if (string.IsNullOrEmpty(FILE_PATH))
			{
				// Thrown inside the try, so it is logged and the method returns false.
				throw new ApplicationException("ERROR: Path to File not found...");
			}

				// Reads the current file so that the new record is written only when needed.
				ParamSolekManpikInfo RESULT = GetParamSolekManpik(out Err, FP);
				// A write happens in three cases: there is no stored record and Err marks a
				// missing file; there is no stored record and no error text; or the stored
				// record's CompareTo against the new one is positive. A null result with any other
				// error reaches the CompareTo call, ends in the catch and returns false.
				if ((RESULT == null && PRUtility.Helper.IsFileNotExist(Err)) ||
					 (RESULT == null && string.IsNullOrWhiteSpace(Err)) || 
				    RESULT.CompareTo(paramSolekManpik) > 0)
				{	
					Type T_SOLEK = null;
					Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
					
					GenericData G = new GenericData();
					
					if (T_SOLEK != null && !string.IsNullOrEmpty(FILE_PATH))
					{
						// "N" is passed straight to the writer; it is the same flag
						// GetDataFromObject passes when it formats without a file.
						return G.WriteToGenericObject<ParamSolekManpikInfo>(paramSolekManpik, T_SOLEK, FILE_PATH, "N");
					}
				}
			}
			catch(Exception ex)
			{
				// Every failure in this method, including the rethrown path error, is logged and
				// reported only as false.
				Helper.WriteLog(ex.Message);
				return false;
			}
			// Also reached when no write was needed, or when the type or the path was missing.
			return true;
		}

		
		/// <summary>
		/// Parses one record from text instead of from a file, passing IS_TANDEM unchanged to
		/// GenericData.GET_OBJECT_DATA. Blank input or a missing type gives null, and a parse
		/// exception is logged and also gives null.
		/// </summary>
		public ParamSolekManpikInfo GetObject(string DATA, bool IS_TANDEM = false)
		{
			if (string.IsNullOrWhiteSpace(DATA)) return null;
			
			HeaderInfo H = new HeaderInfo();
			GenericData G = new GenericData();
			
			Type T_SOLEK = null;
			ParamSolekManpikInfo RESULT = null;
			
			Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
			 
			if (T_SOLEK == null) return null;
			
			try
			{
				RESULT = G.GET_OBJECT_DATA<ParamSolekManpikInfo>(T_SOLEK, DATA.ToCharArray(), IS_TANDEM);
				
				if (RESULT != null && H != null)
				{
					// The attached header is empty; the header part of the text is not copied into
					// it.
					RESULT.header = H;
				}

			}
			catch(Exception ex)
			{
				// Only the message is logged. RESULT stays null when GET_OBJECT_DATA throws.
				PRUtility.Helper.WriteLog(ex.Message);
			}
		
			return RESULT;
		}
		
		
		/// <summary>
		/// Formats d as record text, using the same type and "N" flag as the writer. It returns
		/// null when the factory yields no type or when formatting throws.
		/// </summary>
		public string GetDataFromObject(ParamSolekManpikInfo d)
		{
			try
			{
				Type T_SOLEK = null;
				
				Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
				
				GenericData G = new GenericData();
				
				if (T_SOLEK != null)
				{
					return G.GetFromoGenericObject<ParamSolekManpikInfo>(d, T_SOLEK, "N");
				}
				
				return null;
			}
			catch(Exception ex)
			{
				PRUtility.Helper.WriteLog(ex.Message);
				return null;
			}
		}
		
		
		
		/// <summary>
		/// Alternative writer that builds the record text itself by reflection instead of through
		/// GenericData. It writes only when the stored record compares greater than the new one.
		/// </summary>
		public bool WriteChangesToParamSolekManpik1(ParamSolekManpikInfo paramSolekManpik)
		{	
			if (paramSolekManpik == null) return false;
			
			try
			{
				string Err = "";
				// With no path argument, this resolves the stored path against WD and reads the
				// current record. If the result is null, the CompareTo call throws; the exception
				// is caught and logged, and the method returns false.
				ParamSolekManpikInfo RESULT = GetParamSolekManpik(out Err);
				if (RESULT.CompareTo(paramSolekManpik) > 0)
				{	
					if (string.IsNullOrEmpty(FILE_PATH)) return false;
					
					Type T_SOLEK = null;
					Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
					StringBuilder S_B = new StringBuilder();
					
					if (T_SOLEK != null && ASS != null)
					{
						// Fields are visited in GetFields order and each one appends its text. The
						// output therefore follows that order, with the header text placed where
						// the header field falls.
						FieldInfo[] F_I = T_SOLEK.GetFields();
						foreach (var NEXT_FIELD in F_I)
						{
							if (NEXT_FIELD.Name == "header")
							{
								Header H = new Header();
								H.GetWriteHeaderData(paramSolekManpik.header, ref S_B);
							}
							else
							{
								GetWriteParamSolekManpikData(paramSolekManpik, NEXT_FIELD, ASS, T_SOLEK, ref S_B);
							}
						}
						
						// An empty builder writes nothing, yet the method still returns true at
						// the end.
						if (S_B != null && S_B.Length > 0)
						{
							PRUtility.Helper.WriteDataToFiles(FILE_PATH, S_B.ToString(), 1255);
							return true;
						}
					}
					
				}
			}
			catch (Exception ex)
			{
				PRUtility.Helper.WriteLog(ex.Message);
				return false;
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Appends the text of one top-level field to S_B. A string or primitive field becomes its
		/// value padded to the attribute Size. A ParmData[] field becomes each entry's fields in
		/// GetFields order. Other field types append nothing.
		/// </summary>
		private void GetWriteParamSolekManpikData(ParamSolekManpikInfo paramSolekManpik, FieldInfo NEXT_FIELD, Assembly H_ASS, Type H_TYPE, ref StringBuilder S_B)
		{
			Type T_TYPE = StructSerializer.Serializer.GetFieldType(NEXT_FIELD);
			
			var attributes = NEXT_FIELD.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
			if (attributes != null)
			{
				string F_NAME = NEXT_FIELD.Name;
				
				foreach (Attribute attribute in attributes)
				{
					StructSerializer.StructElementAttribute myattribute = attribute as StructSerializer.StructElementAttribute;
					if (null == myattribute)
					{
						continue;
					}
					
					if (T_TYPE == typeof(string) || T_TYPE.IsPrimitive)
					{
						int INDEX_POSITION = myattribute.Position;
						int COLUMN_WIDTH = myattribute.Size;
						// The value is looked up by field name and fitted to COLUMN_WIDTH by
						// GetFormatData. Placement comes from append order, not from Position.
						S_B.Append(PRUtility.Helper.GetFormatData(GetParamSolekManpikByName(paramSolekManpik, NEXT_FIELD.Name), COLUMN_WIDTH, true,true));
					}
					else if(T_TYPE.IsArray)
					{
						if (T_TYPE == typeof(ParmData[]))
						{
							// parmData must be non-null here. Entries are written in array order,
							// one directly after another.
							for (int p = 0; p < paramSolekManpik.parmData.Length; p++)
							{
								Type NEXT_TYPE = paramSolekManpik.parmData[p].GetType();
								if (NEXT_TYPE != null)
								{
									FieldInfo[] F = NEXT_TYPE.GetFields();
									
									foreach (var NEXT_FIELD1 in F)
									{
										T_TYPE = StructSerializer.Serializer.GetFieldType(NEXT_FIELD1);
													
										var attributes1 = NEXT_FIELD1.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
										F_NAME = NEXT_FIELD1.Name;
										
										foreach (Attribute attribute1 in attributes1)
										{
											StructSerializer.StructElementAttribute myattribute1 = attribute1 as StructSerializer.StructElementAttribute;
											if (null == myattribute1)
											{
												continue;
											}
											
											if (T_TYPE.IsArray)
											{
												// ipay_defs text comes from IpayDefsToString already
												// formatted column by column, so it is appended
												// without padding. Other arrays, such as
												// gift_list_def, pass the attribute Size on to
												// GetArrToString.
												if (T_TYPE == typeof(Ipay_defs[]))
													S_B.Append(GetParamParmDataByName(paramSolekManpik.parmData[p],NEXT_FIELD1.Name));
												else
													S_B.Append(GetParamParmDataByName(paramSolekManpik.parmData[p],NEXT_FIELD1.Name, myattribute1.Size));
											}
											else
											{
												// Scalar entry fields are padded to their own
												// attribute Size, so each entry's width is the sum
												// of its field widths.
												S_B.Append(PRUtility.Helper.GetFormatData(GetParamParmDataByName(paramSolekManpik.parmData[p],NEXT_FIELD1.Name), myattribute1.Size, true,true));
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
		/// Recursively fills O, or a new instance of T, from one fixed-width line using each
		/// field's StructElementAttribute. INDEX_POSITION is an offset that nested calls supply so
		/// that each array element reads its own slice. Returns O unchanged when Line is empty or T
		/// is not a class.
		/// </summary>
		private object GetParamSolekManpikTypes1(string Line, Type T, object O = null, int INDEX_POSITION = 0)
		{
			if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
			{
				string S = "";
				
				FieldInfo[] F = T.GetFields();
				char[] D = Line.ToCharArray();
				
				Type NEXT_TYPE = null;
			
				if (O == null )
				{
					O = Activator.CreateInstance(T);
				}
				
				for (int Cnt = 0; Cnt < F.Length; Cnt++)
				{
					// The header field is filled elsewhere, so it is skipped here.
					if (F[Cnt].Name == "header")
					{
						continue;
					}
					
					if (F[Cnt].MemberType != MemberTypes.Field && 
					    !(F[Cnt].MemberType == MemberTypes.Property))
					{
						continue;
					}
					
					NEXT_TYPE = StructSerializer.Serializer.GetFieldType(F[Cnt]);

					var attributes = F[Cnt].GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
					if (attributes != null && attributes.Length > 0)
					{
						string F_NAME = F[Cnt].Name;
						StructSerializer.StructElementAttribute myattribute = null;
						
						// Only the last StructElementAttribute on the field is kept in
						// myattribute.
						foreach (Attribute attribute in attributes)
						{
							myattribute = attribute as StructSerializer.StructElementAttribute;
							if (null == myattribute)
							{
								continue;
							}
						}
							
						if (NEXT_TYPE.IsArray)
						{
							if (NEXT_TYPE.GetElementType().IsPrimitive || 
							    NEXT_TYPE.GetElementType() == typeof(string) || 
							    NEXT_TYPE.GetElementType().IsEnum)
							{
								// Each item is COUNT characters long, and items follow each other
								// from Position. For example, with COUNT 2 and Position 10, three
								// items are read at 10, 12 and 14. This branch starts from
								// Position alone and does not add INDEX_POSITION.
								int COUNT = StructSerializer.Serializer.GetSizeOfArrayEntity(myattribute.Occurs, myattribute.Size);
								Array T1 = Array.CreateInstance(NEXT_TYPE.GetElementType(), myattribute.Occurs);
								int NEXT_PARAM_POSITION = myattribute.Position;
								
								for (int i = 0; i < myattribute.Occurs; i++)
								{
									T1.SetValue(StructSerializer.Serializer.GetEnurableData(D, NEXT_PARAM_POSITION, COUNT), i);
									
									NEXT_PARAM_POSITION += COUNT;
								}
								
								F[Cnt].SetValue(O, T1);
							}
							else 
							{
								System.Func<int, int, int> LOOP_FUNCTION = new System.Func<int, int, int>(StructSerializer.Serializer.GetLoopPosition);
								
								if (O != null)
								{
									// For the top-level record, the array length comes from
									// No_entries, which must already be set on O. No_entries
									// therefore has to come before the array field in GetFields
									// order.
									if (O.GetType() == typeof(Model.ParamSolekManpikInfo))
									{
										Array T_PARAM = Array.CreateInstance(NEXT_TYPE.GetElementType(),Convert.ToInt32(O.GetType().GetField("No_entries").GetValue(O)));
										F[Cnt].SetValue(O, T_PARAM);
									
										for (int p = 0; p < T_PARAM.Length; p++)
										{
											object NEXT_TYPE1 = NEXT_TYPE.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
											// Each entry starts Size characters after the previous
											// one; with Size 200, entry 2 starts at offset 400.
											INDEX_POSITION = p * myattribute.Size;
											
											// The recursive call fills NEXT_TYPE1 in place, so its
											// return value is not needed.
											GetParamSolekManpikTypes1(Line, NEXT_TYPE1.GetType(), NEXT_TYPE1, INDEX_POSITION);
											
											T_PARAM.SetValue(NEXT_TYPE1, p);
										}
									}
									else
									{
										// Nested arrays of objects use Occurs for their length and
										// place element p at INDEX_POSITION plus p times COUNT.
										int COUNT = StructSerializer.Serializer.GetSizeOfArrayEntity(myattribute.Occurs, myattribute.Size);
										Array T_PARAM = Array.CreateInstance(NEXT_TYPE.GetElementType(), myattribute.Occurs);
										F[Cnt].SetValue(O, T_PARAM);
										
										for (int p = 0; p < T_PARAM.Length; p++)
										{
											object NEXT_TYPE1 = NEXT_TYPE.GetElementType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
											
											int NEXT_INDEX_POSITION = INDEX_POSITION + (p * COUNT);
											GetParamSolekManpikTypes1(Line, NEXT_TYPE1.GetType(), NEXT_TYPE1, NEXT_INDEX_POSITION);
								
											T_PARAM.SetValue(NEXT_TYPE1, p);
										}
									
									}
								
								}
							}
						}else
						{
							if (NEXT_TYPE.IsPrimitive || NEXT_TYPE == typeof(string))
							{
								// An offset of zero takes the overload without an offset, so
								// top-level fields use their Position as written.
								if (INDEX_POSITION > 0)
								{
									S = StructSerializer.Serializer.SetObjectData(D, NEXT_TYPE, O, myattribute, ref F[Cnt], INDEX_POSITION);
								}
								else
									S = StructSerializer.Serializer.SetObjectData(D, NEXT_TYPE, O, myattribute, ref F[Cnt]);
							}
						}
					}
				}
				
			}
			
			return O;
		}
		
		/// <summary>
		/// Parser that collects one value per field of T into Resp, indexed like GetFields, instead
		/// of building the object. It is called only by GET_PARAMS_SOLEK_MANPIK1.
		/// </summary>
		private object[] GetParamSolekManpikTypes(string Line, Type T)
		{
			if (!string.IsNullOrEmpty(Line) && T != null && T.IsClass)
			{
			
				FieldInfo[] F = T.GetFields();
				char[] D = Line.ToCharArray();
				
				Resp = new object[F.Length];
					
				int COUNTER = -1;
				Type NEXT_TYPE = null;
						
				foreach (var NEXT_PARAM in F)
				{
					
					// Incremented before the skips, so Resp indexes stay aligned with F even for
					// skipped fields.
					COUNTER++;
					
					if (NEXT_PARAM.Name == "header")
					{
						continue;
					}
					
					if (NEXT_PARAM.MemberType != MemberTypes.Field && 
					    !(NEXT_PARAM.MemberType == MemberTypes.Property))
					{
						continue;
					}
					
					NEXT_TYPE = StructSerializer.Serializer.GetFieldType(NEXT_PARAM);

					var attributes = NEXT_PARAM.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
					if (attributes != null && attributes.Length > 0)
					{
						string F_NAME = NEXT_PARAM.Name;
						
						foreach (Attribute attribute in attributes)
						{
							StructSerializer.StructElementAttribute myattribute = attribute as StructSerializer.StructElementAttribute;
							if (null == myattribute)
							{
								continue;
							}
							
							//GET NEXT FIELD DATA
							
							if (NEXT_TYPE == typeof(string) || NEXT_TYPE.IsPrimitive)
							{
								Resp[COUNTER] = (StructSerializer.Serializer.GetEnurableData(D, myattribute.Position, myattribute.Size));
							}
							else
							{
								if (NEXT_TYPE.IsArray && !NEXT_TYPE.IsClass)
								{
									int NEXT_PARAM_LENGTH = StructSerializer.Serializer.GetSizeOfArrayEntity(myattribute.Occurs, myattribute.Size);
									int NEXT_PARAM_POSITION = myattribute.Position;
									
									for (int i = 0; i < myattribute.Occurs; i++)
									{
										Resp[COUNTER] = (StructSerializer.Serializer.GetEnurableData(D, NEXT_PARAM_POSITION, NEXT_PARAM_LENGTH));

										NEXT_PARAM_POSITION += NEXT_PARAM_LENGTH;
									}
									
								}
								else if (NEXT_TYPE.IsArray && NEXT_TYPE.IsClass)
								{
									// Entry p is read at the offset GetLoopPosition(p,
									// BLOCK_SIZE), which is added to each nested field's Position.
									System.Func<int, int, int> LOOP_FUNCTION = new System.Func<int, int, int>(StructSerializer.Serializer.GetLoopPosition);
									int BLOCK_SIZE = myattribute.Size;
									Type T_PARAM_DATA = NEXT_TYPE;
									
									Type NEXT_TYPE_OBJECT = DALFactory.DataAccess.CreateParams();
									// The entry count is the value parsed into Resp[1]. The field
									// at index 1 must therefore be a string or primitive that was
									// parsed earlier in this same loop.
									Array ARR_NEXT_PARM_ENTITY = Array.CreateInstance(NEXT_TYPE.GetElementType(), Convert.ToInt32(Resp[1]));
									
									for (int p = 0; p < Convert.ToInt32(Resp[1]); p++ )
									{
										if (NEXT_TYPE_OBJECT != null)
										{
											ParmData CUR_PARM_DATA = new ParmData();
											
											FieldInfo[] F1 = NEXT_TYPE_OBJECT.GetFields();
											foreach (var NEXT_PARAM1 in F1)
											{
												if (NEXT_PARAM1.MemberType != MemberTypes.Field && 
												    !(NEXT_PARAM1.MemberType == MemberTypes.Property))
												{
													continue;
												}
												
												T_PARAM_DATA = StructSerializer.Serializer.GetFieldType(NEXT_PARAM1);

												var attributes1 = NEXT_PARAM1.GetCustomAttributes(typeof(StructSerializer.StructElementAttribute), false);
												if (attributes1 != null && attributes1.Length > 0)
												{
													F_NAME = NEXT_PARAM1.Name;
																																			
													foreach (Attribute attribute1 in attributes1)
													{
														StructSerializer.StructElementAttribute myattribute1 = attribute1 as StructSerializer.StructElementAttribute;
														if (null == myattribute1)
														{
															continue;
														}
														
														if (T_PARAM_DATA == typeof(string) || T_PARAM_DATA.IsPrimitive)
														{
															
															SetObjectData(NEXT_PARAM1.Name, StructSerializer.Serializer.GetEnurableData(D, 
															              myattribute1.Position + LOOP_FUNCTION.Invoke(p, BLOCK_SIZE), 
															              myattribute1.Size),
															              ref CUR_PARM_DATA);
														}
														else if(T_PARAM_DATA.IsArray)
														{
															if(T_PARAM_DATA == typeof(string[]))
															{
																int COUNT = StructSerializer.Serializer.GetSizeOfArrayEntity(myattribute1.Occurs, myattribute1.Size);
																int NEXT_PARAM_POSITION = myattribute1.Position + LOOP_FUNCTION.Invoke(p, BLOCK_SIZE);

																// gift_list_def gets Occurs items of COUNT
																// characters each, read in sequence from the entry's
																// offset.
																CUR_PARM_DATA.gift_list_def = new string[myattribute1.Occurs];
																
																for (int i = 0; i < myattribute1.Occurs; i++)
																{
																	CUR_PARM_DATA.gift_list_def[i] = (StructSerializer.Serializer.GetEnurableData(D, NEXT_PARAM_POSITION, COUNT));
																	
																	NEXT_PARAM_POSITION += COUNT;
																}
															}
															else if(T_PARAM_DATA.IsClass)
															{
																string INSTANCE_NAME = Helper.GetNameOfInstance(T_PARAM_DATA.Name);
																// The Ipay_defs layout type is looked up by a name
																// derived from the field type's name.
																Type T_IPAY_PARAM = DALFactory.DataAccess.CreateType(INSTANCE_NAME);
																
																CUR_PARM_DATA.ipay_defs = new Ipay_defs[myattribute1.Occurs];
																int NEXT_PARAM_POSITION = myattribute1.Position + LOOP_FUNCTION.Invoke(p, BLOCK_SIZE);
																Ipay_defs NEXT_IPAY_DEFS = null;
																Type T_FIELD_TYPE = null;
																
																var NEXT_IPAYPARAM_FIELDS = T_IPAY_PARAM.GetFields();
																
																for (int i = 0; i < CUR_PARM_DATA.ipay_defs.Length; i++)
																{
																	NEXT_IPAY_DEFS = new Ipay_defs();
																	foreach (var NEXT_FIELD in NEXT_IPAYPARAM_FIELDS)
																	{
																		// GetEntityData advances NEXT_PARAM_POSITION by ref,
																		// so consecutive fields and items are read one after
																		// another without computing offsets here.
																		SetIpayData(NEXT_FIELD.Name, StructSerializer.Serializer.GetEntityData(D, ref NEXT_PARAM_POSITION, NEXT_FIELD, ref T_FIELD_TYPE), ref NEXT_IPAY_DEFS);
																	}
																	CUR_PARM_DATA.ipay_defs[i] = NEXT_IPAY_DEFS;
																	NEXT_IPAY_DEFS = null;
																}
															}
														}
														
													}
												}
											}
											
											
											ARR_NEXT_PARM_ENTITY.SetValue(CUR_PARM_DATA, p);
										}
									}
									
									Resp[COUNTER] = ARR_NEXT_PARM_ENTITY;
								}
							}
						}
					}
				}
				
				return Resp;
			}
			else return null;
		}
		
		/// <summary>
		/// Reads every non-blank line of FILE_PATH and parses each one into a new record; only the
		/// last line's record is returned. A missing path or type gives null, and a read or parse
		/// exception is logged and also gives null.
		/// </summary>
		private ParamSolekManpikInfo GET_PARAMS_SOLEK_MANPIK()
		{
			if (string.IsNullOrEmpty(FILE_PATH)) return null;
			
			Type T_SOLEK = null;
			Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
			
			object Obj = null;
			
			if (ASS != null && T_SOLEK != null)
			{	
				try
				{
					var lines = System.IO.File.ReadAllLines(FILE_PATH)
									.Where(line => !string.IsNullOrWhiteSpace(line));
					
					foreach (var next_line in lines)
					{
						Obj = GetParamSolekManpikTypes1(next_line.ToString(), T_SOLEK);
					}
				}
				catch(Exception ex)
				{
					Helper.WriteLog(ex.Message);
					Obj = null;
				}
				
			}
			
			return (ParamSolekManpikInfo)Obj;
		}
		
		/// <summary>
		/// LINQ variant. The query runs lazily inside the foreach, so parse exceptions are caught
		/// by the same try, and the loop keeps only the last line's values.
		/// </summary>
		private ParamSolekManpikInfo GET_PARAMS_SOLEK_MANPIK1()
		{
			if (string.IsNullOrEmpty(FILE_PATH)) return null;
			
			
			Type T_SOLEK = null;
			Assembly ASS = DALFactory.DataAccess.CreateParamSolekManpik(ref T_SOLEK);
			
			ParamSolekManpikInfo GET_SOLEK = null;
			
			if (ASS != null && T_SOLEK != null)
			{	
				try
				{
					var lines = System.IO.File.ReadAllLines(FILE_PATH)
									.Where(line => !string.IsNullOrWhiteSpace(line))
								.Select(line => new
									{
										SolekRecord = line,
										SolekFields  = GetParamSolekManpikTypes(line, T_SOLEK)
									})
									.Select(d => new ParamSolekManpikInfo
									{
										No_entries = (int)Convert.ChangeType(d.SolekRecord[1],typeof(int)),
										parm_upd_date = (DateTime)Convert.ChangeType(d.SolekRecord[2],typeof(DateTime)),
										parmData = (ParmData[])Convert.ChangeType(d.SolekRecord[3], typeof(ParmData[]))
									});
					
					foreach (var line in lines)
					{
						GET_SOLEK = new ParamSolekManpikInfo();
						GET_SOLEK.No_entries = line.No_entries;
						GET_SOLEK.parm_upd_date = line.parm_upd_date;
						GET_SOLEK.parmData = line.parmData;
					}
				}
				catch(Exception ex)
				{
					Helper.WriteLog(ex.Message);
					GET_SOLEK = null;
				}
				
			}
			
			return GET_SOLEK;
		}
		
		/// <summary>
		/// Returns the text of one ParmData field by name, for writing. An unknown name, a null
		/// entry or an exception gives null. Arrays use their own formatters: gift_list_def takes
		/// arr_length, and ipay_defs goes through IpayDefsToString.
		/// </summary>
		private string GetParamParmDataByName(ParmData paramSolekManpik, string NAME, int arr_length = 0)
		{
			if (!string.IsNullOrEmpty(NAME) && paramSolekManpik != null)
			{
				
				try
				{
					switch (NAME)
					{
						case "manpik":
						  return paramSolekManpik.manpik.ToString();
						case "brand":
						  return paramSolekManpik.brand.ToString();
						case "solek":
						  return paramSolekManpik.solek.ToString();
						case "cash_auth":
						  return paramSolekManpik.cash_auth.ToString();
						case "cashback_auth":
						  return paramSolekManpik.cashback_auth.ToString();
						case "comp_retailer_num":
						  return paramSolekManpik.comp_retailer_num.ToString();
						case "telephon_company":
						  return paramSolekManpik.telephon_company.ToString();
						case "UFL":
						  return paramSolekManpik.UFL.ToString();
						case "floor_limit":
						  return paramSolekManpik.floor_limit.ToString();
						case "frequency":
						  return paramSolekManpik.frequency.ToString();
						case "foreign_curr":
						  return paramSolekManpik.foreign_curr.ToString();
						case "payment_auth":
						  return paramSolekManpik.payment_auth.ToString();
						case "phone_auth":
						  return paramSolekManpik.phone_auth.ToString();
						case "debit_imm_auth":
						  return paramSolekManpik.debit_imm_auth.ToString();
						case "top_up_units":
						  return paramSolekManpik.top_up_units.ToString();
						case "no_transac_inq":
						  return paramSolekManpik.no_transac_inq.ToString();
						case "small_amount_inq":
						  return paramSolekManpik.small_amount_inq.ToString();
						case "add_on_param":
						  return paramSolekManpik.add_on_param.ToString();
						case "indx_pay_auth":
						  return paramSolekManpik.indx_pay_auth.ToString();
						
						case "offer_auth":
						  return paramSolekManpik.offer_auth.ToString();
						case "codes_auth":
						  return paramSolekManpik.codes_auth.ToString();
						case "deferred_auth":
						  return paramSolekManpik.deferred_auth.ToString();
						case "ragil_auth":
						  return paramSolekManpik.ragil_auth.ToString();
						case "refund_auth":
						  return paramSolekManpik.refund_auth.ToString();
						case "floor_method":
						  return paramSolekManpik.floor_method.ToString();
						case "gift_list_def":
						  return StructSerializer.Serializer.GetArrToString(paramSolekManpik.gift_list_def, arr_length);
						case "sug2_auth":
						  return paramSolekManpik.sug2_auth.ToString();
						case "must_cvv":
						  return paramSolekManpik.must_cvv.ToString();
						case "must_tz":
						  return paramSolekManpik.must_tz.ToString();
						case "stnd_ordr_auth":
						  return paramSolekManpik.stnd_ordr_auth.ToString();
						case "credit_auth":
						  return paramSolekManpik.credit_auth.ToString();
						case "credit_min_no_pay":
						  return paramSolekManpik.credit_min_no_pay.ToString();
						case "credit_max_no_pay":
						  return paramSolekManpik.credit_max_no_pay.ToString();
						case "min_amount":
						  return paramSolekManpik.min_amount.ToString();
						case "no_pause_over_floor":
						  return paramSolekManpik.no_pause_over_floor.ToString();
						case "tip_auth":
						  return paramSolekManpik.tip_auth.ToString();
						case "max_no_pay":
						  return paramSolekManpik.max_no_pay.ToString();
						case "top_up_auth":
						  return paramSolekManpik.top_up_auth.ToString();
						case "keyed_auth":
						  return paramSolekManpik.keyed_auth.ToString();
						case "mobile_auth":
						  return paramSolekManpik.mobile_auth.ToString();
						case "service_code_587":
						  return paramSolekManpik.service_code_587.ToString();
						case "receipt":
						  return paramSolekManpik.receipt.ToString();
						case "min_receipt_sum":
						  return paramSolekManpik.min_receipt_sum.ToString();
						case "no_tran_log":
						  return paramSolekManpik.no_tran_log.ToString();
						case "must_avs":
						  return paramSolekManpik.must_avs.ToString();
						case "ipay_defs":
						  return IpayDefsToString(paramSolekManpik.ipay_defs);
						case "online_only_brand":
						  return paramSolekManpik.online_only_brand.ToString();
						case "due_date_auth":
						  return paramSolekManpik.due_date_auth.ToString();
						case "filler":
						  return paramSolekManpik.filler.ToString();
					}
				
				}
				catch(Exception ex)
				{
					Helper.WriteLog(ex.Message);
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Formats Ipay_defs entries as three fixed-width columns each, in the order ipay_code,
		/// ipay_credit_terms, moadon_check. The widths are read from the field metadata of the
		/// factory's Ipay_defs type. Null or empty input, a missing type, or any width of zero
		/// gives an empty string.
		/// </summary>
		private string IpayDefsToString(Ipay_defs[] arr)
		{
			StringBuilder SolekManpikStringBuilder = new StringBuilder();
			if (arr != null && arr.Length > 0)
			{
				Type T_TYPE = null;
				Assembly MyAssembly1 = DALFactory.DataAccess.CreateIpay_defs(ref T_TYPE);
			
				if (T_TYPE != null && MyAssembly1 != null)
				{
					FieldInfo[] NEXT_FIELDS = T_TYPE.GetFields();
					
					int ipay_code_size = 0, ipay_credit_term_size = 0, moadon_check_size = 0;
					
					foreach (var NEXT_FIELD in NEXT_FIELDS)
					{
						switch (NEXT_FIELD.Name)
						{
							case "ipay_code":
								ipay_code_size = StructSerializer.Serializer.GetSizeOfField(NEXT_FIELD);
							break;
							// The field name matched here is "ipay_credit_terms", as in
							// SetIpayData.
							case "ipay_credit_terms":
								ipay_credit_term_size = StructSerializer.Serializer.GetSizeOfField(NEXT_FIELD);
							break;
							case "moadon_check":
								moadon_check_size = StructSerializer.Serializer.GetSizeOfField(NEXT_FIELD);
							break;
						}
					}
					
					if (ipay_code_size > 0 && ipay_credit_term_size > 0 && moadon_check_size > 0)
					{
						for (int i = 0; i < arr.Length; i++)
						{
							SolekManpikStringBuilder.Append(PRUtility.Helper.GetFormatData(arr[i].ipay_code.ToString(),ipay_code_size,true,true));
							SolekManpikStringBuilder.Append(PRUtility.Helper.GetFormatData(arr[i].ipay_credit_terms.ToString(),ipay_credit_term_size,true,true));
							SolekManpikStringBuilder.Append(PRUtility.Helper.GetFormatData(arr[i].moadon_check.ToString(),moadon_check_size,true,true));
						}
					}
				}
			}
			return SolekManpikStringBuilder.ToString();
		}
		
		/// <summary>
		/// Maps a top-level field name to its text for GetWriteParamSolekManpikData. A null record
		/// or an empty name gives null.
		/// </summary>
		private string GetParamSolekManpikByName(ParamSolekManpikInfo paramSolekManpik, string NAME)
		{
			if (!string.IsNullOrEmpty(NAME) && paramSolekManpik != null)
			{
				try
				{
					switch (NAME)
					{
							case "No_entries":
							  return paramSolekManpik.No_entries.ToString();
							// Only "No_entries" and "parm_upd_date" produce text. Other names return
							// null.
							case "parm_upd_date":
							  // ToShortDateString follows the current culture, so the written date
							  // format depends on the machine's settings.
							  return paramSolekManpik.parm_upd_date.ToShortDateString();
					}
				}
				catch(Exception ex)
				{
					PRUtility.Helper.WriteLog(ex.Message);
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Sets one Ipay_defs member from its text. Surrounding spaces are accepted, and null data
		/// converts to 0. A value that Convert.ToInt32 rejects, such as an empty string, is logged
		/// and leaves the member unchanged.
		/// </summary>
		private void SetIpayData(string NAME, string data, ref Ipay_defs P_DATA)
		{
			if (!string.IsNullOrEmpty(NAME))
			{
				try
				{
					switch (NAME)
					{
						case "ipay_code":
							  P_DATA.ipay_code = Convert.ToInt32(data);
						break;
						case "ipay_credit_terms":
							  P_DATA.ipay_credit_terms = Convert.ToInt32(data);
						break;
						case "moadon_check":
							  P_DATA.moadon_check = Convert.ToInt32(data);
						break;
					}
				}
				catch(Exception ex)
				{
					PRUtility.Helper.WriteLog(ex.Message);
				}
			}
		}
		
		/// <summary>
		/// Sets one ParmData member from field text, chosen by name. Text members, such as
		/// telephon_company, codes_auth and the fillers, take the string as is; min_amount is
		/// parsed as a 64-bit number and the rest as 32-bit numbers. Names with no case are
		/// ignored. A failed conversion is logged and leaves that member unchanged, and the
		/// caller's loop still sets the fields that follow.
		/// </summary>
		private void SetObjectData(string NAME, string data, ref ParmData P_DATA)
		{
			if (!string.IsNullOrEmpty(NAME))
			{
				try
				{
					switch (NAME)
					{
						case "manpik":
						  P_DATA.manpik = Convert.ToInt32(data);
						break;
						case "brand":
						  P_DATA.brand = Convert.ToInt32(data);
						break;
						case "solek":
						  P_DATA.solek = Convert.ToInt32(data);
						break;
						case "cash_auth":
						  P_DATA.cash_auth = Convert.ToInt32(data);
						break;
						case "cashback_auth":
						  P_DATA.cashback_auth = Convert.ToInt32(data);
						break;
						case "comp_retailer_num":
						  P_DATA.comp_retailer_num = Convert.ToInt32(data);
						break;
						case "telephon_company":
						  P_DATA.telephon_company = data;
						break;
						case "UFL":
						  P_DATA.UFL = Convert.ToInt32(data);
						break;
						case "floor_limit":
						  P_DATA.floor_limit = Convert.ToInt32(data);
						break;
						case "frequency":
						  P_DATA.frequency = Convert.ToInt32(data);
						break;
						case "foreign_curr":
						  P_DATA.foreign_curr = Convert.ToInt32(data);
						break;
						case "payment_auth":
						  P_DATA.payment_auth = Convert.ToInt32(data);
						break;
						case "phone_auth":
						  P_DATA.phone_auth = Convert.ToInt32(data);
						break;
						case "debit_imm_auth":
						  P_DATA.debit_imm_auth = Convert.ToInt32(data);
						break;
						case "top_up_units":
						  P_DATA.top_up_units = Convert.ToInt32(data);
						break;
						case "filler":
							  P_DATA.filler = data.ToString();
						break;
						case "no_transac_inq":
						  P_DATA.no_transac_inq = Convert.ToInt32(data);
						break;
						case "small_amount_inq":
						  P_DATA.small_amount_inq = Convert.ToInt32(data);
						break;
						case "add_on_param":
						  P_DATA.add_on_param = Convert.ToInt32(data);
						break;
						case "indx_pay_auth":
						  P_DATA.indx_pay_auth = Convert.ToInt32(data);
						break;
						
						case "offer_auth":
						  P_DATA.offer_auth = Convert.ToInt32(data);
						break;
						case "codes_auth":
						  P_DATA.codes_auth = data;
						break;
						case "deferred_auth":
						  P_DATA.deferred_auth = Convert.ToInt32(data);
						break;
						case "filler1":
							  P_DATA.filler1 = data.ToString();
						break;
						case "ragil_auth":
						  P_DATA.ragil_auth = Convert.ToInt32(data);
						break;
						case "refund_auth":
						  P_DATA.refund_auth = Convert.ToInt32(data);
						break;
						case "filler2":
							  P_DATA.filler2 = data.ToString();
						break;
						case "floor_method":
						  P_DATA.floor_method = Convert.ToInt32(data);
						break;
						case "sug2_auth":
						  P_DATA.sug2_auth = Convert.ToInt32(data);
						break;
						case "must_cvv":
						  P_DATA.must_cvv = Convert.ToInt32(data);
						break;
						case "must_tz":
						  P_DATA.must_tz = Convert.ToInt32(data);
						break;
						case "recurrent_auth":
						  P_DATA.stnd_ordr_auth = Convert.ToInt32(data);
						break;
						case "credit_auth":
						  P_DATA.credit_auth = Convert.ToInt32(data);
						break;
						case "credit_min_no_pay":
						  P_DATA.credit_min_no_pay = Convert.ToInt32(data);
						break;
						case "credit_max_no_pay":
						  P_DATA.credit_max_no_pay = Convert.ToInt32(data);
						break;
						case "min_amount":
						  P_DATA.min_amount = Convert.ToInt64(data);
						break;
						case "no_pause_over_floor":
						  P_DATA.no_pause_over_floor = Convert.ToInt32(data);
						break;
						case "tip_auth":
						  P_DATA.tip_auth = Convert.ToInt32(data);
						break;
						case "max_no_pay":
						  P_DATA.max_no_pay = Convert.ToInt32(data);
						break;
						case "top_up_auth":
						  P_DATA.top_up_auth = Convert.ToInt32(data);
						break;
						case "keyed_auth":
						  P_DATA.keyed_auth = Convert.ToInt32(data);
						break;
						case "mobile_auth":
						  P_DATA.mobile_auth = Convert.ToInt32(data);
						break;
						case "service_code_587":
						  P_DATA.service_code_587 = Convert.ToInt32(data);
						break;
						case "receipt":
						  P_DATA.receipt = Convert.ToInt32(data);
						break;
						case "min_receipt_sum":
						  P_DATA.min_receipt_sum = Convert.ToInt32(data);
						break;
						case "no_tran_log":
						  P_DATA.no_tran_log = Convert.ToInt32(data);
						break;
						case "must_avs":
						  P_DATA.must_avs = Convert.ToInt32(data);
						break;
						case "filler3":
							  P_DATA.filler3 = data.ToString();
						break;
						case "online_only_brand":
						  P_DATA.online_only_brand = Convert.ToInt32(data);
						break;
						case "top_up_currency":
						  P_DATA.due_date_auth = Convert.ToInt32(data);
						break;
						case "filler4":
							  P_DATA.filler4 = data.ToString();
						break;
					}
				}
				catch(Exception ex)
				{
					PRUtility.Helper.WriteLog(ex.Message);
				}
			}
		}
	}
}
