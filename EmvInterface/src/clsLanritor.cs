/*
 * Runs the card-type, card-name and club-limit checks for one credit company by looking up the
 * card type in vector 1, the card name in vector 4 and, for club charges, the club number in param
 * 3.6.1. check drives the flow: setCardType fills cardName.code and the v1 lookup state,
 * setCardName turns that code into a name, and checkClubLimit runs only when the examination was
 * not stopped and the spType found in v1 is a club type. Every step writes its outcome into the
 * shared _shareD object, raising bStopExamine to halt later steps, and logs to logXmlObj when a
 * log is present.
 */
using System;
using ModelData;
using Model;

namespace EmvInterface
{
	internal class clsLanritor : clsCreditCompany
	{
		/// <summary>
		/// Vector 1 lookup, reused by every search; after each isExist call its status, manpikD,
		/// info and iEntry describe the latest search, which check and setCardType read.
		/// </summary>
		private DAL.Vector_5_1Ex v1;

		public clsLanritor(clsInput inputObj, DAL.clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
			: base(inputObj, shareObj, doorStepEx, path)
		{
			v1 = new DAL.Vector_5_1Ex(shareObj, path.vector);
		}

		protected override void setCardType()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Lanritor_EXAMINE_5_4");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardType"));
				}
				// Marks the banker as the current stage; checkClubLimit later replaces it with
				// clubLimit if it runs.
				_shareD.ashtsiCode = Ashtsi.banker;
				searchVector1();
				// A failed first search stops the examination, but the retry below can clear that
				// flag again.
				if (!v1.status.Equals(ErrorGlobal.Success))
					_shareD.bStopExamine = true;
				// For usageType 4 without an absolute spType, the card type is replaced with 198
				// and searched again. A success on that retry resumes the examination even though
				// the first search failed.
				if (inputObj.pan.usageType.Equals(4))
				{
					if (!v1.manpikD.spType.Equals(SpType.absolute))			//ואם יש אבסולוטי צריך להשאיר אותו ולכן יהיה תקף
					{
						cardType = 198;
						searchVector1();
						if (v1.status.Equals(ErrorGlobal.Success))
							_shareD.bStopExamine = false;
					}
				}
				// cardName.code is set only from a successful search, using the matching entry's
				// name_entry; otherwise it keeps whatever value it already had, and setCardName
				// acts on that.
				if (v1.status.Equals(ErrorGlobal.Success))
					cardName.code = v1.info.repeat[v1.iEntry].name_entry;
			}
			catch (Exception e)
			{
				_shareD.status = ErrorGlobal.BllException;
				_shareD.ashStatus = ErrorGlobal.BllException;
				_shareD.bStopExamine = true;
				_shareD.sException = e.Message;
				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Lanritor_setCardType"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Searches vector 1 for the current cardType and leaves the result in v1.status. Key or id
		/// out-of-limit/empty results ask the credit company for a negative no-PIN request. Any
		/// other failure is only logged, and setCardType decides whether to stop.
		/// </summary>
		private void searchVector1()
		{
			#region try
			try
			{
				// Runs before the log line so that each status branch below reads this search's
				// result.
				v1.isExist(cardType);
				if (logXmlObj != null)
				{
					logXmlObj.addChild2Tag("Start search in vector 1", "CardType = " + cardType.ToString());
				}
				if (v1.status.Equals(ErrorGlobal.Success))
				{
				}
				else if (v1.status.Equals(ErrorGlobal.vectorRepKeyOutOfLimitOrEmpty) || v1.status.Equals(ErrorGlobal.vectorIdOutOfLimitOrEmpty))
				{
					if (logXmlObj != null)
					{
						logXmlObj.addInformationTag(clsDescription.getTagStatus(v1.status, "1", "Lanritor_setCardType").tagValue, "", (int)enLogType.v);
					}
					setCreditCompanyRequestParameter(CreditCompanyRequestCode.negativeNoPin);
				}
				else
				{
					if (logXmlObj != null)
					{
						logXmlObj.addChild2Tag(clsDescription.getTagStatus(v1.status, "v1 - " + v1.sException.Trim(), "Lanritor_setCardType"));
					}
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
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Lanritor_searchVector1"));
				}
			}
			#endregion
		}

		/// <summary>
		/// setCardName runs even when setCardType stopped the examination, so a name can still be
		/// resolved or requested. Only the club check depends on bStopExamine.
		/// </summary>
		public override void check()
		{
			#region try
			try
			{
				setCardType();
				setCardName();

				if (_shareD.bStopExamine)
				{
				}
				else
				{
					// Takes manpikD from the latest v1 search, which may be the retry with card
					// type 198.
					manpikD = v1.manpikD;
					int iSpType = (int)manpikD.spType;
					// Only spType values 70 to 79 reach the club check: 73 gives 73/10 = 7. A
					// single digit such as 7 fails the > 9 test, and 170 gives 17.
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
					logXmlObj.addChild1Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Lanritor_check"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Looks up the club number in param 3.6.1 and records the result under
		/// Ashtvr.checkClubLimit. The code is approved, or off-line out of limit when the lookup
		/// fails, in which case an outOfClubLimit request is also set.
		/// </summary>
		protected override void checkClubLimit()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Lanritor_EXAMINE_5_4_7_3");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("checkClubLimit"));
				}
				int iClubNumber;
				int iAshcvrCode = (int)Ashcvr.approved;	// מאושר
				// Only for brand 0 outside an email deal is the club number taken from the card's
				// discretionary data. Every other case parses the entered clubNumber.
				if ((brand.code.Equals(0)) && (!_shareD.dealType.Equals(DealType.email)))// Only liromi
					iClubNumber = inputObj.pan.discretionaryData;
				else
				{
					try
					{
						iClubNumber = System.Convert.ToInt32(inputObj.clubNumber);
					}
					catch (Exception)
					{
						// -1 marks a club number that could not be parsed. It is logged as not
						// entered but still passed to the lookup below.
						iClubNumber = -1;
					}
				}
				if (logXmlObj != null)
				{
					if (iClubNumber == -1)
						logXmlObj.addInformationTag("לא הוזן תחום מועדון", "", (int)enLogType.v);
					else
						logXmlObj.addChild2Tag("Start search in param 3.6.1", "clubNumber = " + iClubNumber);
				}
				DAL.Param_3_6_1Ex v361 = new DAL.Param_3_6_1Ex(_shareD, cPath.parm);
				v361.isExist(iClubNumber);
				if (!v361.status.Equals(ErrorGlobal.Success))
				{
					if (logXmlObj != null)
					{
						logXmlObj.addInformationTag(clsDescription.getTagStatus(v361.status, "3_6_1", "Lanritor_checkClubLimit").tagValue, "", (int)enLogType.v);
					}
					setCreditCompanyRequestParameter(CreditCompanyRequestCode.outOfClubLimit);
					iAshcvrCode = (int)Ashcvr.offLineClubNumberOutOfLimit;	// מחוץ לתחום
				}

				// Both results are recorded even when the lookup failed, so the stage always ends
				// as clubLimit.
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
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Lanritor_checkClubLimit"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Resolves cardName.code to a name through vector 4, where the code is a 1-based index
		/// into card_name. Any lookup error, a zero code or an empty name ends in requestCardName.
		/// </summary>
		protected override void setCardName()
		{
			#region try
			try
			{
				if (logXmlObj != null)
				{
					logXmlObj.startChildTag("Lanritor_EXAMINE_6");
					logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("setCardName"));
				}
				ErrorGlobal eErr = ErrorGlobal.Success;
				string sExceptionFromBLL = "";
				// A code of zero or below skips the lookup, leaving eErr at Success.
				if (cardName.code > 0)
				{
					if (logXmlObj != null)
					{
						logXmlObj.addChild2Tag("Start search in vector 4", "CardNameEntry = " + cardName.code.ToString());
					}
					BLL.Vector4 v4 = new BLL.Vector4();
					VectorInfo_5_4 v5_4 = v4.GetVector_5_4(ref sExceptionFromBLL, cPath.vector);
					// Checks run in order: missing file, code beyond no_entries, then a card_name
					// array whose length disagrees with no_entries. Only when all pass is the
					// array indexed.
					if (v5_4 == null)
						eErr = ErrorGlobal.vector4FileEmptyOrFault;
					else if (cardName.code > v5_4.no_entries)
						eErr = ErrorGlobal.badCreditCompanyCard;
					else if (v5_4.card_name.Length != v5_4.no_entries)
						eErr = ErrorGlobal.vFileContentProblemWithBlc;
					else
					{
						// The code is 1-based, so code 3 reads card_name[2].
						cardName.name = v5_4.card_name[cardName.code - 1].Trim();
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
						logXmlObj.addInformationTag(clsDescription.getTagStatus(eErr, "4 " + sExceptionFromBLL.Trim(), "Lanritor_setCardName").tagValue, "", (int)enLogType.v);
					}
				}
				if (!eErr.Equals(ErrorGlobal.Success) || cardName.code == 0 || cardName.name.Equals(""))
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
					logXmlObj.addChild2Tag(clsDescription.getTagStatus(_shareD.ashStatus, e.Message, "Lanritor_setCardName"));
				}
			}
			#endregion
		}
	}
}
