/*
 * Loads and saves a DownloadInfo_1802 record in a text file and converts it to and from a string,
 * using the layout type from DALFactory.DataAccess and StructSerializer's GenericData. FILE_PATH
 * starts from the Download1802 setting. GetDownload_1802 and WriteToDownload_1802 rewrite it, from
 * FP through GetFilePath or by resolving against WD, so later calls without FP reuse it. Every
 * record returned carries a newly constructed HeaderDownloadInfo. Saving reads the stored record
 * first and writes only when none exists or the comparison allows it.
 */
using IDAL;
using Model;
using PRUtility;
using StructSerializer;
using System;
using System.Configuration;
using System.IO;

namespace FileReadWriterDAL
{
	class Download_1802 : IDownload_1802
	{
		private string FILE_PATH;
		private string WD;
		public int INDEX_POSITION { get; set; }
		public Download_1802()
		{
			INDEX_POSITION = -1;
			try
			{
				FILE_PATH = (string.IsNullOrEmpty(ConfigurationManager.AppSettings["Download1802"])) ?
					"1802.txt" : ConfigurationManager.AppSettings["Download1802"];
			}
			catch { FILE_PATH = @"1802.txt"; }
            try
            {
                WD = ConfigurationManager.AppSettings["WorkingDirectory"];
            }
            catch
            {
                WD = null;
            }
		}
		public DownloadInfo_1802 GetDownload_1802(out string Err, string FP = null)
		{
			Err = "";
			// FP is tested only for null, so an empty FP reaches GetFilePath, which leaves
			// FILE_PATH unchanged and unresolved.
			if(FP != null)
			{
				try
				{
					GetFilePath(FP, out Err);
				}
				catch(Exception e)
				{
					// Clearing FILE_PATH makes the check below return null, and its message
					// replaces e.Message.
					Err = e.Message;
					FILE_PATH = null;
				}
			}
			else
			{
				FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
			}
			if(string.IsNullOrEmpty(FILE_PATH))
			{
				Err = "ERROR: Path to File not found...";
				return null;
			}
			HeaderDownloadInfo h = new HeaderDownloadInfo();
			GenericData gd = new GenericData();
			Type gT = null;
			System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDownload_1802(ref gT);
			if(string.IsNullOrEmpty(FILE_PATH) || gT == null) return null;
			// Unlike the Data loader, this never creates the file; a missing or unreadable file
			// gives null with Err from GET_OBJECT.
			DownloadInfo_1802 d = gd.GET_OBJECT<DownloadInfo_1802>(gT, FILE_PATH, out Err);
			if(d != null && h != null)
			{
				// Any header produced by the parse is replaced by the new one.
				d.header = h;
				return d;
			}
			else return null;
		}
		public bool WriteToDownload_1802(DownloadInfo_1802 D1802, string FP = null)
		{
			string Err = "";
			try
			{
				if(FP != null)
				{
					try
					{
						GetFilePath(FP, out Err);
					}
					catch { throw; }
				}
				else
				{
					FILE_PATH = Helper.GetfullPath(FILE_PATH, WD);
				}

				if(string.IsNullOrEmpty(FILE_PATH))
				{
					throw new ApplicationException("ERROR: Path to File not found...");
				}

				// Called with the same FP, so it reads the file that is written.
				DownloadInfo_1802 d1 = GetDownload_1802(out Err, FP);
				// Writes when nothing was read and Err is blank or accepted by
				// Helper.IsFileNotExist, or when the stored record compares greater than D1802. A
				// null record with any other Err makes CompareTo throw, so the catch returns
				// false.
				if((d1 == null && Helper.IsFileNotExist(Err)) || (d1 == null && string.IsNullOrWhiteSpace(Err)) || d1.CompareTo(D1802) > 0)
				{
					Type gT = null;
					System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDownload_1802(ref gT);
					GenericData gd = new GenericData();
					// With no layout type, nothing is written and true is returned.
					if(gT != null && !string.IsNullOrEmpty(FILE_PATH))
					{
						return gd.WriteToGenericObject(D1802, gT, FILE_PATH, "N");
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
		/// Same path selection as in Data, including the Data.txt fallback when FP is a directory
		/// and FILE_PATH has no file name.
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
		/// <summary>
		/// IS_TANDEM is passed to GET_OBJECT_DATA unchanged. On an exception the message is logged
		/// and dPUN is returned, which is null when the parse itself threw.
		/// </summary>
		public DownloadInfo_1802 GetObject(string DATA, bool IS_TANDEM = false)
		{
			if(string.IsNullOrWhiteSpace(DATA)) return null;
			HeaderDownloadInfo h = new HeaderDownloadInfo();
			GenericData gt = new GenericData();
			Type gT = null;
			DownloadInfo_1802 dPUN = null;
			System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDownload_1802(ref gT);
			if(gT == null) return null;
			try
			{
				dPUN = gt.GET_OBJECT_DATA<DownloadInfo_1802>(gT, DATA.ToCharArray(), IS_TANDEM);
				if(dPUN != null && h != null)
				{
					dPUN.header = h;
					return dPUN;
				}
				else return null;
			}
			catch(Exception ex)
			{
				Helper.WriteLog(ex.Message);
				return dPUN;
			}

		}
		/// <summary>
		/// Uses the N format as the file does; null when the layout type is missing or serializing
		/// throws.
		/// </summary>
		public string GetDataFromObject(DownloadInfo_1802 d)
		{
			try
			{
				Type gT = null;
				System.Reflection.Assembly A = DALFactory.DataAccess.GetAssemblyTypeDownload_1802(ref gT);
				GenericData gd = new GenericData();
				if(gT != null)
				{
					return gd.GetFromoGenericObject(d, gT, "N");
				}
				return null;
			}
			catch(Exception ex)
			{
				Helper.WriteLog(ex.Message);
				return null;
			}
		}
	}
}
