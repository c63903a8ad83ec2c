/*
 * Loads and saves a single DataInfo record kept in a text file, and converts DataInfo to and from
 * a string. Each operation gets the layout type from DALFactory.DataAccess and passes it, with the
 * object or text, to StructSerializer's GenericData, which does the reading and writing. FILE_PATH
 * is seeded from configuration and rewritten by GetDataInfo and WriteChangesToDataInfo, either
 * from FP through GetFilePath or by resolving against WD. A path passed once therefore stays in
 * effect for later calls made without one.
 */
using IDAL;
using ModelInsideData;
using PRUtility;
using StructSerializer;
using System;
using System.Configuration;
using System.IO;

namespace FileReadWriterDAL
{
	public class Data : IData
	{
		/// <summary>
		/// Read by WriteToDataInfo exactly as the last GetDataInfo or WriteChangesToDataInfo call
		/// left it.
		/// </summary>
		private string FILE_PATH;
		/// <summary>
		/// Null when reading configuration throws; handed to Helper.GetfullPath whenever no FP is
		/// given.
		/// </summary>
		private string WD;

		public Data()
		{
			try
			{
				// A missing or empty DATA setting falls back to Data.txt, as does any exception
				// while reading configuration.
				FILE_PATH = (string.IsNullOrEmpty(ConfigurationManager.AppSettings["DATA"])) ?
					"Data.txt" : ConfigurationManager.AppSettings["DATA"];
			}
			catch { FILE_PATH = @"Data.txt"; }
			if(string.IsNullOrEmpty(FILE_PATH))
			{
				string wd; try { wd = ConfigurationManager.AppSettings["WorkingDirectory"]; if(wd == null) wd = ""; } catch { wd = ""; }
				if(!string.IsNullOrEmpty(wd) && (wd.Substring(wd.Length - 1, 1) != @"\")) wd += @"\";
				FILE_PATH = wd + @"DATA.txt";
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
		/// Returns null with Err set when the path is empty or no layout type is found; a failed
		/// read returns null with Err from GET_OBJECT.
		/// </summary>
		public DataInfo GetDataInfo(out string Err, string FP = null)
		{
			Err = "";
			if(!string.IsNullOrEmpty(FP))
			{
				GetFilePath(FP, out Err);
			}
			else
			{
				FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
			}
			GenericData gd = new GenericData();
			Type gT = null;
			System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDataInfo(ref gT);
			if(string.IsNullOrEmpty(FILE_PATH) || gT == null)
			{
				Err = "File path of file DATA is NULL or empty...";
				return null;
			}
			else
			{
				DataInfo d = null;
				bool isFirstTime = true;
				bool goAgain = false;
				// Runs at most twice: a null first read deletes the file, and the second pass
				// recreates it with a default DataInfo and reads again. If Delete throws, the loop
				// ends and null is returned.
				do
				{
					goAgain = false;
					try
					{
						if(!(File.Exists(FILE_PATH)))
						{
							// The empty file is filled with a default DataInfo, so the read below
							// has a record to parse.
							FileInfo f = new FileInfo(FILE_PATH);
							FileStream fs = f.Create();
							fs.Close();
							d = new DataInfo();
							WriteToDataInfo(d);
						}
						d = gd.GET_OBJECT<DataInfo>(gT, FILE_PATH, out Err);
					}
					catch(Exception ex)
					{
						Helper.WriteLog(ex.Message);
					}
					if(d == null && isFirstTime)
					{
						try
						{
							Helper.WriteLog("Delete wrong DATA.txt file");
							File.Delete(FILE_PATH);
							goAgain = true;
						}
						catch { }
					}
					isFirstTime = false;
				} while(goAgain);
				return d;
			}
		}
		/// <summary>
		/// Existing files and paths that do not exist or whose attributes can't be read are used as
		/// is. An existing directory keeps the current file name, so FP exports with FILE_PATH
		/// Data.txt gives Path.Combine("exports", "Data.txt"). If there is no current file name,
		/// Data.txt is used.
		/// </summary>
		private void GetFilePath(string FP, out string Err)
		{
			Err = "";
			if(!string.IsNullOrEmpty(FP))
			{
				System.IO.FileAttributes? fp = null;
				try { fp = File.GetAttributes(FP); } catch { fp = null; }
				if(!fp.HasValue || (((fp & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
					&& !(string.IsNullOrEmpty(Path.GetFileName(FP)))))
				{
					FILE_PATH = FP;
				}
				else if((fp & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory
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
		public bool WriteChangesToDataInfo(DataInfo d, out string Err, string FP = null)
		{
			Err = "";
			try
			{
				if(!string.IsNullOrEmpty(FP))
				{
					GetFilePath(FP, out Err);
				}
				else
				{
					FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
				}

				if(string.IsNullOrEmpty(FILE_PATH))
				{
					Err += " Path to file is NULL or Empty ";
					return false;
				}
				// GetDataInfo creates the file with a default record if it is missing; a null
				// result makes CompareTo throw, so the catch returns false.
				DataInfo d1 = GetDataInfo(out Err, FILE_PATH);
				// Writes only when the stored record compares greater than d; otherwise, or when
				// no layout type is found, nothing is written and true is returned.
				if(d1.CompareTo(d) > 0)
				{
					Type gT = null;
					System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDataInfo(ref gT);
					GenericData gd = new GenericData();
					if(gT != null && !string.IsNullOrEmpty(FILE_PATH))
					{
						return gd.WriteToGenericObject(d, gT, FILE_PATH, "N");
					}
				}
			}
			catch(Exception ex)
			{
				Helper.WriteLog(ex.Message);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Uses FILE_PATH without resolving it; returns true without writing when the layout type
		/// or path is missing.
		/// </summary>
		private bool WriteToDataInfo(DataInfo DI)
		{
			try
			{
				Type gT = null;
				System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDataInfo(ref gT);
				GenericData gd = new GenericData();
				if(gT != null && !string.IsNullOrEmpty(FILE_PATH))
				{
					return gd.WriteToGenericObject(DI, gT, FILE_PATH, "N");
				}
			}
			catch(Exception ex)
			{
				PRUtility.Helper.WriteLog(ex.Message);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns null for blank input, a missing layout type, or a parse exception, which is
		/// logged.
		/// </summary>
		public DataInfo GetObject(string DATA)
		{
			if(string.IsNullOrWhiteSpace(DATA)) return null;
			GenericData gt = new GenericData();
			Type gT = null;
			DataInfo dPUN = null;
			System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDataInfo(ref gT);
			if(gT == null) return null;
			try
			{
				dPUN = gt.GET_OBJECT_DATA<DataInfo>(gT, DATA.ToCharArray(), false);
			}
			catch(Exception ex)
			{
				PRUtility.Helper.WriteLog(ex.Message);
			}

			return dPUN;
		}
		/// <summary>
		/// Uses the same N format as the file; null when the layout type is missing or serializing
		/// throws.
		/// </summary>
		public string GetDataFromObject(DataInfo d)
		{
			try
			{
				Type gT = null;
				System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDataInfo(ref gT);
				GenericData gd = new GenericData();
				if(gT != null)
				{
					return gd.GetFromoGenericObject(d, gT, "N");
				}
				return null;
			}
			catch(Exception ex)
			{
				PRUtility.Helper.WriteLog(ex.Message);
				return null;
			}
		}

	}
}
