/*
 * Processes one card authorization step, using state shared through the helper `oClsGlobalF.dal`.
 * It decides whether to log from the start settings and whether the request is simulated. It
 * copies pinpad results into the shared state, checks the caller's credit terms and amount against
 * the values recorded earlier, and applies chip and contactless card decision rules. If the status
 * still reads ContinuePinpad, it either approves offline or calls `authTreatment` and maps the
 * host outcome into ISO field 39 and the pinpad outcome fields. Results travel back through
 * `pinpad` and through `globalObj`, which is replaced by `dal`. The finally block may clear
 * `requestObj` and force a garbage collection.
 */
using System;
using System.Configuration;
using DAL;
using ModelData;
using EmvTran;
using EmvPinpad;
using ModelInsideData;
using PaymentTransactionEngine = TELNOVO.PaymentTransactionEngine;

namespace EmvInterface
{
	public partial class clsRequestTreatment : IInterfaceEmv
	{
        /// <summary>
        /// Returns `shareD.ashStatus` as an int on both the normal and the exception path. `pinpad`
        /// is ref because many of its fields are read and then overwritten as outputs. `globalObj`
        /// is ref because it is replaced by the helper's `dal` just before the normal return.
        /// </summary>
        public int AshAuth(clsInput inputObj,ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            // Created outside the try so that the catch and finally blocks can use it. From here
            // on, most shared state is read and written through `oClsGlobalF.dal`.
            clsGlobalF oClsGlobalF = new clsGlobalF(globalObj, path);
            // Set below when `shortData`, with its zero characters trimmed from both ends, equals
            // "2". While set, all pinpad handling, the `viewTags` call, the card write-back and
            // the forced collection are skipped.
            bool bSimulator = false;
            // Starts true and is cleared for simulator runs, missing start settings or `WriteLog`
            // false. Log calls are guarded by this flag or by a null check on the log object.
            bool bStartToLog = true;
            // Holds only the millisecond part of the start time and is used solely to name the
            // log's parent tag.
            int Milliseconds = 0;
            
            // Declared outside the try so finally can release it. It gathers the ISO fields filled
            // by `UpdateRequestObj`, `authTreatment` and the response-code logic below.
            clsISO oIso = new clsISO();

            try
            {
                //----------------------
                // יצירת אובייקטים
                //---------------------

                Ge oGe = new Ge();

                clsPinPadF oClsPinPadF = null;
                clsManpikD oClsManpikD = new clsManpikD();
                clsCeilDetails oClsCeilDetails = new clsCeilDetails();

                // Cleared first so helper methods write nothing to a log unless one is opened
                // below for this request.
                oClsGlobalF.logXmlObj = null;

                clsLog logXmlObj = null;
                
                //---------------------------------------
                // מעבר על משתנים שבאו מממשק ה - PP
                //---------------------------------------

                PanEntryMode panEntryMode = (PanEntryMode)oGe.getInt32Value(inputObj.panEntryMode);

                // Stays null in simulator mode, because it is only created inside the
                // non-simulator block.
                clsInternalVariable internalVariableObj = null;
                // Passed by ref to `openStartXmLFile`, which may fill it.
                string tag9F27 = "";

                // open xml file end bCiLongTimeWriteLog in file Start.xml
                int tmpTimeOut = 0;
                // The result may be null, and a null result turns logging off for the whole call.
                StartInfo objStartChache = openStartXmLFile(ref tag9F27);

                // check smart card

                if (inputObj.shortData.Trim(new char[] { '0' }).Equals("2"))
                    bSimulator = true;

                // Logging needs a real device, loaded start settings and `WriteLog` set; any one
                // missing disables it.
                if (bSimulator == true || objStartChache == null || objStartChache.WriteLog == false)
                    bStartToLog = false;

                if (bStartToLog == true)
                {
                    // The log is keyed by the working path and the request's time stamp.
                    logXmlObj = new clsLog(path, inputObj.sTimeRequest, true);

                    // Shared with the helper so that its methods write into the same log file as
                    // this method.
                    oClsGlobalF.logXmlObj = logXmlObj;

                    DateTime dtStart = DateTime.Now;
                    Milliseconds = dtStart.Millisecond;
                    // For a start at 12:03:04.250 the parent tag is named "AshAuth_250".
                    logXmlObj.startParent1Tag("AshAuth_" + Milliseconds, "");
                    // Time parts are joined without padding, so 9:05:03.007 is logged as
                    // "9:5:3:7", followed by the software `ManufUse` value.
                    logXmlObj.addChild1Tag("TimeStart", dtStart.Hour + ":" + dtStart.Minute + ":" + dtStart.Second + ":" + dtStart.Millisecond + " version " + oClsGlobalF.softwareObj.ManufUse);
                }

                  // Pinpad data is merged into the shared state only for a real device.
                  if (bSimulator == false)
                  {
                      // An empty pinpad working directory falls back to the one in `path`.
                      if (pinpad.workingDirectory.Trim().Equals(""))
                          pinpad.workingDirectory = path.workingDirectory;
                      // Needed later for `viewTags`; that call sits behind the same simulator
                      // check, so it never runs while this is null.
                      oClsPinPadF = new clsPinPadF(pinpad);

                      // The object is filled from `field55` by `updateInternalVariableObj` only
                      // when `field55` is not blank.
                      internalVariableObj = new clsInternalVariable();

                      // flip to chash pin not check offline 
                      if (pinpad.bIgnorePP == false)
                      {
                          // Copies all of the pinpad's `ashreas` bytes to offset 0 of the shared
                          // buffer. If the destination is shorter than the source, `BlockCopy`
                          // throws and the catch block returns IllegalUsageOfProgram.
                          Buffer.BlockCopy(pinpad.ashreas, 0,
                              oClsGlobalF.dal.shareD.ashreas, 0, pinpad.ashreas.Length);
                      }
                      //---------------------------
                      // update table 57,55,or 59
                      //---------------------------
                      if (pinpad.field55.Trim().Equals("") == false)
                           updateInternalVariableObj(ref pinpad,ref internalVariableObj, "auth", panEntryMode, oGe.getInt32Value(globalObj.outputObj.brand.valueTag));
                      // When the pinpad reports anything other than ContinuePinpad, its status,
                      // `ashStatus` and stop flag override the shared ones. A ContinuePinpad
                      // report leaves the shared state as it is.
                      ModelData.ErrorGlobal ashStatusTemp;
                      ashStatusTemp = pinpad.ashStatus;

                      if (ashStatusTemp.Equals(ErrorGlobal.ContinuePinpad) == false)
                      {
                          oClsGlobalF.dal.shareD.ashStatus = pinpad.ashStatus;
                          oClsGlobalF.dal.shareD.status = pinpad.status;
                          oClsGlobalF.dal.shareD.bStopExamine = pinpad.bStopExamine;
                      }
                  }

                // This instance only serves to call `xmlToObject`; it is replaced by the
                // deserialized object on the next line.
                clsExistR clsExistRObj = new clsExistR();

                // `ppStatus` is round-tripped through XML: it is deserialized, `bAshAuth` is set
                // to "1", and it is serialized back. That records that this step ran, and
                // `UpdateRequestObj` later receives the updated `ppStatus`.
                clsExistRObj = clsExistRObj.xmlToObject(oClsGlobalF.dal.shareD.ppStatus, typeof(clsExistR)) as clsExistR;
                clsExistRObj.bAshAuth = "1";

                oClsGlobalF.dal.shareD.ppStatus = clsExistRObj.getXmlFromObject(clsExistRObj);

                // Credit terms are checked only for integrated cards, where both the request and
                // the pinpad may carry a credit type.
                if (globalObj.outputObj.integrated.valueTag.Equals("1") == true)
                {
                    if (bStartToLog == true)
                        logXmlObj.startChildTag("Integrated card");    

                    // The credit type sent in this request is compared below with the one recorded
                    // earlier in `globalObj.outputObj`.
                    CreditTerms integratedReqCreditTermsObj = (CreditTerms)oGe.getInt32Value(inputObj.creditTerms);

				    // Keeps only the leading part of a two-digit result by one integer division.
				    // For example 23 becomes 2 and 8 stays 8, while 105 becomes 10, because the
				    // division runs only once.
				    if (pinpad.result > 9)
                    {
                        pinpad.result = pinpad.result / 10;
                    }
				
                    
                    // The reduced pinpad result is read as a credit type for the same comparison
                    // as the request's value.
                    CreditTerms pinpadCreditTermsObj = (CreditTerms)pinpad.result;


                    // This branch is taken when the request's or the pinpad's credit type differs
                    // from the recorded one and that differing value is installments or immediate
                    // charge.
                    if ((integratedReqCreditTermsObj.Equals((CreditTerms)oGe.getInt32Value(globalObj.outputObj.creditTerms.valueTag)) == false &&
                        (integratedReqCreditTermsObj.Equals(CreditTerms.installments) == true ||
                         integratedReqCreditTermsObj.Equals(CreditTerms.immediateCharge) == true)) ||
                        (pinpadCreditTermsObj.Equals((CreditTerms)oGe.getInt32Value(globalObj.outputObj.creditTerms.valueTag)) == false
                         && (pinpadCreditTermsObj.Equals(CreditTerms.installments) == true ||
                             pinpadCreditTermsObj.Equals(CreditTerms.immediateCharge) == true)))

                    {
                        // update the credit terms description
                        if (integratedReqCreditTermsObj.Equals((CreditTerms)oGe.getInt32Value(globalObj.outputObj.creditTerms.valueTag)) == false)
                        {
                            // The request's value wins when it differs from the recorded one;
                            // otherwise the reduced pinpad result is stored as text.
                            oClsGlobalF.dal.outputObj.creditTerms.valueTag = inputObj.creditTerms;
                        }
                        else
                            oClsGlobalF.dal.outputObj.creditTerms.valueTag = pinpad.result.ToString();

                        // update ashstatus 
                        if (((CreditTerms)oGe.getInt32Value(oClsGlobalF.dal.outputObj.creditTerms.valueTag)).Equals(CreditTerms.immediateCharge) == true)
                        {
                            // Immediate charge replaces the whole reason value with manPik, so the
                            // host-query decision later (`isAshReasonEmpty`) sees a reason and
                            // goes to `authTreatment`.
                            oClsGlobalF.dal.shareD.ashReason = AshReason.manPik;
                            if (logXmlObj != null) logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.manPik));
                            

                            // The shared `upperOfflineDebitFloor` flag, stored as "1", selects
                            // which server-off demand is recorded for this immediate-charge case.
                            if (oClsGlobalF.dal.shareD.upperOfflineDebitFloor.Equals("1"))
                            {
                                //פעולה מחוץ לתנאים - בקשת שאילתא מהאשראי
                                oClsGlobalF.dal.shareD.serverOffDemand = ServerOffMsg.upperOfflineDebitFloor;
                                if (bStartToLog == true)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.upperOfflineDebitFloor, "1_5_5_8"));
                                    logXmlObj.addChild2Tag("EXAMINE_8_5_5_1", "מעל תקרת חיוב מיידי בעת תקלת תקשורת");
                                }
                            }
                            else
                            {
                                //מעל תקרת חיוב מיידי - חיוב מיידי 
                                oClsGlobalF.dal.shareD.serverOffDemand = ServerOffMsg.manPik_8_5_5_1;
                                if (bStartToLog == true)
                                {
                                    logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.manPik_8_5_5_1, "8_5_5_1"));
                                }
                            }
                        }
                        else
                        {
                            // For installments only the manPik bit is cleared, so other reasons
                            // already set still force a host query.
                            oClsGlobalF.dal.shareD.ashReasonBitOff(AshReason.manPik);
                            if (bStartToLog == true)
                                logXmlObj.addInformationTag("כיבוי יציאת לשאילתא בגין סוג אשראי", "", 2);
                        
                            // Once no reason bit remains, random selection is switched off on the
                            // pinpad. Later checks read that flag, and with it cleared they no
                            // longer see a random-selection request from the card.
                            if (oClsGlobalF.dal.shareD.isAshReasonEmpty())
                            {
                                pinpad.bRandomSelection = false;
                            }

                        }
                    }
                    else if (
                    integratedReqCreditTermsObj.Equals(CreditTerms.immediateCharge) == false && 
                    integratedReqCreditTermsObj.Equals(CreditTerms.installments) == false &&
                    pinpadCreditTermsObj.Equals(CreditTerms.immediateCharge) == false &&
                    pinpadCreditTermsObj.Equals(CreditTerms.installments) == false &&
                    (integratedReqCreditTermsObj.Equals((CreditTerms)oGe.getInt32Value(globalObj.outputObj.creditTerms.valueTag)) == false ||
                     pinpadCreditTermsObj.Equals((CreditTerms)oGe.getInt32Value(globalObj.outputObj.creditTerms.valueTag)) == false))


                    {
                        // Neither side asked for installments or immediate charge, yet one credit
                        // type differs from the recorded one. This is treated as a change made at
                        // the terminal, and further examination is stopped.
                        oClsGlobalF.dal.shareD.status = ErrorGlobal.ManipulationAttemptInTheTerminal;
                        oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.ChangedSecondaryTag;
                        oClsGlobalF.dal.shareD.bStopExamine = true;
                        if (bStartToLog == true)
                        {
                            logXmlObj.addChild2Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "AshAuth"));
                            // Logs the recorded credit type next to the one this request sent.
                            logXmlObj.addInformationTag("The credit was change by client , the original credit = " + oClsGlobalF.dal.outputObj.creditTerms.valueTag +
                                " ,the new credit = " + inputObj.creditTerms, "", 1);
                        }
                    }
                    else if (bStartToLog == true)
                        logXmlObj.addInformationTag("לא בוצע שינוי בסוג האשראי", "", 2);
                }

                //--------------------------
                // בדיקת פתרון עסקה בספר שיק
                //--------------------------

                if (bSimulator == false)
                {
                    // Card decision rules apply only to chip and contactless entry, and only when
                    // the pinpad is not set to be ignored.
                    if (panEntryMode.Equals(PanEntryMode.chip) == true ||
                        panEntryMode.Equals(PanEntryMode.contactLess) == true)
                    {
                        // flip to  chash pin not check offline 
                        if (pinpad.bIgnorePP == false)
                        {


                            // Contactless with the fL reason bit set: if the card neither asked
                            // for the host nor reported an ok reason and `manpik` is "0", the
                            // transaction is stopped with the block status from `GetBlockStatus`.
                            if (panEntryMode.Equals(PanEntryMode.contactLess) == true &&
                                globalObj.shareD.ashReasonBitOn(AshReason.fL) == true)
                            {
                                if (pinpad.statusCode != PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired && 
                                    pinpad.ashReason.Equals(AshReason.ok) == false &&  
                                    globalObj.outputObj.manpik.valueTag.Trim().Equals("0"))
                                {
                                    oClsGlobalF.dal.shareD.bStopExamine = true;

                                    oClsGlobalF.dal.shareD.ashStatus = oClsGlobalF.GetBlockStatus();
                                }
                            }

                            // Message type and transaction type are parsed from the request and
                            // decide which rule group applies below.
                            ModelData.Mti mtiBinObj = (ModelData.Mti)oGe.getInt32Value(inputObj.mti);
                            ModelData.TranType tran_TypeBinObj = (ModelData.TranType)oGe.getInt32Value(inputObj.tranType);
                            // For credit reversal, charge reversal, cancelled immediate charge and
                            // fund transfer, the card's decisions are overridden as the rule
                            // comments describe.
                            if (mtiBinObj.Equals (Mti.creditReversal) == true || 
                                tran_TypeBinObj.Equals(TranType.immediateChargeCanceled) == true ||
                                tran_TypeBinObj.Equals(TranType.transferringFunds) == true ||
                                mtiBinObj.Equals(Mti.chargeReversal) == true)
                            {
                                // rule סעיף 7.6.4 כרטיס דרש יציאה לשאילתא לא לוקחים parameter בחשבון
                                if (pinpad.statusCode == PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired
                                    || pinpad.ashReason.Equals(AshReason.ok))
                                {
                                    if (bStartToLog == true)
                                    {
                                        logXmlObj.startChildTag("Pinpad_Decision");
                                        logXmlObj.addInformationTag("10.7 ,7.7.2 ,7.6.4, 7.8.4 הכרטיס דרש יציאה לשאילתא אך אין התיחסות להחלטת הכרטיס בעסקאות ביטול/זיכוי/טעינה/רוורסל לפי סעיפים", "", 1);
                                    }
                                    // Either trigger (a host request or an ok reason) sets the
                                    // status code to HostAuthorizationRequired, so the pinpad
                                    // state matches a host-authorization request.
                                    pinpad.statusCode = PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired;
                                }

                                // rule סעיף 7 , סעיף 7.6.4,7.8.4 סעיף 10.7 כרטיס דרש לדחות את העסקה לא לוקחים parameter בחשבון
                                if (pinpad.endTransaction.Equals(3) == true) // key 03 = cancel
                                {
                                    if (bStartToLog == true)
                                    {
                                        logXmlObj.startChildTag("Pinpad_Decision");
                                        logXmlObj.addInformationTag(" 7.7.2 ,7.6.4, 7.8.4,10.7 הכרטיס דרש לדחות את העסקה אך אין התיחסות להחלטת הכרטיס בעסקאות ביטול/זיכוי/טעינה/רוורסל לפי סעיפים", "", 1);
                                    }
                                    // A card cancel (key 3) is not honoured here: chip entry is
                                    // changed to 1 (approve) and contactless entry to 0 (return
                                    // options).
                                    if (panEntryMode.Equals(PanEntryMode.chip) == true )
                                         pinpad.endTransaction = 1; // approve
                                    else
                                         pinpad.endTransaction = 0; // return options
                                    
                                }
                            }
                            else
                            {
                                // For all other transaction types, a card request for the host or
                                // an ok reason starts the normal online path.
                                if (pinpad.statusCode == PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired ||
                                    pinpad.ashReason.Equals(AshReason.ok))
                                {
                                    //--------------
                                    // check Tax
                                    //-------------
                                    if (tran_TypeBinObj.Equals(TranType.tax) == true)
                                    {
                                        // A tax transaction cannot go online, so it is stopped
                                        // with a not-permissible status. Any other type gets its
                                        // status code set to HostAuthorizationRequired.
                                        oClsGlobalF.dal.shareD.bStopExamine = true;
                                        oClsGlobalF.dal.shareD.status = ErrorGlobal.TaxTransactionIsNotPermissible;
                                        oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.SECONDCALCfalure;
                                        if (bStartToLog == true)
                                        {
                                            logXmlObj.startChildTag("EXAMINE_7_2_1");
                                            logXmlObj.addChild1Tag(clsDescription.getTagStatus(pinpad.ashStatus, "", "AshAuth"));
                                        }
                                    }
                                    else 
                                        pinpad.statusCode = PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired; 
                                    
                                    // If none of the four pinpad flags (black list, floor limit,
                                    // force online, random selection) is set, the reason becomes
                                    // ok and the demand becomes first-without-floor. Otherwise the
                                    // existing reason is kept and only the log notes why.
                                    if (pinpad.bBlackList == false && pinpad.bFloorLimit == false && pinpad.bForceOnline == false && pinpad.bRandomSelection == false)
                                    {
                                        oClsGlobalF.dal.shareD.ashReason = AshReason.ok;

                                        globalObj.shareD.serverOffDemand = ServerOffMsg.firstWithoutFloor;
                                        if (bStartToLog == true)
                                        {
                                            logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.ok));
                                            logXmlObj.addChild1Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.firstWithoutFloor, "Smart_Card"));
                                        }

                                    }
                                    else if (oClsGlobalF.dal.shareD.ashReasonBitOn(AshReason.ok) == false && bStartToLog  == true)
                                        logXmlObj.addChild1Tag("Pinpad_Decision", "כרטיס דרש לצאת לשאילתא, התוכנית אינה מדליקה את הפלג בשדה 60, מיכוון  שאחד מהשדות הבאים דלוקים : bFloorLimit,bBlackList,bForceOnline,bRandomSelection");

                                }
                                // Outside the reversal group, a card cancel (key 3) stops the
                                // transaction as cancelled by the card, unless the pinpad is being
                                // ignored.
                                if (pinpad.endTransaction.Equals(3) == true && pinpad.bIgnorePP == false) // key 03 = cancel
                                {

                                    oClsGlobalF.dal.shareD.status = ErrorGlobal.TransactionCanceledByCard;
                                    oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.EvilOperatorManipulation;
                                    oClsGlobalF.dal.shareD.bStopExamine = true;

                                }
                            }

                        }
                    }
                }

                // Logs the card's decision from tag 9F27 when that tag is present.
                if (bStartToLog == true && internalVariableObj.tag9F27.Trim().Equals("") == false)
                {
                    logXmlObj.startChildTag("CardDecision_1");
                    logXmlObj.addChild2Tag("CID_tag9F27", getDesCID(internalVariableObj.tag9F27));
                }


                // When the request uses DCC and the DCC status is "00", the converted amount and
                // currency replace the recorded ones and the amount check is skipped.
                if (inputObj.dcc.Equals("1") && globalObj.dccObj.statusDcc.Equals("00"))
                {
                    oClsGlobalF.dal.outputObj.amount.valueTag = oClsGlobalF.dal.dccObj.cAmount;
                    oClsGlobalF.dal.outputObj.currency.valueTag = oClsGlobalF.dal.dccObj.cCurrency;
                }
                else if (oGe.getInt64Value(globalObj.outputObj.amount.valueTag) != -1)
                {
                    // A higher amount than recorded is treated as manipulation and stops the
                    // transaction; a lower one is accepted. For example, recorded 10000 and
                    // request 8000 is logged and 8000 becomes the amount. When the recorded amount
                    // reads as -1, no check is made.
                    if (oGe.getInt64Value(inputObj.amount) > oGe.getInt64Value(globalObj.outputObj.amount.valueTag))
                    {
                        oClsGlobalF.dal.shareD.status = ErrorGlobal.ManipulationAttemptInTheTerminal;
                        oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.ChangedFirstTag;
                        oClsGlobalF.dal.shareD.bStopExamine = true;
                        if (bStartToLog == true)
                        {
                            logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "AshAuth"));
                            logXmlObj.addInformationTag("The amount was change by client , the original amount = " + oClsGlobalF.dal.outputObj.amount.valueTag +
                                " ,the new amount = " + inputObj.amount, "", 1);
                        }

                    }
                    else if (oGe.getInt64Value(inputObj.amount) != oGe.getInt64Value(globalObj.outputObj.amount.valueTag))
                    {
                        if (bStartToLog == true)
                            logXmlObj.addInformationTag("The amount was change by client , the original amount = " + oClsGlobalF.dal.outputObj.amount.valueTag +
                               " ,the new amount = " + inputObj.amount, "", 1);

                        oClsGlobalF.dal.outputObj.amount.valueTag = inputObj.amount;
                    }
                    
                }

                // When examination is stopped, chip and contactless cards are moved to
                // HostAuthorizationRequired, so the card flow continues to the host-response stage
                // while the stop status is kept.
                if (oClsGlobalF.dal.shareD.bStopExamine == true)
                {

                    if (panEntryMode.Equals(PanEntryMode.chip) == true ||
                        panEntryMode.Equals(PanEntryMode.contactLess) == true)
                    {

                        // update tlv by pinpad

                        pinpad.statusCode = PaymentTransactionEngine.PTxEngineStateCode.HostAuthorizationRequired;
                    }
                }


                // Success is mapped to ContinuePinpad for both status fields, so the continue test
                // below treats untouched state as "continue".
                if (oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.Success) == true)
                    oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.ContinuePinpad;

                if (oClsGlobalF.dal.shareD.status.Equals(ErrorGlobal.Success) == true)
                    oClsGlobalF.dal.shareD.status = ErrorGlobal.ContinuePinpad;

                // Builds the ISO request from everything settled above. It must run after the
                // credit, amount and stop adjustments because it reads `outputObj`,
                // `internalVariableObj` and `ppStatus`.
                oClsGlobalF.UpdateRequestObj(inputObj, pinpad, oClsGlobalF.dal.outputObj, internalVariableObj, oClsGlobalF.dal.shareD.ppStatus,ref oIso);
                oClsGlobalF.UpdateRequestDccObj(inputObj, oClsGlobalF.dal.dccObj, ref oIso);


                // Only ContinuePinpad goes on to offline approval or a host call; any stop status
                // set above skips both.
                if (oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.ContinuePinpad) == true)
                {
                  
                    // With no reason bit set, no host call is made. If the card data came through
                    // the pinpad, it is approved offline with field 39 set to "Y1".
                    if (oClsGlobalF.dal.shareD.isAshReasonEmpty() == true)
                    {

                        if (bStartToLog == true)
                            oClsGlobalF.logXmlObj.addChild1Tag("The program no exit to tandem", "");

                        if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.pinpad) == true)
                        {
                            pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.ApprovedOffline;

                            oIso.f39Response_39.value = "Y1";
                        }

                    }
                    else
                    {
                        // The flag is passed by ref to `viewTags`; the tag text it returns goes to
                        // `authTreatment`. In simulator mode an empty string is sent instead.
                        bool isSend103F23 = true;
                        string tag103F3Afor23 = "";
                        if (bSimulator == false)
                        {
                            tag103F3Afor23 = oClsPinPadF.viewTags(pinpad.field55, ref isSend103F23);
                        }
                        // Sends the authorization. Its outcome is read back from `shareD`
                        // (`resultSendAuth`, `sendReversal`, `ashStatus`, `ufl`) and from `oIso`,
                        // and `tmpTimeOut` receives a timeout that is passed on at the end.
                        oClsGlobalF.authTreatment(tag103F3Afor23, inputObj, pinpad.resourceTransferCard, ref oIso, ref tmpTimeOut);
                             
                        // SecondAuthNumber and SecondAuthTimOut bypass all of the outcome mapping
                        // below.
                        if (oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.SecondAuthNumber) == false && 
                            oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.SecondAuthTimOut) == false)
                        {
                            // This branch handles a failed send or a required reversal; the other
                            // branch handles a host answer that arrived and needs no reversal.
                            if (oClsGlobalF.dal.shareD.resultSendAuth == false || oClsGlobalF.dal.shareD.sendReversal == true)
                            {
                                // ser overload
                                if (oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.ErrorOverloadSystem) == true)
                                {
                                    // On a system overload the transaction is marked not completed
                                    // with no host result, and the result screen is shown.
                                    pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.NotCompleted;
                                    pinpad.hostResult = PaymentTransactionEngine.PTxCore.HostResult.None;
                                    pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.btnStatusPaymentResult; // link display result screen
                                }
                                else
                                {
                                    if (oClsGlobalF.dal.shareD.resultSendAuth == false)
                                    {
                                        pinpad.hostResult = PaymentTransactionEngine.PTxCore.HostResult.None;
                                        // rule 10.4.4
                                        oClsGlobalF.handlingInErrCommunication(bSimulator == false);
                                      

                                        if (oClsGlobalF.dal.shareD.ashStatus.Equals(ErrorGlobal.ErrorStandinFloor))
                                        {
                                            if (oClsGlobalF.dal.shareD.ufl.Equals(0))
                                            {
                                                oClsGlobalF.dal.shareD.status = ErrorGlobal.StandinSelfFalsRungOver;
                                                oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.AshThelNotAuthorized;
                                            }
                                            else
                                            {
                                                oClsGlobalF.dal.shareD.status = ErrorGlobal.ContinuePinpad;
                                                oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.ContinuePinpad;
                                            }

                                            if ((PanEntryMode)oGe.getInt32Value(inputObj.panEntryMode) != PanEntryMode.contactLess)
                                            {
                                                // A non-numeric `manpik` makes `Convert.ToInt32`
                                                // throw, which ends in the catch block with
                                                // IllegalUsageOfProgram.
                                                int instyp = System.Convert.ToInt32(globalObj.outputObj.manpik.valueTag);
                                                if (instyp == 0)
                                                {
                                                    oClsGlobalF.dal.shareD.status = ErrorGlobal.StandinSelfFalsRungOver;
                                                    oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.AshThelNotAuthorized;
                                                }
                                            }

                                            if (bStartToLog == true)
                                                oClsGlobalF.logXmlObj.addChild1Tag("RULE_10_4_4", "ashStatus = " + oClsGlobalF.dal.shareD.ashStatus);

                                        }
                                       
                                    }
                                    else
                                        pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.btnStatusPaymentResult; // link display result screen

                                    // Maps the final status to field 39 and the pinpad outcome.
                                    // INTERNET deals get only field 39 and leave the pinpad
                                    // outcome fields untouched.
                                    switch (oClsGlobalF.dal.shareD.ashStatus)
                                    {
                                        case ErrorGlobal.ContinuePinpad:
                                            oIso.f39Response_39.value = "Y3";
                                            ((General)oIso.f39Response_39).bIsExist = true;

                                            if (oClsGlobalF.dal.shareD.dealType.Equals(DealType.INTERNET))
                                                break;
                                            pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.ApprovedOffline;
                                            pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.txnStatusScreen1; // link home screen 
                                            break;

                                        // A call-the-company answer counts as approved only if the
                                        // caller sent a non-blank authorization number, that
                                        // number is not neutral, and `manpik` is non-zero.
                                        // Otherwise control falls through to the decline below.
                                        case ErrorGlobal.CallCreditCompany:
                                        case ErrorGlobal.CallCreditCompanyCentral:

                                            if (inputObj.authorizationNo.Trim().Equals("") == false &&
                                                oClsGlobalF.dal.shareD.bNeutralAuthNumber == false)
                                            {
                                                int instyp = System.Convert.ToInt32(oClsGlobalF.dal.outputObj.manpik.valueTag);
                                                if (instyp != 0)
                                                {
                                                    oIso.f39Response_39.value = "Y3";
                                                    ((General)oIso.f39Response_39).bIsExist = true;
                                                    // The approval path also sets response code 25 to
                                                    // "00" and both statuses back to ContinuePinpad.
                                                    oIso.responseCode_25.value = "00";

                                                    oClsGlobalF.dal.shareD.status = ErrorGlobal.ContinuePinpad;
                                                    oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.ContinuePinpad;

                                                    if (oClsGlobalF.dal.shareD.dealType.Equals(DealType.INTERNET))
                                                        break;
                                                    pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.ApprovedOffline;
                                                    pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.txnStatusScreen1; // link home screen 
                                                    break;
                                                 }
                                            }

                                            // Without a usable authorization number, the outcome
                                            // is declined offline with field 39 "Z3".
                                            oClsGlobalF.dal.shareD.ashStatus = ErrorGlobal.AshThelNotAuthorized;
                                            oClsGlobalF.dal.shareD.status = ErrorGlobal.StandinSelfFalsRungOver;

                                            oIso.f39Response_39.value = "Z3";
                                            ((General)oIso.f39Response_39).bIsExist = true;

                                            if (oClsGlobalF.dal.shareD.dealType.Equals(DealType.INTERNET))
                                                break;
                                            pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.DeclinedOffline;
                                            pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.txnStatusScreen1; // link home screen 
                                            break;

                                        // Any other status is declined offline with field 39 "Z3".
                                        default:
                                            oIso.f39Response_39.value = "Z3";
                                            ((General)oIso.f39Response_39).bIsExist = true;
                                            if (oClsGlobalF.dal.shareD.dealType.Equals(DealType.INTERNET))
                                                break;
                                            pinpad.txnOutcome = PaymentTransactionEngine.PTxCore.TxnOutcome.DeclinedOffline;
                                            pinpad.txnStatus = PaymentTransactionEngine.PTxCore.TxnStatus.txnStatusScreen1; // link home screen 
                                            break;

                                    }
                                }

                            }
                            else
                            {
                                // The host answered. If the reason was first-without-floor, the
                                // brand's random counter is reset to "0", unless the version is
                                // "i" and the ForceOffline setting is not true.
                                if (oClsGlobalF.dal.shareD.ashReasonBitOn(AshReason.firstWithoutFloor) == true)
                                {
                                    //--------------------
                                    // set OFFLINE_CNT = 0 
                                    //--------------------
                                    string iPPSBool = System.Configuration.ConfigurationManager.AppSettings["ForceOffline"];
                                    bool bTestResult = false;
                                    // Only a ForceOffline value of "true", ignoring case and
                                    // spaces, counts; a missing key counts as false.
                                    if (iPPSBool != null && iPPSBool.Trim().ToLower().Equals("true") == true)
                                        bTestResult = true;

                                    if (oClsGlobalF.getAshVersion().Trim().ToLower().Equals("i") == false || bTestResult == true)
                                        oClsGlobalF.setBrandRandomCounter(globalObj.outputObj.brand.valueTag, "0");

                                    if (bStartToLog == true)
                                        oClsGlobalF.logXmlObj.startChildTag("איפוס מונה אקראי");

                                }

                                if (pinpad.resourceTransferCard.Equals(ResorceTransferCard.pinpad) == true)
                                {
                                    // For pinpad-sourced card data, the host result is set from
                                    // response code 25 and the current status.
                                    updateHostResult(ref pinpad, oIso.responseCode_25.value, oClsGlobalF.dal.shareD.ashStatus);

                                    // Response code "00" gives field 39 "00". Any other code gives
                                    // "05" unless field 39 already holds "65", which is kept.
                                    if (oIso.responseCode_25.value.Trim().Equals("00"))
                                    {
                                        oIso.f39Response_39.value = "00";
                                    }
                                    else if (oIso.f39Response_39.value.Trim().Equals("65") == false)
                                    {
                                        oIso.f39Response_39.value = "05";
                                    }
                                }
                                
                                // Copies the host response held in `oIso` into the output object.
                                oClsGlobalF.updateOutputObj(SourceUpdate.control, inputObj, null, pinpad, null, oIso, 0);
                            }
                            
                        }
                    }


                }
                
               

                 // fit card to response file 

                if (bSimulator == false)
                {
                   
                    // Writes the response EMV data back to the card with surrounding spaces
                    // trimmed and leading '0' characters stripped, so "00ABC" becomes "ABC".
                    pinpad.field55 = oIso.emvData_55.value.Trim().TrimStart(new Char[] { '0' });
                  
                    pinpad.f39Response = oIso.f39Response_39.value;

                    // The final shared statuses are returned to the pinpad along with field 39.
                    pinpad.status = oClsGlobalF.dal.shareD.status;
                    pinpad.ashStatus = oClsGlobalF.dal.shareD.ashStatus;

                    DateTime dtEnd = DateTime.Now;
                    if (bStartToLog == true)
                    {
                        // Logs the end time and the numeric final `ashStatus`, then closes the
                        // log.
                        logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" +
                            (int)oClsGlobalF.dal.shareD.ashStatus);
                        logXmlObj.close();
                    }
                }

                // Records the method result together with the timeout from `authTreatment` (0 if
                // no host call ran).
                oClsGlobalF.updateOutputObj(SourceUpdate.method, inputObj, null, pinpad, null, null, tmpTimeOut);

                // Records the host response information from `oIso`.
                oClsGlobalF.updateOutputObj(SourceUpdate.hostBcdInfo, null, null, null, null, oIso, 0);


                // Response code 25 is copied onto the stored request only when one exists.
                if (Object.ReferenceEquals(oClsGlobalF.dal.requestObj, null) == false)
                {
                    oClsGlobalF.dal.requestObj.responseCode_25 = oIso.responseCode_25;
                    
                }

                // The caller's reference now points at the updated shared state, so the returned
                // status matches `globalObj.shareD.ashStatus`.
                globalObj = oClsGlobalF.dal;
                
                return (int)globalObj.shareD.ashStatus;
            }
            catch (Exception e)
            {
                // Any exception ends the call as IllegalUsageOfProgram with the stop flag set,
                // keeping the message in `sException`.
                globalObj.shareD.sException = e.Message;
                globalObj.shareD.ashStatus = ErrorGlobal.IllegalUsageOfProgram;
                globalObj.shareD.status = ErrorGlobal.IllegalUsageOfProgram;
                globalObj.shareD.bStopExamine = true;
                // The output object still gets the method result, with no pinpad or ISO data.
                oClsGlobalF.updateOutputObj(SourceUpdate.method, inputObj, null, null, null, null, 0);

                return (int)globalObj.shareD.ashStatus;
            }
            finally
            {
                // flip to debug
                string sClose = ConfigurationManager.AppSettings["requestObj"]; // from APL
                // When the "requestObj" setting is "null" (ignoring case and spaces), the stored
                // request is dropped after the return value has been computed.
                if (sClose != null && sClose.Trim().ToLower().Equals("null"))
                {
                    oClsGlobalF.dal.requestObj = null;
                }

                // Drops this method's reference to the ISO message before the optional collection
                // below.
                oIso = null;

                // A missing GarbageCollection setting counts as "true"; any other value disables
                // the forced collection.
                string GarbageCollection =ConfigurationManager.AppSettings["GarbageCollection"]; 
                if(GarbageCollection == null)
                   GarbageCollection = "true";



                // A full collection runs after each real-device call when enabled; simulator calls
                // never trigger it.
                if (GarbageCollection.ToLower().Equals("true") && bSimulator == false)
                    System.GC.Collect();
                
            }
        }
    }
}
