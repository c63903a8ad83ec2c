/*
 * Runs the start step of a card authorisation request. It decides whether XML logging is on, and
 * it stops early when the incoming status, the retailer number, the PAN source or the PAN entry
 * mode cannot be used. Otherwise it fills the output object's retailer, uid and card fields and
 * runs up to five examination stages in a fixed order while the shared stop flag stays clear.
 * State moves through globalObj.shareD, which every stage reads and writes, and through the pinpad
 * object, whose flags and codes are copied into shareD near the start and back out at the end. The
 * log object is handed to each stage and taken back afterwards, so later steps write into the same
 * log document.
 */
using System;
using ModelData;
using Model;
using System.IO;
using System.Xml.Serialization;
using PRUtility;
using BLL;
using TELNOVO.PaymentTransactionEngine;
using EmvInterface;
using EmvPinpad;
using System.Configuration;
using System.Security.Cryptography;
using ModelInsideData;
using DAL;
using PPStateCode = TELNOVO.PaymentTransactionEngine.PTxEngineStateCode;

namespace EmvInterface
{
   public partial class clsRequestTreatment:IInterfaceEmv
    {
        /// <summary>
        /// Returns shareD.ashStatus as an int on every path, including every early exit and the
        /// exception path. pinpad and globalObj are passed by ref so that the codes and flags set
        /// here reach the caller. A result other than START_G also marks the pinpad outcome as an
        /// offline decline further down.
        /// </summary>
        public int AshStart(clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
           // glob wraps the caller's global object and performs the output-object updates and the
           // final examination. input wraps the request and performs the client-input checks. Both
           // are built before the try block so the exception handler can still update the output.
           clsGlobalF glob = new clsGlobalF(globalObj, path);
          clsInputF input = new clsInputF(inputObj);
        
           // bHachatam turns on when shortData, with zeros stripped from both ends, is exactly
           // "2": "0020", "0200" and "2" all match, while "12" does not. In that mode logging is
           // off, and the retailer failure path does not touch the pinpad stop flag. The pinpad
           // codes are not copied into shareD and the pinpad object is not read.
           bool bHachatam = false;
           bool bLog = true;
           // Keeps only the millisecond part of the start time. It names the parent log tag
           // AshStart_<ms>, so the reopened log can look up the same tag by name.
           int  time = 0;
           string err = "";
           try
           {
               Ge ge = new Ge();
               clsLog logXmlObj = null;
               // parameterJ is converted from its string form to the enum once. It is only
               // consulted after the examination loop, to apply the Master and Dial rules.
               ParameterJ parameterj = (ParameterJ)ge.getInt32Value(inputObj.parameterJ);
               clsManpikD manpikD = new clsManpikD();
               string retailerNumber = "";
               // Stays true unless the entry mode is chip, contactless or scanning, or is a
               // fallback or magnetic-stripe read whose manpik authorisation code is 7. Only while
               // it is true is the Track2 and entry-mode check applied.
               bool bChekAshraitCardBlockade = true;

               // Start settings from the start XML file, with the reason for any failure left in
               // err. A null result here only switches logging off. The same object is then handed
               // to the retailer-number check.
               ModelInsideData.StartInfo xmlStartObj = openStartXmLFile(ref err);
               if (inputObj.shortData.Trim(new char[] {'0'}).Equals("2"))
               {
                   bHachatam = true;
               }
               // Logging needs all three conditions: not in bHachatam mode, a readable start file,
               // and WriteLog set in that file.
               if (bHachatam || xmlStartObj == null || !xmlStartObj.WriteLog)
               {
                   bLog = false;
               }
               if (bLog)
               {
                   // Opens the request's log under sTimeRequest and starts the AshStart_<ms>
                   // parent tag. The start time and the software ManufUse value are recorded under
                   // that tag.
                   logXmlObj = new clsLog(path, inputObj.sTimeRequest,true);
                   DateTime dtStart = System.DateTime.Now;
                   time = dtStart.Millisecond;
                   logXmlObj.startParent1Tag("AshStart_" + time, "");
                   logXmlObj.addChild1Tag("TimeStart", dtStart.Hour + ":" + dtStart.Minute + ":" + dtStart.Second + ":" + dtStart.Millisecond + " version "+glob.softwareObj.ManufUse.ToString());
               }

               else 
               {
                   // Without logging, the two wrappers get no log object, so every later log call
                   // is also guarded by bLog.
                   glob.logXmlObj = null;
                   input.logXmlObj = null;
               }
               // An incoming status that is neither NO_ERROR nor START_G means an earlier step
               // already failed. That status becomes ashStatus. The outward status becomes
               // LENGTH_FIELD54 for a trace-message length exception and READY_HOST for anything
               // else, and the method returns before any retailer or card work.
               if (!inputObj.status.Equals(ErrorGlobal.NO_ERROR))
               {
                   if (!inputObj.status.Equals(ErrorGlobal.START_G))
                   {
                       globalObj.shareD.ashStatus = inputObj.status;
                       globalObj.shareD.sException = inputObj.sException;
                       if(inputObj.status.Equals(ErrorGlobal.TraceMessageLengthException))
                       {
                           globalObj.shareD.status = ErrorGlobal.LENGTH_FIELD54;
                       }
                       else
                       {
                           globalObj.shareD.status = ErrorGlobal.READY_HOST;
                       }
                       // Each early exit makes two output updates: one from the request fields and
                       // one from the pinpad fields.
                       glob.updateOutputObj(SourceUpdate.AshStart, inputObj, null, null, null, null,0);
                       glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, pinpad, null, null,0);
                       if (bLog)
                       {
                           DateTime dtEnd = System.DateTime.Now;
                           logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "inputObject"));
                           logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalObj.shareD.ashStatus));
                           logXmlObj.close();
                       }
                       return (int)globalObj.shareD.ashStatus;
                   }
               }
               // On success retailerNumber is filled in. Any non-zero result sets the stop flag
               // and returns. A result of 997 maps to CONFIGURATION_FILE_ERROR, 417 maps to
               // START_NEGATIVE417, and every other non-zero value maps to START_CALLFOR_ALLOW.
               // All three use status ASHRAIT_ERROR.
               int res = checkNormalityRetailerNumber(ref retailerNumber, xmlStartObj, ref err);
               if (!res.Equals(0))
               {
                   globalObj.shareD.bStopExamine = true;
                   if (!bHachatam)
                   {
                       pinpad.bStopExamine = true;
                   }
                   if (res.Equals(997))
                   {
                       globalObj.shareD.ashStatus = ErrorGlobal.CONFIGURATION_FILE_ERROR;
                       globalObj.shareD.status = ErrorGlobal.ASHRAIT_ERROR;
                   }
                   else if (res.Equals(417))
                   {

                       globalObj.shareD.ashStatus = ErrorGlobal.START_NEGATIVE417;
                       globalObj.shareD.status = ErrorGlobal.ASHRAIT_ERROR;
                   }
                   else
                   {
                       globalObj.shareD.ashStatus = ErrorGlobal.START_CALLFOR_ALLOW;
                       globalObj.shareD.status = ErrorGlobal.ASHRAIT_ERROR;
                   }
                   glob.updateOutputObj(SourceUpdate.AshStart, inputObj, null, null, null, null,0);
                   glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, pinpad, null, null,0);
                   if (bLog)
                   {
                       logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, err, "checkNormalityRetailerNumber"));
                       DateTime dtEnd = System.DateTime.Now;
                       logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalObj.shareD.ashStatus));
                       logXmlObj.close();
                   }
                   return (int)globalObj.shareD.ashStatus;
               }
               else
               {
                   // The retailer number is written to the output before the uid, which is
                   // calculated from it further down.
                   globalObj.outputObj.retailer.setOField("retailer", retailerNumber);
               }
               // Seeds the shared state from the pinpad. A NO_ERROR code on the pinpad is first
               // replaced with START_G, the value later checks treat as still open. The stop flag,
               // status, ashStatus and offline demand are then copied into shareD, so a failure
               // already recorded on the pinpad carries into the examinations.
               if (!bHachatam)
               {
                   if (pinpad.ashStatus.Equals(ErrorGlobal.NO_ERROR))
                   {
                       pinpad.ashStatus = ErrorGlobal.START_G;
                   }
                   if (pinpad.status.Equals(ErrorGlobal.NO_ERROR))
                   {
                       pinpad.status = ErrorGlobal.START_G;
                   }
                   globalObj.shareD.bStopExamine = pinpad.bStopExamine;
                   globalObj.shareD.status = pinpad.status;
                   globalObj.shareD.ashStatus = pinpad.ashStatus;
                   globalObj.shareD.serverOffDemand = pinpad.serverOffDemand;
               }
               if (bLog)
               {
                   // The log is closed before input.init and reopened right after it. On
                   // reopening, the AshStart_<ms> parent tag is found by name so that later
                   // entries join the same block.
                   logXmlObj.close();
               }
               input.init(path, bLog);
               if (!bHachatam)
               {
                   if (bLog)
                   {
                       logXmlObj = new clsLog(path, inputObj.sTimeRequest,true);
                   }
                   if (bLog && logXmlObj.xmlParent != null)
                       logXmlObj.xmlParent1 = logXmlObj.xmlParent.Element(("AshStart_" + time));
                   // An empty description of the pinpad object counts as unreadable. The pinpad's
                   // exception text is logged instead, and the request is marked
                   // START_PINPADOBJ_ERROR with the stop flag set. The method does not return
                   // here, so the output updates below still run.
                   string str = getStrDetailsFromPinpadObj(ref pinpad);
                   if (!str.Trim().Equals(""))
                   {

                       if (bLog)
                       {
                           logXmlObj.addChild1Tag("OriginalPinpadObjFromClient", str);
                       }
                   }
                   else
                   {
                       if (bLog)
                       {
                           logXmlObj.addChild1Tag("OriginalPinpadObjFromClient", pinpad.sException);
                       }
                       globalObj.shareD.ashStatus = ErrorGlobal.START_PINPADOBJ_ERROR;
                       globalObj.shareD.status = ErrorGlobal.READY_HOST;
                       globalObj.shareD.bStopExamine = true;
                   }
               }
               
               // A client PAN source of "pinpad", compared case-insensitively after trimming, ends
               // the request as START_TRANSACTION_FAILED with status READY_HOST.
               if (inputObj.clientInputPan.Trim().ToLower().Equals("pinpad"))
               {
                   globalObj.shareD.ashStatus = ErrorGlobal.START_TRANSACTION_FAILED;
                   globalObj.shareD.status = ErrorGlobal.READY_HOST;
                   glob.updateOutputObj(SourceUpdate.AshStart, inputObj, null, null, null, null,0);
                   glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, pinpad, null, null,0);
                   if (bLog)
                   {
                       logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "AshStart"));
                       DateTime dtEnd = System.DateTime.Now;
                       logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalObj.shareD.ashStatus));
                       logXmlObj.close();
                   }
                   return (int)globalObj.shareD.ashStatus;
               }
               Mti mti = (Mti)ge.getInt32Value(inputObj.mti);
               TranType tranType = (TranType)ge.getInt32Value(inputObj.tranType);
               // Completions, reversals and repeated reversals keep the original transaction's
               // uid. Every other MTI gets a new uid calculated from the retailer number. The
               // chosen uid is then passed to the standing-order update.
               if (!mti.Equals(Mti.AuthCompletion) && !mti.Equals(Mti.Reversal) && !mti.Equals(Mti.ReversalAuthRepeat))
                 
               {
                   globalObj.outputObj.uid.setOField("uid",glob.calculationUid(retailerNumber));
               }
               else
               {
                   globalObj.outputObj.uid.setOField("uid", inputObj.originalUid);
               }
               input.updateForStandOrderDeal(globalObj.outputObj.uid.valueTag);
               // A completion sent without a card number looks the number up in the transaction
               // file. If that lookup fails, the input status becomes MISSING_CARD_NUMBER and the
               // stop flag is set. The status check below then turns this into an early return.
               if (mti.Equals(Mti.AuthCompletion) && inputObj.pan.cardNumber.Trim().Equals("") && !glob.getCardNumberFromTranFile(
                   ref inputObj, glob.gPath.tran))
               {
                   inputObj.status = ErrorGlobal.MISSING_CARD_NUMBER;
                   globalObj.shareD.bStopExamine = true;
               }

               PanEntryMode panEntryMode = (PanEntryMode)ge.getInt32Value(inputObj.panEntryMode);

               // Example: a fallback read with authorizationCodeManpik "007" trims to "7" and
               // clears the blockade flag. The same read with "0" trims to "" and keeps the flag
               // set.
               if (panEntryMode.Equals(PanEntryMode.ICC) || panEntryMode.Equals(PanEntryMode.ChipContactLess) ||
                   panEntryMode.Equals(PanEntryMode.TTScanning) || panEntryMode.Equals(PanEntryMode.TTScanningMobile)
                   || panEntryMode.Equals(PanEntryMode.contactLess) || ((panEntryMode.Equals(PanEntryMode.FallBack) || panEntryMode.Equals(PanEntryMode.MagneticStripeReader)) &&
                     !inputObj.authorizationCodeManpik.TrimStart(new char[] { '0' }).Equals("") && inputObj.authorizationCodeManpik.TrimStart(new char[] { '0' }).Equals("7")))
               {
                   bChekAshraitCardBlockade = false;
               }

               // When the check applies, any Track2 data (track2Len above zero) forces the entry
               // mode to Track2, both in the request and in the local variable used later. Without
               // Track2, only the below-limit/fallback, swiped-account-number and
               // downgrade-to-magstripe modes pass.
               if (bChekAshraitCardBlockade && !globalObj.shareD.bStopExamine)
               {
                   
                   if (inputObj.pan.track2Len > 0)
                   {
                       inputObj.panEntryMode = ((int)PanEntryMode.Track2).ToString();
                       panEntryMode = PanEntryMode.Track2;
                   }
                   else
                   {
                       try
                       {
                           if (!(panEntryMode.Equals(PanEntryMode.CheckBelowLimitOrFallback)
                           || panEntryMode.Equals(PanEntryMode.ICC_SwipedAccountNumber)
                           || panEntryMode.Equals(PanEntryMode.ContactLess_SwipedAccountNumber)
                           || panEntryMode.Equals(PanEntryMode.IccDowngradeToMagStripe)
                           || panEntryMode.Equals(PanEntryMode.ContactlessDowngradeToMagStripe)
                           ))
                           {
                               // Any other mode records INVALID_PAN_ENTRY_MODE and puts READY_HOST
                               // on the input status. The status check below then copies that
                               // status into ashStatus and returns.
                               globalObj.shareD.ashStatus = ErrorGlobal.INVALID_PAN_ENTRY_MODE;
                               inputObj.status = ErrorGlobal.READY_HOST;
                               if (bLog)
                               {
                                   logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "AshStart"));
                                   logXmlObj.close();
                               }
                               
                           }
                       }
                       catch (Exception)
                       {
                           globalObj.shareD.ashStatus = ErrorGlobal.INVALID_PAN_ENTRY_MODE;
                           inputObj.status = ErrorGlobal.READY_HOST;
                           if (bLog)
                           {
                               logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "AshStart"));
                               logXmlObj.close();
                           }
                       }
                   }
               }
               // A status placed on the request by the caller, the card-number lookup or the
               // entry-mode check stops the request here unless it is NO_ERROR or START_G. The
               // status is copied into ashStatus, the outward status becomes
               // START_PINPADOBJ_ERROR, and the method returns.
               if (!inputObj.status.Equals(ErrorGlobal.NO_ERROR))
               {
                   if (!inputObj.status.Equals(ErrorGlobal.START_G))
                   {
                       globalObj.shareD.bStopExamine = true;
                       globalObj.shareD.ashStatus = inputObj.status;
                       globalObj.shareD.sException = inputObj.sException;
                       globalObj.shareD.status = ErrorGlobal.START_PINPADOBJ_ERROR;
                       glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, pinpad, null, null,0);
                       glob.updateOutputObj(SourceUpdate.AshStart, inputObj, null, null, null, null,0);
                       if (bLog)
                       {
                           DateTime dtEnd = System.DateTime.Now;
                           logXmlObj.addChild1Tag("Error", "הפונקציה הופעלה עם שדה  status=" + (int)(inputObj.status));
                           logXmlObj.addChild1Tag ("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalObj.shareD.ashStatus));
                           logXmlObj.close ();
                       }
                       return (int)globalObj.shareD.ashStatus;
                   }
               }
               // The output is updated from the request fields once all early checks have passed
               // and before any examination runs.
               glob.updateOutputObj(SourceUpdate.AshStart, inputObj, null, null, null, null,0);
               // Deletes receipt.txt and receiptcl.txt from the transaction file's directory, and
               // IntOt.xml from the working directory, when they exist. A failed delete is only
               // logged and does not stop the request.
               try
               {
                   string fileName;
                   fileName = Path.Combine(path.getDirectory(path.tran), "receipt.txt");
                   if(File.Exists(fileName))
                       File.Delete(fileName);
                   fileName = Path.Combine(path.getDirectory(path.tran), "receiptcl.txt");
                   if (File.Exists(fileName))
                       File.Delete(fileName);
                   fileName = Path.Combine(path.workingDirectory, "IntOt.xml");
                   if (File.Exists(fileName))
                       File.Delete(fileName);
               }
               catch (Exception ex)
               {
                   if (bLog)
                   {
                       logXmlObj.addChild1Tag("Error", " receipt.txt/receiptcl.txt/IntOt.xml תקלה בביטול קיבצי " + ex.Message);
                   }
               }
               clsDoorStepExamination doorStepObj = null; 
                BLL.ParammClalim bLLParammClalim = new BLL.ParammClalim();
               string str3="";
               // For the two swiped-account-number modes, the card's own decision is adjusted. For
               // completions, credit refunds, loads and reversals, a card query request (status
               // CARD_TAKEN_OUT or reason ASHRAIT_QUERY) is not followed. Instead the status code
               // becomes CARD_HOLDER_DECISION for the chip mode and CARD_FORCED for the
               // contactless mode.
               if (panEntryMode.Equals (PanEntryMode.ICC_SwipedAccountNumber)||panEntryMode.Equals (PanEntryMode.ContactLess_SwipedAccountNumber))
               {
                   if (mti.Equals (Mti.AuthCompletion) || tranType.Equals (TranType.CreditRefund) ||
                       tranType.Equals (TranType.Load) || mti.Equals (Mti.Reversal))
                   {
                       if (pinpad.statusCode.Equals(PPStateCode.CARD_TAKEN_OUT) || pinpad.ashReason.Equals(AshReason.ASHRAIT_QUERY))
                       {
                           if (bLog)
                           {
                               logXmlObj.addInformationTag(" 10.7 ,7.7.2 ,7.6.4, 7.8.4 הכרטיס דרש יציאה לשאילתא אך אין התיחסות להחלטת הכרטיס בעסקאות ביטול/זיכוי/טעינה/רוורסל לפי סעיפים", "Pinpad_Decision", 1);
                           }
                            
                           if (panEntryMode.Equals(PanEntryMode.ICC_SwipedAccountNumber))
                           {
                               pinpad.statusCode = PPStateCode.CARD_HOLDER_DECISION;
                           }
                           else
                           {
                               pinpad.statusCode = PPStateCode.CARD_FORCED;
                           }
                       }
                       // In the same transaction types, endTransaction 3 is replaced: it becomes 1
                       // for the chip mode and 0 for the contactless mode. In other transaction
                       // types, 3 is treated below as an offline decline.
                       if (pinpad.endTransaction.Equals(3))
                       {
                           if (bLog)
                           {
                               logXmlObj.addInformationTag(" 10.7 ,7.7.2 ,7.6.4, 7.8.4 הכרטיס דרש לדחות את העסקה אך אין התיחסות להחלטת הכרטיס בעסקאות ביטול/זיכוי/טעינה/רוורסל לפי סעיפים", "Pinpad_Decision", 1);
                           }
                           if (panEntryMode.Equals(PanEntryMode.ICC_SwipedAccountNumber))
                           {
                               pinpad.endTransaction = 1;
                           }
                           else
                           {
                               pinpad.endTransaction = 0;
                           }
                       }
                   }
                   else
                   {
                       // For other transactions, the card's query request is kept. shareD gets
                       // reason ASHRAIT_QUERY with a smart-card offline demand, and the pinpad
                       // status code is rewritten the same way as above.
                       if (pinpad.statusCode.Equals(PPStateCode.CARD_TAKEN_OUT) || pinpad.ashReason.Equals(AshReason.ASHRAIT_QUERY))
                       {
                           globalObj.shareD.ashReason = AshReason.ASHRAIT_QUERY;
                           globalObj.shareD.serverOffDemand = ServerOffMsg.SMARTCARD_OFFLINE;
                           if (panEntryMode.Equals(PanEntryMode.ICC_SwipedAccountNumber))
                           {
                               pinpad.statusCode = PPStateCode.CARD_HOLDER_DECISION;
                           }
                           else
                           {
                               pinpad.statusCode = PPStateCode.CARD_FORCED;
                           }
                           if (bLog)
                           {
                               logXmlObj.addChild1Tag(clsDescription.getAuthDescriptionTag(AshReason.ASHRAIT_QUERY));
                               logXmlObj.addChild1Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.SMARTCARD_OFFLINE, "Smart_Card"));
                           }
                       }
                       // Here endTransaction 3 ends examination as an offline decline. The stop
                       // flag is set, the outcome is DeclinedOffline, the host result is Referral,
                       // status is OFFLINE_DENIAL and ashStatus is SMART_CARD_OFFLINE_DENIAL.
                       if (pinpad.endTransaction.Equals(3))
                       {
                           globalObj.shareD.bStopExamine = true;
                           pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOffline;
                           pinpad.hostResult = PTxCore.HostResult.Referral;
                           globalObj.shareD.status = ErrorGlobal.OFFLINE_DENIAL;
                           globalObj.shareD.ashStatus = ErrorGlobal.SMART_CARD_OFFLINE_DENIAL;
                           if (bLog)
                           {
                               logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.ashStatus, "", "Pinpad_Decision"));
                           }
                       }
                   }
               }

               // Loads the parameter record from path.parm, with any error text left in str3. This
               // runs even when the stop flag is already set. A missing record ends the request as
               // START_GET_PARAMM_CLALIM with status INVALID_CONFIGURATION_FILES.
               ParammClalimInfo paramClalim = bLLParammClalim.GetParammClalim (ref str3, path.parm);
               if (paramClalim == null)
               {
                   globalObj.shareD.bStopExamine = true;
                   globalObj.shareD.ashStatus = ErrorGlobal.START_GET_PARAMM_CLALIM;
                   globalObj.shareD.status = ErrorGlobal.INVALID_CONFIGURATION_FILES;
                   glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, pinpad, null, null,0);
                   if (bLog)
                   {
                       logXmlObj.addChild1Tag(clsDescription.getTagStatus(globalObj.shareD.status, "3.4 " + str3.Trim(), "p34.GetParammClalim"));
                       DateTime dtEnd = System.DateTime.Now;
                       logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(globalObj.shareD.ashStatus));
                       logXmlObj.close();
                   }
                   return (int)globalObj.shareD.ashStatus;
               }
               
               // The pinpad status XML stored in shareD.ppStatus is parsed into an object. Its ppS
               // is set from the record's pp_status, and the object is serialised back into the
               // same field.
               clsExistR objstatus = new clsExistR ();
               objstatus = objstatus.xmlToObject (globalObj.shareD.ppStatus, typeof (clsExistR));
               objstatus.ppS = paramClalim.pp_status;
               globalObj.shareD.ppStatus = objstatus.getXmlFromObject (objstatus);
               // Copies the record's category level, terminal type, preferred-supplier and trace
               // flags into shareD, where the examination stages read them.
               globalObj.shareD.catLevelParam = paramClalim.cat_level_param;
               globalObj.shareD.ashTermType = paramClalim.ash_term_type;
               globalObj.shareD.ravSapakMutav = paramClalim.rav_sapak_mutav;
               globalObj.shareD.needTrace = paramClalim.need_trace;

               // Runs stages 1 to 5 in order and checks the stop flag before each one. If stage 3
               // sets the flag, stages 4 and 5 are skipped. The order matters: stage 4 reads
               // doorStepObj built in stage 3, and stage 5 reads both doorStepObj and the manpikD
               // produced in stage 4.
               for (int i = 1;
                   !globalObj.shareD.bStopExamine && i < 6; i++)
               {
                   switch (i)
                   {
                       case 1:
                           // Stage 1 checks the client input against the parameter path and the
                           // pinpad's resource-transfer card. The exception text from input's data
                           // layer is then copied into glob's data layer.
                           input.logXmlObj = logXmlObj;
                           logXmlObj = input.logXmlObj;
                           input.checkInputFromClient(globalObj, path.parm, pinpad.resourceTransferCard, null);
                           glob.dal.shareD.sException = input.dal.sException;
                           break;

                       case 2:
                           input.logXmlObj = logXmlObj;
                           // Stage 2 checks the shared state against the parameter record. The log
                           // object is handed over before the check and taken back after it.
                           input.checkExaminationFile_3_4(globalObj.shareD, paramClalim);
                           logXmlObj = input.logXmlObj;
                           break;

                       case 3:
                           // Stage 3 builds doorStepObj from the request, the parameter record,
                           // the pinpad fallback flag, shareD and the path, then runs all its
                           // doorstep checks. Its manpik code chooses the checker used in stage 4.
                           doorStepObj = new clsDoorStepExamination(inputObj, paramClalim, pinpad.fallback,
                               globalObj.shareD, path);
                           doorStepObj.logXmlObj = logXmlObj;
                           doorStepObj.checkAllDoorStepExam();
                           logXmlObj = doorStepObj.logXmlObj;
                           break;

                       case 4:
                           clsCreditCompany clsCreditCompanyObj ;
                           // The issuer code from stage 3 selects a company-specific checker, and
                           // any code without its own case uses the default checker. The checker's
                           // manpikD result feeds stage 5 and the spType and cardType output
                           // fields.
                           switch ((Company)doorStepObj.manpik.code)
                           {
                               case Company.LANRITOR:
                                   clsCreditCompanyObj = new clsLanritor(inputObj, globalObj.shareD, doorStepObj,
                                       path);
                                   break;

                               case Company.DINERS:
                                   clsCreditCompanyObj = new clsCaal(inputObj, globalObj.shareD, doorStepObj, path);
                                   break;

                               case Company.LEUMICARD:
                                   clsCreditCompanyObj = new clsLeumicard(inputObj, globalObj.shareD, doorStepObj,
                                       path);
                                   break;

                               case Company.TOURIST_CARD:
                                   clsCreditCompanyObj = new clsTourist(inputObj, globalObj.shareD, doorStepObj,
                                       path);
                                   break;

                               default:
                                   clsCreditCompanyObj = new clsFuture(inputObj, globalObj.shareD, doorStepObj, path);
                                   break;
                           }

                           clsCreditCompanyObj.logXmlObj = logXmlObj;
                           clsCreditCompanyObj.check();
                           logXmlObj = clsCreditCompanyObj.logXmlObj;
                           manpikD = clsCreditCompanyObj.manpikD;
                           break;

                       case 5:
                           glob.logXmlObj = logXmlObj;
                           // Stage 5 runs the global examination with the doorstep and manpik data
                           // and the pinpad's CVM-required limit. inputObj is passed by ref, so
                           // this stage can change the request.
                           glob.globalExamination(doorStepObj, manpikD, ref inputObj, pinpad.cvmRequiredLimit);
                           logXmlObj = glob.logXmlObj;
                           break;
                   }
               }
               
               // For parameter J Master, a request still at START_G stops examining here. If any
               // reason bit is set, status becomes READY_CEILING when the ceiling bit is the only
               // one on, and READY_REASON otherwise. With no reason bits the status stays START_G.
               // A request no longer at START_G has bTelAuthAbility cleared.
               if (parameterj.Equals(ModelData.ParameterJ.Master))
               {
                   if (globalObj.shareD.ashStatus.Equals(ErrorGlobal.START_G))
                   {
                       globalObj.shareD.bStopExamine = true;
                       if (!globalObj.shareD.isAshReasonEmpty())
                       {

                           if (globalObj.shareD.ashReasonOnlyCeilingBitOn())
                           {
                               globalObj.shareD.status = ErrorGlobal.READY_CEILING;
                               globalObj.shareD.ashStatus = ErrorGlobal.READY_CEILING;
                           }

                           else
                           {
                               globalObj.shareD.status = ErrorGlobal.READY_REASON;
                               globalObj.shareD.ashStatus = ErrorGlobal.READY_REASON;
                           }
                       }
                   }
                   else
                   {
                       globalObj.shareD.bTelAuthAbility = false;
                   }
               }
               // For parameter J Dial, a request still at START_G whose integrated value is not
               // "0" ends as READY_OFFLINE with the stop flag set.
               if (parameterj.Equals(ModelData.ParameterJ.Dial))
               {
                   if (globalObj.shareD.ashStatus.Equals(ErrorGlobal.START_G) && !globalObj.shareD.integrated.Equals("0"))
                   {
                       globalObj.shareD.bStopExamine = true;
                       globalObj.shareD.status = ErrorGlobal.READY_OFFLINE;
                       globalObj.shareD.ashStatus = ErrorGlobal.READY_OFFLINE;
                   }
               }

               // While examination is still open and the request carries an authorisation number
               // that either has manpik code 7 or is not a neutral number, the pinpad's risk
               // checks are set by hand. Black list, floor limit and force online are turned off
               // and random selection is turned on. In every other case, including a stopped
               // examination, updateAshraitDecision sets them.
               if (!globalObj.shareD.bStopExamine)
               {
                   if ((!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Equals("7")) || (!inputObj.authorizationNo.Trim().Equals("") && !globalObj.shareD.bNeutralAuthNumber))
                   {
                       pinpad.bBlackList = false;
                       pinpad.bFloorLimit = false;
                       pinpad.bRandomSelection = true;
                       pinpad.bForceOnline = false;
                       // With code 7, random selection is also turned off and the reasons and
                       // offline demands are cleared. An AUTO_TERMINAL reason is checked before
                       // the clear and restored afterwards with the TERMINAL_MANUAL_CASE demand.
                       // The pinpad's blockade result is then marked as ignored.
                       if (inputObj.authorizationCodeManpik.Equals("7"))
                       {
                           pinpad.bRandomSelection = false;
                           bool bchek = globalObj.shareD.ashReasonBitOn(ModelData.AshReason.AUTO_TERMINAL);
                           globalObj.shareD.clearAshReason();
                           globalObj.shareD.clearServeroffdemand();
                           if (bLog)
                           {
                               logXmlObj.startChildTag("EXAMINE_11_5");
                               logXmlObj.addInformationTag("ביצוע איפוס כל הדרישות ליציאה לשאילתא במידה והיו", "", 1);
                           }
                           if (bchek)
                           {
                               globalObj.shareD.ashReason = AshReason.AUTO_TERMINAL;
                               globalObj.shareD.serverOffDemand = ServerOffMsg.TERMINAL_MANUAL_CASE ;
                               if (bLog)
                               {
                                   logXmlObj.addChild2Tag(clsDescription.getAuthDescriptionTag(AshReason.AUTO_TERMINAL));
                                   logXmlObj.addChild2Tag(clsDescription.getServerOffDemandDescriptionTag(ServerOffMsg.TERMINAL_MANUAL_CASE , "9_3_1"));
                               }
                           }
                           pinpad.bIgnorePP = true;
                       }
                       if (bLog)
                       {
                           logXmlObj.startChildTag("updateAshraitDecision");
                           logXmlObj.addChild2Tag(clsDescription.getDescriptionTag("updateAshraitDecision"));
                           logXmlObj.addInformationTag("bBlackList = " + pinpad.bBlackList.ToString(), "", 2);
                           logXmlObj.addInformationTag("bFloorLimit = " + pinpad.bFloorLimit.ToString(), "", 2);
                           logXmlObj.addInformationTag("bRandomSelection = " + pinpad.bRandomSelection.ToString(), "", 2);
                           logXmlObj.addInformationTag("bForceOnline = " + pinpad.bForceOnline.ToString(), "", 2);
                       }
                   }
                   else
                   {
                       updateAshraitDecision(ref pinpad, ref globalObj, ref logXmlObj);
                   }
               }
               else
               {
                   updateAshraitDecision(ref pinpad, ref globalObj, ref logXmlObj);
               }
               // Passes the partial-approval bit to the pinpad. bIgnorePP is also set when the
               // IGNORE_CARD_BLOCKADE bit is on, but a value that is already true is never cleared
               // here.
               pinpad.bAshReason22 = globalObj.shareD.ashReasonBitOn(ModelData.AshReason.PARTIAL_APPROVAL);
               if (!pinpad.bIgnorePP)
                   pinpad.bIgnorePP = globalObj.shareD.ashReasonBitOn(ModelData.AshReason.IGNORE_CARD_BLOCKADE);
               // Any final ashStatus other than START_G declines the pinpad transaction offline.
               // Outside Master mode, bTelAuthAbility is cleared as well.
               if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.START_G))
               {
                   pinpad.txnOutcome = PTxCore.TxnOutcome.DeclinedOffline;
                   if (!parameterj.Equals(ModelData.ParameterJ.Master))
                   {
                       globalObj.shareD.bTelAuthAbility = false;
                   }
               }
               // A sale, or a code-7 authorisation that carries both an authorisation number and
               // field 55 data, also sets bIgnorePP.
               if (tranType.Equals(TranType.Sale) ||
                   (!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Equals("7") &&
                   !inputObj.field55.Trim().Equals("")))
               {
                       pinpad.bIgnorePP = true;
               }
               // Field 55 data is handed to the pinpad with endTransaction 1 for code-7
               // authorisations with a number and for completions.
               if (!inputObj.field55.Trim().Equals(""))
               {
                   if ((!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Equals("7"))|| mti.Equals(Mti.AuthCompletion))
                   {
                       pinpad.field55 = inputObj.field55;
                       pinpad.endTransaction = 1;
                   }
               }
               // Copies shareD's reason bytes into the pinpad array, using the pinpad array's
               // length as the count. If the shared array is shorter, BlockCopy throws, and the
               // outer catch reports that as EXCEPTION.
               Buffer.BlockCopy(globalObj.shareD.ashreas, 0, pinpad.ashreas, 0, pinpad.ashreas.Length);

               // Pinpad fields go to the output first. Completions also get the AshStartFp update,
               // using the same doorstep and pinpad data.
               glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, doorStepObj, pinpad, null, null,0);
               if (mti.Equals(Mti.AuthCompletion))
               {
                   glob.updateOutputObj(SourceUpdate.AshStartFp, inputObj, doorStepObj, pinpad, null, null ,0);
               }
               // spType and cardType are written only when manpikD holds a value other than
               // UNKNOWN and -1.
               if (!manpikD.spType.Equals(SpType.UNKNOWN))
               {
                   globalObj.outputObj.spType.setOField("spType", ((int)manpikD.spType).ToString());
               }
               if (!manpikD.card_type.Equals(-1))
               {
                   globalObj.outputObj.cardType.setOField("cardType", manpikD.card_type.ToString());
               }

               globalObj.outputObj.panEntryMode.setOField("panEntryMode",inputObj.panEntryMode);
               globalObj.outputObj.expirationDate.setOField("expirationDate", inputObj.pan.expirationDate);
               
               // doorStepObj is still null when examination stopped before stage 3, so the
               // doorstep output update is skipped.
               if (doorStepObj != null)
               {
                   glob.updateOutputObj(SourceUpdate.AshStart_OutputObj, inputObj, doorStepObj, null, null, null ,0);
               }
               // The final stop flag and codes are copied back onto the pinpad, so the caller sees
               // the same values as shareD.
               pinpad.bStopExamine = globalObj.shareD.bStopExamine;
               pinpad.status = globalObj.shareD.status;
               pinpad.ashStatus = globalObj.shareD.ashStatus;
               // When integrated is non-zero, result packs the two values into one number:
               // creditTerms 3 with integrated 2 gives 3 * 10 + 2 = 32. Both values are read from
               // glob's data-layer output object.
               if (Convert.ToInt32(glob.dal.outputObj.integrated.valueTag) != 0)
               {
                   pinpad.result = Convert.ToInt32(glob.dal.outputObj.creditTerms.valueTag) * 10 + Convert.ToInt32(glob.dal.outputObj.integrated.valueTag);
               }
               if( bLog)
               {
                   DateTime dtEnd = System.DateTime.Now;
                   // The closing log line takes ashStatus from glob's data-layer shared state.
                   logXmlObj.addChild1Tag("TimeEnd", dtEnd.Hour + ":" + dtEnd.Minute + ":" + dtEnd.Second + ":" + dtEnd.Millisecond + " status=" + (int)(glob.dal.shareD.ashStatus));
                   logXmlObj.close();
               }
           }
           catch (Exception ex)
           {
               // Any exception ends the request as EXCEPTION, with its message stored and the stop
               // flag set. Only the pinpad-side output update runs, and it is given a null pinpad.
               globalObj.shareD.sException = ex.Message;
               globalObj.shareD.ashStatus = ErrorGlobal.EXCEPTION;
               globalObj.shareD.status = ErrorGlobal.EXCEPTION;
               globalObj.shareD.bStopExamine = true;
               glob.updateOutputObj(SourceUpdate.AshStartPinpad, inputObj, null, null, null, null ,0);
               return (int)globalObj.shareD.ashStatus;
           }
           finally
           {
               // Runs on every exit, early returns included. A requestObj setting of "null", in
               // any case, drops the data layer's request object.
               string str = ConfigurationManager.AppSettings["requestObj"];
               if (str != null && str.Trim().ToLower().Equals("null"))
               {
                   glob.dal.requestObj = null;
               }
               // GarbageCollection defaults to "true" when the setting is absent. When it is true,
               // a full collection is forced, except in bHachatam mode.
               string str1 = ConfigurationManager.AppSettings["GarbageCollection"];
               if (str1 == null)
               {
                   str1 = "true";
               }
               if (str1.ToLower().Equals("true"))
               {
                   if (!bHachatam)
                   {
                       GC.Collect();
                   }
               }
           }
            // Reached only when the try block finishes without returning. The result is shareD's
            // final ashStatus, which has already been copied onto the pinpad.
            return (int)globalObj.shareD.ashStatus;
       }
        }
    }
