/*
 * Holds a terminal's name, version and error text plus three 12-element string arrays; the
 * constructor sets every string and every array slot to an empty string, so readers never find
 * null there.
 */
namespace CnpInterface
{
	public class clsSolekDetails
	{
		public clsSolekDetails()
		{
			TermName	 = "";
			TermVersion  = "";
			sError		 = "";
			TermSapakNum = new string[12];
			for (int iIndex=0; iIndex<12; iIndex++)
			{
				TermSapakNum[iIndex] = "";
			}
			TermSapakTel = new string[12];
			for (int iIndex=0; iIndex<12; iIndex++)
			{
				TermSapakTel[iIndex] = "";
			}
			TermSapakName = new string[12];
			for (int iIndex=0; iIndex<12; iIndex++)
			{
				TermSapakName[iIndex] = "";
			}
		}

		public string TermName
		{
			get;
			set;
		}

		public string TermVersion
		{
			get;
			set;
		}
		
		public string sError
		{
			get;
			set;
		}

		public string[] TermSapakNum
		{
			get;
			set;
		}

		public string[] TermSapakTel
		{
			get;
			set;
		}

		public string[] TermSapakName
		{
			get;
			set;
		}
	}
}
