/*
 * Runs a payment transaction from a caller's input through a card pinpad and the "ash" steps
 * (start, optional DCC, authorization, end), and fills a shared clsGlobal whose output status
 * becomes the returned code. AshGen and AshGenXml are the entry points: both call AshGenObj, which
 * picks between a step-by-step pinpad flow, the all-in-one AshFull, or a retry loop when code 433
 * comes back. ForceStop moves status between the pinpad object and globalObj.shareD, builds the
 * output, and closes the pinpad session as failed. The public AshPinPad* methods expose the same
 * steps separately, and callers must keep the order start, then DCC, then process.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using EmvPinpad;
using ModelData;
using TELNOVO.PaymentTransactionEngine;
using static TELNOVO.PaymentTransactionEngine.PTxCore;

namespace EmvInterface
{
    [ComVisible(true)]
    [ProgId("EmvInterface.clsRequestTreatment")]
    [Guid("17B60332-41E5-4384-950B-79B489D05298"),
    ClassInterface(ClassInterfaceType.None)]

    public partial class clsRequestTreatment : IInterfaceEmv
    {
        /// <summary>
        /// Holds only the filtered port name that the setter produces.
        /// </summary>
        private string _serialCommPort;
        public string serialCommPort
        {
            get { return _serialCommPort; }
            // Keeps only characters from 32 to 127, so "COM3\r\n" is stored as "COM3"; a null
            // value throws on value.Length.
            set
            {
                // allow only ascii (range 32-127 )
                StringBuilder sb = new StringBuilder(value.Length);
                foreach (char c in value)
                {
                    if (c <= 127 && c >= 32)
                        sb.Append(c);
                }

                _serialCommPort = sb.ToString();
            }

        }
        public clsPinPad.pinpadType pinpadDriverType { get; set; }
        public string pinpadIpAddress { get; set; }
        public int pinpadIpPort { get; set; }
        /// <summary>
        /// Passed to inputF.init and to every clsGlobalF built in ForceStop, so it must be set
        /// before any transaction runs.
        /// </summary>
        public clsPath path { get; set; }
        public string url { get; set; }

        /// <summary>
        /// Sets defaults of serial driver, empty address and URL, and port 0; the catch only
        /// rethrows.
        /// </summary>
        public clsRequestTreatment()
        {
            try
            {
                path = new clsPath();
                serialCommPort = "";
                pinpadDriverType = clsPinPad.pinpadType.serial;
                pinpadIpAddress = "";
                pinpadIpPort = 0;
                url = "";

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Main function for all ash type. Get the input obj an return the output in the global object 
        /// (All kinds of updates are at AshGenObj)
        /// Full transaction - All the ash's functions
        /// </summary>
        public int AshGen(clsInput inputObj, ref clsGlobal globalObj)
        {

            // Convert.ToInt32 on the enum gives its numeric value, which is returned if AshGenObj
            // throws.
            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);

            try
            {
                AshGenObj(inputObj, ref globalObj);
                // The result is the output ashStatus text parsed as an integer, so that tag must
                // hold digits.
                iRes = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);

            }
            catch (Exception ex)
            {
                // On an exception the output is marked "999" with the message, but the return
                // value stays errorUnknown.
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshGen " + ex.Message;
            }

            return iRes;
        }

        public int AshGenXml(string xmlStr, ref string xmlOutStr)
        {
            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
            xmlOutStr = "";
            // A fresh clsGlobal per call, so XML callers never see state left over from an earlier
            // transaction.
            clsGlobal globalObj = new clsGlobal();

            try
            {
                clsInput inputObj = new clsInput();

                inputObj.xmlStr = xmlStr;
                AshGenObj(inputObj, ref globalObj);
                xmlOutStr = globalObj.outputObj.xmlStr.valueTag;
                iRes = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
            }
            catch (Exception ex)
            {
                // On failure the output string carries the error text instead of XML.
                xmlOutStr = "AshGenXml " + ex.Message;
            }

            return iRes;
        }

        // This is the main function of automaticTransaction Ash
        // It takes the differen parts for different parts of ash general transactions...
        private void AshGenObj(clsInput inputObj, ref clsGlobal globalObj)
        {
            try
            {
                // Holds the step result that decides whether the pinpad loop repeats.
                int iRes;

                clsPinPad pinpad = null;

                clsInputF inputF = new clsInputF(inputObj);
                // The input is prepared once, before any pinpad or ash step reads inputObj.
                inputF.init(path, true);

                // The comparison ignores case, so "PinPad" and "pinpad" both take the pinpad
                // branch.
                if (inputObj.clientInputPan.ToLower().Equals("pinpad"))
                {
                    // Each pass makes a new clsPinPad; the loop repeats only while AshFull returns
                    // 433.
                    do
                    {

                        iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
                        pinpad = new clsPinPad();
                        

                        PinPadStart(ref inputObj, ref pinpad);
                        // A failed pinpad start ends the transaction here through ForceStop and
                        // AshEnd, without the finish call further down.
                        if (pinpad.bStopExamine == true)
                        {
                            if (!pinpad.sException.Trim().Equals(""))
                            {
                                globalObj.outputObj.ashStatusDes.valueTag = pinpad.sException;
                            }
                            ForceStop(inputObj, pinpad, ref globalObj, true);
                            AshEnd(inputObj, ref pinpad, ref globalObj);
                            return;
                        }

                        // card manual - info need to be fill to "input"
                        if (Convert.ToInt32(inputObj.panEntryMode).Equals(40) || (Convert.ToInt32(inputObj.panEntryMode).Equals(5) || Convert.ToInt32(inputObj.panEntryMode).Equals(7)))
                        {

                            // Entry modes 40, 5 and 7 run each ash and pinpad step separately
                            // instead of through AshFull.
                            AshStart(inputObj, ref pinpad, ref globalObj);


                            // A parameterJ of "2" stops after AshStart, passing false so status
                            // flows from the shared data to the pinpad.
                            if (inputObj.parameterJ == "2")
                            {
                                ForceStop(inputObj, pinpad, ref globalObj, false);
                                AshEnd(inputObj, ref pinpad, ref globalObj);
                                return;
                            }


                            // Pinpad authorization must come before AshAuth, which reads what the
                            // pinpad collected.
                            PinPadAuth(inputObj, ref pinpad);
                            if (pinpad.bStopExamine == true)
                            {
                                ForceStop(inputObj, pinpad, ref globalObj, true);
                                AshEnd(inputObj, ref pinpad, ref globalObj);
                                return;
                            }


                            AshAuth(inputObj, ref pinpad, ref globalObj);

                            PinPadEnd(inputObj, ref pinpad);
                            AshEnd(inputObj, ref pinpad, ref globalObj);
                        }
                        else
                        {

                            // AshFull receives this pinpad, so any 433 retry starts with a new one
                            // on the next pass.
                            iRes = AshFull(inputObj, pinpad, ref globalObj);
                            if (iRes == 433)
                            {
                                inputObj.clientInputPan = "PinPad";
                            }
                            PinPadEnd(inputObj, ref pinpad);
                        }

                        // The pinpad reports success only when the shared ash status equals
                        // Success; any other status finishes it as failed.
                        if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.Success))
                        {
                            PinPadFinishTransaction(inputObj, pinpad, false);
                        }
                        else
                        {
                            PinPadFinishTransaction(inputObj, pinpad, true);
                        }

                    }
                    while (iRes == 433);

                    return;
                }

                // Without the pinpad branch, pinpad is null here; AshFull creates its own and the
                // caller's variable stays null.
                iRes = AshFull(inputObj, pinpad, ref globalObj);

                if (iRes == 433)
                {
                    AshEnd(inputObj, ref pinpad, ref globalObj);
                }
                return;

            }
            catch
            {
                throw;
            }
        }


        // stop for technical error (in pinpad or in ash)
        // or stop becouse timeOut.
        public int ForceStop(clsInput inputObj, clsPinPad pinpad, ref clsGlobal globalObj, bool StopForPPError)
        {

            // Returns the output ashStatus after the stop, and never returns Success.
            int res = Convert.ToInt32(ErrorGlobal.errorUnknown);

            try
            {


                // The flag sets the direction of the status copy: pinpad to shared data for a
                // pinpad error, shared data to pinpad for an ash error or timeout; a source status
                // of errOther is not copied.
                if (StopForPPError == true)// PINpad technical error
                {
                    if (!pinpad.ashStatus.Equals(ErrorGlobal.errOther))
                    {
                        globalObj.shareD.ashStatus = pinpad.ashStatus;
                        globalObj.shareD.status = pinpad.status;
                    }
                }
                else// Ash Technical error / Time-Out.
                {
                    if (!globalObj.shareD.ashStatus.Equals(ErrorGlobal.errOther))
                    {
                        pinpad.ashStatus = globalObj.shareD.ashStatus;
                        pinpad.status = globalObj.shareD.status;
                    }
                }

                clsGlobalF globalF = new clsGlobalF(globalObj, path);


                // The output is rebuilt from the pinpad object, so the status copy above must run
                // first.
                globalF.updateOutputObj(SourceUpdate.pinpad, inputObj, null, pinpad, null, null, 0);


                // Magnetic stripe reads add a separate magnetic error update.
                if (pinpad.cardEntryMode.Equals(CardEntryMethod.Msr))
                {
                    globalF.updateOutputObj(SourceUpdate.magneticError, inputObj, null, null, null, null, 0);
                }

                // The pinpad session is always ended and finished as a failure, whatever the
                // status.
                PinPadEnd(inputObj, ref pinpad);
                PinPadFinishTransaction(inputObj, pinpad, false);



                res = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
                // If the output still says Success, it is replaced with "999" and a fixed
                // description, and errorUnknown is returned.
                if (res == Convert.ToInt32(ErrorGlobal.Success))
                {
                    res = Convert.ToInt32(ErrorGlobal.errorUnknown);
                    globalObj.outputObj.status.valueTag = "999";
                    globalObj.outputObj.ashStatus.valueTag = "999";
                    globalObj.outputObj.ashStatusDes.valueTag = "ForceStop  סטאטוס תקין לפני סיום תהליך הבדיקה ";
                }




                return res;
            }
            catch (Exception)
            {
                throw;
            }
        }

        // ash commands with update transactions. (Full transaction)
        public int AshFull(clsInput inputObj, clsPinPad pinpad, ref clsGlobal globalObj)
        {

            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
            // Saves the pinpad status code from before AshStart so the finally block can restore
            // it.
            PTxEngineStateCode errorStatusFirstPhase = PTxEngineStateCode.Success;
            try
            {
                // The pinpad is not passed by ref, so one created here is not seen by the caller.
                if (pinpad == null)
                {
                    pinpad = new clsPinPad();
                }

                errorStatusFirstPhase = pinpad.statusCode;
                iRes = AshStart(inputObj, ref pinpad, ref globalObj);

                // Code 433 skips authorization and end and goes straight back to the caller, which
                // may retry.
                if (iRes == 433)
                {

                    return iRes;
                }
                // Field 55 is read before and after AshAuth. If the trimmed, case-ignored values
                // differ, AshEnd gets both joined, for example "AB" and "CD" give "ABCD", and
                // afterwards the pinpad keeps "CD".
                string field55Start = pinpad.field55;
                iRes = AshAuth(inputObj, ref pinpad, ref globalObj);

                string field55End = pinpad.field55;
                if ((field55Start.ToLower().Trim().Equals(field55End.ToLower().Trim())) == false)
                {
                    pinpad.field55 = field55Start + field55End;
                }

                iRes = AshEnd(inputObj, ref pinpad, ref globalObj);
                pinpad.field55 = field55End;


                // The result comes from the output status, not from AshEnd's return value.
                iRes = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
                return iRes;
            }
            catch (Exception ex)
            {
                iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshFull " + ex.Message;
                return iRes;
            }
            finally
            {
                // For these four codes, the pinpad is reset to errOther with stop cleared and its
                // earlier status code restored, so later steps continue instead of stopping.
                if (iRes.Equals(Convert.ToInt32(ErrorGlobal.finTranRace)) || iRes.Equals(Convert.ToInt32(ErrorGlobal.reTran)) || iRes.Equals(Convert.ToInt32(ErrorGlobal.reTran1)) || iRes.Equals(Convert.ToInt32(ErrorGlobal.errOther)))
                {
                    pinpad.bStopExamine = false;
                    pinpad.status = ErrorGlobal.errOther;
                    pinpad.ashStatus = ErrorGlobal.errOther;
                    pinpad.statusCode = errorStatusFirstPhase;
                }

            }

        }

        // ash commands


        public int AshPinPadStart(ref clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            // Runs the pinpad start and then AshStart, and returns the output ashStatus.
            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
            try
            {
                // If the pinpad start fails, AshStart is skipped and ForceStop's result is
                // returned.
                PinPadStart(ref inputObj, ref pinpad);

                if (pinpad.bStopExamine == true)
                {
                    iRes = ForceStop(inputObj, pinpad, ref globalObj, true);
                    return iRes;
                }

                AshStart(inputObj, ref pinpad, ref globalObj);
                iRes = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
                return iRes;
            }
            catch (Exception ex)
            {
                iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshPinPadStart " + ex.Message;
                // On an exception the "999" output is set first, and then ForceStop closes the
                // pinpad with status taken from the shared data.
                ForceStop(inputObj, pinpad, ref globalObj, false);
                return iRes;
            }
        }


        /// <summary>
        /// Runs the DCC step after AshPinPadStart. AshDcc fills globalObj.dccObj, which PinPadDcc
        /// then reads, and the return value is PinPadDcc's unless the pinpad asks to stop.
        /// </summary>
        public int AshPinPadDcc(ref clsInput inputObj, ref clsPinPad pinpad, ref clsGlobal globalObj)
        {
            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
            try
            {

                AshDcc(inputObj, ref pinpad, ref globalObj);

                // A stop request from the pinpad replaces the DCC result with ForceStop's.
                iRes = PinPadDcc(ref inputObj, ref pinpad, globalObj.dccObj);
                if (pinpad.bStopExamine == true)
                {
                    iRes = ForceStop(inputObj, pinpad, ref globalObj, true);
                    return iRes;
                }

            }
            catch (Exception ex)
            {
                iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshPinPadDcc " + ex.Message;
                ForceStop(inputObj, pinpad, ref globalObj, false);
            }

            return iRes;
        }


        /// <summary>
        /// Final step after AshPinPadStart and, if used, AshPinPadDcc. Authorizes on the pinpad,
        /// runs AshAuth and AshEnd, and then finishes the pinpad session.
        /// </summary>
        public int AshPinPadProcess(clsInput inputObj, clsPinPad pinpad, ref clsGlobal globalObj)
        {

            int iRes = Convert.ToInt32(ErrorGlobal.errorUnknown);
            try
            {
                // A pinpad authorization failure still runs AshEnd after ForceStop so the ash side
                // is closed.
                PinPadAuth(inputObj, ref pinpad);
                if (pinpad.bStopExamine == true)
                {
                    iRes = ForceStop(inputObj, pinpad, ref globalObj, true);
                    AshEnd(inputObj, ref pinpad, ref globalObj);
                    return iRes;
                }


                AshAuth(inputObj, ref pinpad, ref globalObj);

                PinPadEnd(inputObj, ref pinpad);
                AshEnd(inputObj, ref pinpad, ref globalObj);
                iRes = Convert.ToInt32(globalObj.outputObj.ashStatus.valueTag);
                // The pinpad is told the transaction succeeded only when the output status parses
                // to 0.
                PinPadFinishTransaction(inputObj, pinpad, iRes == 0);
                return iRes;
            }
            catch (Exception ex)
            {
                // On an exception the output is marked "999", but errorUnknown is returned and the
                // pinpad session is not finished.
                globalObj.outputObj.status.valueTag = "999";
                globalObj.outputObj.ashStatus.valueTag = "999";
                globalObj.outputObj.ashStatusDes.valueTag = "AshPinPadProcess " + ex.Message;

            }
            return iRes;
        }
    }


}
