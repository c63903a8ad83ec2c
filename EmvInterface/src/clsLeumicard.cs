/*
 * Runs the card-type, card-name and club-limit checks for one credit company, using vector 31
 * keyed by brand and card type, vector 34 for card names and param 3.6.3 for club numbers. check
 * calls setCardType, then setCardName, and then checkClubLimit only when the examination is not
 * stopped and the spType from vector 31 is a club type. Results and failures are written into the
 * shared _shareD object, with bStopExamine halting later steps, and logged to logXmlObj when
 * present.
 */
using System;
using ModelData;
using Model;
using BLL;

namespace EmvInterface
{
	internal class clsLeumicard : clsCreditCompany
	{
		/// <summary>
		/// Vector 31 lookup built once per instance; its status and manpikD after isExist are read
		/// by setCardType and check.
		/// </summary>
		private DAL.Vector_5_31Ex v31;

		public clsLeumicard(clsInput inputObj, DAL.clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
			: base(inputObj, shareObj, doorStepEx, path)
		{
			v31 = new DAL.Vector_5_31Ex(shareObj, manpikD, cPath.vector);
		}

		protected override void setCardType()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Leumicard_EXAMINE_5_4");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardType"));
				}
				_shareD.ashtsiCode = Ashtsi.banker;	// הבנקאי
				// The search key is the pair of brand code and card type, so the same card type
				// can match differently per brand.
				v31.isExist(brand.code, cardType);

				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag("Start search in vector 31", "CardType = " + cardType.ToString(
						) + " Brand = " + brand.code.ToString());
				}
				if (v31.status.Equals(ErrorGlobal.Success))
				{
				}
				else if (v31.status.Equals(ErrorGlobal.vector31RepNot32767) || v31.status.Equals(ErrorGlobal.vector31RepKeyMismatchOrOutOfLimitOrEmpty))
				{
					if (logXmlObj != null)
					{
						logXmlObj.addInformationTag(clsDescription.getTagStatus(v31.status, "31", "Leumicard_setCardType").tagValue, "", (int)enLogType.v);
					}
					setCreditCompanyRequestParameter(CreditCompanyRequestCode.negativeNoPin);
				}
				else
				{
					if (logXmlObj != null)
					{
						logXmlObj.addChild2Tag(clsDescription.getTagStatus(v31.status, "v31 - " + v31.sException.Trim(), "Leumicard_setCardType"));
					}
				}
				if (!v31.status.Equals(ErrorGlobal.Success))
				{
					_shareD.bStopExamine = true;
				}
			}
			catch (Exception e)
			{
				_shareD.status = ErrorGlobal.BllException;
				_shareD.ashStatus = ErrorGlobal.BllException;
				_shareD.bStopExamine = true;
				_shareD.sException = e.Message;
				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Leumicard_setCardType"));
				}
			}
			#endregion
		}

		public override void check()
		{
			#region try
			try
			{
				setCardType();
				setCardName();
				// setCardName has already run at this point whether or not the examination was
				// stopped.
				if (_shareD.bStopExamine)
				{
				}
				else
				{
					manpikD = v31.manpikD;
					int iSpType = (int)manpikD.spType;
					// Only spType 70 to 79 reaches the club check: 75 / 10 = 7, while 7 fails the
					// > 9 test.
					if (iSpType > 9)
						if ((iSpType / 10) == 7)   // חיוב מועדון
							checkClubLimit();
				}
			}
			catch (Exception e)
			{
				_shareD.status = ErrorGlobal.BllException;
				_shareD.ashStatus = ErrorGlobal.BllException;
				_shareD.bStopExamine = true;
				_shareD.sException = e.Message;
				if (logXmlObj != null)
				{
					logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Leumicard_check"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Searches param 3.6.3 for the club number and records approved or off-line out of limit
		/// under Ashtvr.checkClubLimit. It also replaces the stage code with clubLimit.
		/// </summary>
		protected override void checkClubLimit()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Leumicard_EXAMINE_5_4_7_3");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkClubLimit"));
				}
				int iClubNumber;
				int iAshcvrCode = (int)Ashcvr.approved;	// מאושר
				// Email deals use the entered clubNumber, with -1 when it cannot be parsed. Other
				// deals use the card number's first six digits, so 4580123456789012 gives 458012.
				// A card number shorter than six characters or non-numeric throws and is handled
				// by the outer catch, which stops the examination.
				if (_shareD.dealType.Equals(DealType.email))
				{
					try
					{
						iClubNumber = System.Convert.ToInt32(inputObj.clubNumber);
					}
					catch (Exception)
					{
						iClubNumber = -1;
					}
				}
				else
					iClubNumber = System.Convert.ToInt32(inputObj.pan.cardNumber.Substring(0, 6));

				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag("Start search in param 3.6.3", "clubNumber = " + iClubNumber);
				}
				DAL.Param_3_6_3Ex v363 = new DAL.Param_3_6_3Ex(_shareD, cPath.parm);
				v363.isExist(iClubNumber);
				if (!v363.status.Equals(ErrorGlobal.Success))
				{
					if (logXmlObj != null)
					{
						logXmlObj.addInformationTag(clsDescription.getTagStatus(v363.status, "3_6_3", "Leumicard_checkClubLimit").tagValue, "", (int)enLogType.v);
					}
					setCreditCompanyRequestParameter(CreditCompanyRequestCode.outOfClubLimit);
					iAshcvrCode = (int)Ashcvr.offLineClubNumberOutOfLimit;	// מחוץ לתחום
				}

				_shareD.ashtvrCode(Ashtvr.checkClubLimit, iAshcvrCode);
				_shareD.ashtsiCode = Ashtsi.clubLimit;
			}
			catch (Exception e)
			{
				_shareD.status = ErrorGlobal.BllException;
				_shareD.ashStatus = ErrorGlobal.BllException;
				_shareD.bStopExamine = true;
				_shareD.sException = e.Message;
				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Leumicard_checkClubLimit"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Resolves cardName.code to a name through vector 34, where the code is a 1-based index
		/// into repetitions. Any lookup error, a zero code or an empty name ends in
		/// requestCardName.
		/// </summary>
		protected override void setCardName()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Leumicard_EXAMINE_6");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardName"));
				}
				ErrorGlobal eErr = ErrorGlobal.Success;
				string sExceptionFromBLL = "";

				if (cardName.code > 0)
				{
					if (logXmlObj != null)
					{
						logXmlObj.addChild2Tag("Start search in vector 34", "CardNameEntry = " + cardName.code.ToString());
					}
					Vector_5_34 v534 = new Vector_5_34();
					VectorInfo_5_34 vicard = v534.GetVector_5_34(ref sExceptionFromBLL, cPath.vector);
					// Checks run in order: missing file, code beyond no_entries, then a
					// repetitions array whose length disagrees with no_entries. Only when all pass
					// is the array indexed.
					if (vicard == null)
						eErr = ErrorGlobal.vector31FileEmptyOrFault;
					else if (cardName.code > vicard.no_entries)
						eErr = ErrorGlobal.vecEmptyOrFaultV34;
					else if (vicard.repetitions.Length != vicard.no_entries)
						eErr = ErrorGlobal.v34FileContentProblemWithBlc;
					else
					{
						// The code is 1-based: code 1 reads repetitions[0].
						cardName.name = vicard.repetitions[cardName.code - 1].Trim();
						if (logXmlObj != null)
						{
							logXmlObj.addChild2Tag("Init OK", "Card Name=" + cardName.name);
						}
					}
				}
				if (!eErr.Equals(ErrorGlobal.Success))
				{
					if (logXmlObj != null)
					{
						logXmlObj.addInformationTag(clsDescription.getTagStatus(eErr, "34 " + sExceptionFromBLL.Trim(), "Leumicard_setCardName").tagValue, "", (int)enLogType.v);
					}
				}
				if (!eErr.Equals(ErrorGlobal.Success) || cardName.code == 0|| cardName.name.Equals(""))
				{
					requestCardName();
				}
			}
			catch (Exception e)
			{
				_shareD.status = ErrorGlobal.BllException;
				_shareD.ashStatus = ErrorGlobal.BllException;
				_shareD.bStopExamine = true;
				_shareD.sException = e.Message;
				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.status, e.Message, "Leumicard_setCardName"));
				}
			}
			#endregion
		}
	}
}
