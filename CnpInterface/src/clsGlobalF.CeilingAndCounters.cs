/*
 * Decides how a card transaction is treated against configured floor limits and records the
 * outcome in the shared state `dal.shareD` (status, ashStatus, ashReason, serverOffDemand,
 * bStopExamine), and also reads and advances per-terminal sequence numbers and per-brand counters
 * kept in XML files. checkLimitCeiling picks one ceiling lookup from the manpik and brand codes,
 * derives a floor, compares the amount with it and sets the server-off demand. checkPreAuthNumber
 * decides from the keyed-auth setting and an error-communication pass whether a preauthorization
 * number is demanded. The sequence and counter readers return the next value without saving it;
 * the matching set methods write it back to the same file. Most methods catch exceptions and
 * report them through status and sException rather than throwing.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Configuration;
using ModelData;
using DAL;
using Model;
using EmvTran;
using BLL;


namespace CnpInterface
{
    public partial class clsGlobalF 
    {
        /// <summary>
        /// Works only on shared state: each outcome is written to dal.shareD, and bStopExamine is
        /// set whenever the check should halt further examination. The three floors are derived
        /// together: floorAmount is the one compared with the amount, and it may be lowered to the
        /// UFL floor. shekelFloor and refundFloor keep the base floor, and shekelFloor is later
        /// reused for the offline-floor checks.
        /// </summary>
        private void checkLimitCeiling(
            ParmData infoP32,
            TouristParams infoP33,
            clsInput inputObj,
            clsManpikD manpikD,
            clsItem manpik,
            clsItem brand,
            int usdRate
            )
        {
            try
            {
                clsInputF inputObjF = new clsInputF(inputObj);
                PanEntryMode panEntryMode = (PanEntryMode)inputObjF.getInt32Value(inputObj.panEntryMode);
                TranType tranType = (TranType)inputObjF.getInt32Value(inputObj.tranType);
                CreditTerms creditTerms = (CreditTerms)inputObjF.getInt32Value(inputObj.creditTerms);
                int currency = inputObjF.getInt32Value(inputObj.currency);
                int amount = inputObjF.getInt32Value(inputObj.amount);
                Mti mti = (Mti)inputObjF.getInt32Value(inputObj.mti);
                int tip = inputObjF.getInt32Value(inputObj.tip);
                // A negative tip is treated as zero so it cannot lower the amount compared with
                // the floor.
                if (tip < 0) { tip = 0; }



                // Only Debit, DebitRefund, balanceInquiry and PreAuthRequest are checked, and an
                // FCT message skips the check whatever its type.
                if ((
                    !tranType.Equals(TranType.Debit) &&
                    !tranType.Equals(TranType.DebitRefund) &&
                    !tranType.Equals(TranType.balanceInquiry) &&
                    !tranType.Equals(TranType.PreAuthRequest)
                    ) || mti.Equals(Mti.FCT))
                {
                    return;
                }

                ErrorGlobal status = ErrorGlobal.NONE;
                int uflFloor = -1;
                int shekelFloor = -1;
                int refundFloor = -1;
                int floorAmount = -1;
                int floorMethod = -1;
                int amntToCmp = -1;
                bool bCheckStndOrdrCeil = false;
                bool bCheckAmount = true;


                clsCeilDetails ceilD = new clsCeilDetails();


                // A preauthorization request that already carries an ASH reason goes straight to a
                // manual agent, and no ceiling is looked up.
                if (!dal.shareD.isAshReasonEmpty() &&
                    tranType.Equals(TranType.PreAuthRequest)
                    )
                {
                    dal.shareD.status = ErrorGlobal.Global_SeeTransactionManualAgent;
                    dal.shareD.ashStatus = ErrorGlobal.PreAuthUndone;
                    dal.shareD.bStopExamine = true;
                    byte[] ashreas = dal.shareD.ashreas;
                    return;
                }


                // With manpik code 0 the ceiling is looked up by brand alone, and the UFL method
                // comes from the tourist parameters. Any lookup status other than ERR_GLOBAL_0
                // stops the check here.
                if (manpik.code.Equals(0))
                {
                    Ceiling_4_4Ex ceil = new Ceiling_4_4Ex(dal.shareD, gPath.parm);
                    ceil.isExist(brand.code);

                    status = ceil.status;
                    ceilD = ceil.ceilD;
                    if (!status.Equals(ErrorGlobal.ERR_GLOBAL_0))
                    {
                        dal.shareD.ashStatus = ceil.status;
                        dal.shareD.status = status;
                        dal.shareD.bStopExamine = true;
                    }

                    floorMethod = infoP33.UFL;
                }
                else
                {
                    // With brand code 0 the lookup uses the floor number and manpik code.
                    if (brand.code.Equals(0))
                    {
                        Ceiling_4_1Ex ceil = new Ceiling_4_1Ex(dal.shareD, gPath.parm);
                        ceil.isExist(manpikD.floorNo, manpik.code);

                        status = ceil.status;
                        ceilD = ceil.ceilD;
                        // Here, and in case 1, ERR_GLOBAL_191 (no entry) does not stop the check.
                        // ceilD then keeps whatever the lookup returned, and line 235 catches a
                        // floor left at -1.
                        if (!status.Equals(ErrorGlobal.ERR_GLOBAL_0) && !status.Equals(ErrorGlobal.ERR_GLOBAL_191))
                        {
                            dal.shareD.ashStatus = ceil.status;
                            dal.shareD.status = status;
                            dal.shareD.bStopExamine = true;
                        }

                    }
                    else
                    {
                        // When both codes are set, floor_method picks the lookup: 0 uses manpik
                        // and brand, and 1 adds the floor number. Any other value is reported as a
                        // missing message.
                        switch (infoP32.floor_method)
                        {
                            case 0:
                                Ceiling_4_2Ex ceil_2 = new Ceiling_4_2Ex(dal.shareD, gPath.parm);
                                ceil_2.isExist(manpik.code, brand.code);

                                status = ceil_2.status;
                                ceilD = ceil_2.ceilD;
                                if (!status.Equals(ErrorGlobal.ERR_GLOBAL_0))
                                {
                                    dal.shareD.ashStatus = ceil_2.status;
                                    dal.shareD.status = status;
                                    dal.shareD.bStopExamine = true;
                                }
                                break;
                            case 1:
                                Ceiling_4_3Ex ceil_3 = new Ceiling_4_3Ex(dal.shareD, gPath.parm);
                                ceil_3.isExist(manpikD.floorNo, manpik.code, brand.code);

                                status = ceil_3.status;
                                ceilD = ceil_3.ceilD;
                                if (!status.Equals(ErrorGlobal.ERR_GLOBAL_0) && !status.Equals(ErrorGlobal.ERR_GLOBAL_191))
                                {
                                    dal.shareD.ashStatus = ceil_3.status;
                                    dal.shareD.status = status;
                                    dal.shareD.bStopExamine = true;
                                }
                                break;
                            default:
                                dal.shareD.status = ErrorGlobal.GLOBAL_MISSING_123_MESG;
                                dal.shareD.ashStatus = ErrorGlobal.GLOBAL_MISSING_123_MESG;
                                dal.shareD.bStopExamine = true;
                                break;
                        }

                    }

                    // In every non-tourist branch the UFL method is read from infoP32, including
                    // when floor_method was not 0 or 1.
                    floorMethod = infoP32.UFL;
                }
                // bStopExamine is shared state, so this also returns if an earlier step had
                // already set it.
                if (dal.shareD.bStopExamine) return;

                // Direct-credit deals use the CNP floors, other deals use the shekel floors, and
                // refunds take the refund variant in both cases.
                if (dal.shareD.dealType.Equals(DealType.DirectCredit))
                {
                    if (tranType.Equals(TranType.DebitRefund))
                    {
                        floorAmount = ceilD.refundCnpFloor;
                    }
                    else
                    {
                        floorAmount = ceilD.cnpFloor;
                    }
                }
                else
                {
                    if (tranType.Equals(TranType.DebitRefund))
                    {
                        floorAmount = ceilD.refundFloor;
                    }
                    else
                    {
                        floorAmount = ceilD.shekelFloor;
                    }
                }
                // Both copies keep the base floor before any UFL lowering; the later steps compare
                // against them and report from them.
                shekelFloor = floorAmount;
                refundFloor = floorAmount;

                // UFL methods 1 and 2 compare against the lower of the base floor and the UFL
                // floor. For example, base 500 and UFL 300 give 300, while the two copies stay
                // 500.
                if (floorMethod.Equals(1) ||
                    floorMethod.Equals(2))
                {
                    if (tranType.Equals(TranType.DebitRefund))
                    {
                        uflFloor = ceilD.refundUflFloor;
                    }
                    else
                    {
                        uflFloor = ceilD.uflFloor;
                    }
                    if (uflFloor < floorAmount) floorAmount = uflFloor;

                }
                else
                {

                    // With no UFL method, the entry mode alone sets the demand. A non-immediate
                    // manual entry asks for a signature with imprint. A manual entry without PIN
                    // or through MPOS, with manpik code 0, then replaces that with signature
                    // without transaction reference, because it is assigned later.
                    if (!creditTerms.Equals(CreditTerms.Immediate))
                    {
                        if (
                            panEntryMode.Equals(PanEntryMode.PINpad_PanManual) ||
                            panEntryMode.Equals(PanEntryMode.ISOSwitch_PanManual_NoPIN) ||
                            panEntryMode.Equals(PanEntryMode.MPOS_PanManual_NoPIN) ||
                            panEntryMode.Equals(PanEntryMode.MPOS_PanManual_10) ||
                            panEntryMode.Equals(PanEntryMode.ISOSwitch_PanManual_SignatureOBSOLETE_OLD) ||
                            panEntryMode.Equals(PanEntryMode.NtrtPinLess)
                            )
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.SignWithImprint;
                        }


                    }
                    if (
                        panEntryMode.Equals(PanEntryMode.ISOSwitch_PanManual_NoPIN) ||
                        panEntryMode.Equals(PanEntryMode.MPOS_PanManual)
                        )
                    {
                        if (manpik.code.Equals(0))
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.SignWithoutTransactionReference;
                        }
                    }
                }

                // A debit with a standing-order number replaces all three floors with the
                // standing-order floor, including any UFL floor chosen above.
                if (tranType.Equals(TranType.Debit) && inputObjF.getInt32Value(inputObj.stndOrdrNo) > 0)
                {
                    bCheckStndOrdrCeil = true;
                    floorAmount = ceilD.stndOrdrFloor;
                    shekelFloor = ceilD.stndOrdrFloor;
                    refundFloor = floorAmount;
                }

                // ashStatus takes the lookup's own status, which here can be ERR_GLOBAL_0 or
                // ERR_GLOBAL_191, so the reason the floor was missing is kept.
                if (floorAmount.Equals(-1))
                {
                    dal.shareD.bStopExamine = true;
                    dal.shareD.status = ErrorGlobal.Invalid_ASH_Details;
                    dal.shareD.ashStatus = status;
                    return;
                }

                // Floors are stored unscaled and the amount is compared with them times 100, so a
                // floor of 500 is compared as 50000.
                floorAmount = floorAmount * 100;
                shekelFloor = shekelFloor * 100;
                refundFloor = refundFloor * 100;

                if (currency.Equals(840))//usd
                {
                    // For USD the amount plus tip is converted with usdRate, which is taken as the
                    // rate times 100. For example, amount 10000 and tip 0 at usdRate 370 gives
                    // 10000*370/100 = 37000. The product is computed as long and capped at
                    // int.MaxValue, and the division truncates.
                    amntToCmp = (int)Math.Min((((long)amount + tip) * usdRate) / 100, int.MaxValue);
                }
                else
                {
                    amntToCmp = (amount + tip);
                }


                // Equal to the floor counts as within it; only a strictly larger amount takes this
                // branch.
                if (amntToCmp > floorAmount)//over floor
                {
                    if (bCheckStndOrdrCeil)
                    {
                        dal.shareD.ashReason = AshReason.StndOrdrError;
                        dal.shareD.serverOffDemand = ServerOffMsg.ReferToIssuer;
                        bCheckAmount = false;
                    }
                    else
                    {
                        // Only methods 0, 1 and 2 set a demand; any other method leaves
                        // serverOffDemand as it was, but ashReason is still set below.
                        switch (floorMethod)
                        {
                            case 0:
                                if (tranType.Equals(TranType.DebitRefund))
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.ReferToIssuer;
                                }
                                else
                                {
                                    if (
                                        !creditTerms.Equals(CreditTerms.Immediate) &&
                                        !panEntryMode.Equals(PanEntryMode.ISOSwitch_PanManual_NoPIN)
                                        )
                                    {
                                        dal.shareD.serverOffDemand = ServerOffMsg.SignWithImprint;
                                    }

                                }
                                bCheckAmount = false;
                                break;
                            // Method 1 compares the amount again with the base floor. With base
                            // 500 and UFL 300, amount 40000 passes the UFL floor 30000 but not the
                            // base 50000, and gets a transaction reference; 60000 gets no
                            // reference. Only this case leaves bCheckAmount true.
                            case 1:
                                if (amntToCmp > shekelFloor)
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.SignWithoutTransactionReference;
                                    floorAmount = 0;
                                }
                                else
                                {
                                    dal.shareD.serverOffDemand = ServerOffMsg.SignWithTransactionReference;
                                }
                                break;
                            case 2:
                                dal.shareD.serverOffDemand = ServerOffMsg.SignWithoutTransactionReference;
                                bCheckAmount = false;
                                break;
                        }

                        // A preauthorization over the floor gets a demand but no TransactionLimit
                        // reason.
                        if (!tranType.Equals(TranType.PreAuthRequest))
                        {
                            dal.shareD.ashReason = AshReason.TransactionLimit;
                        }
                    }
                }
                else if (bCheckStndOrdrCeil)
                {
                    // A standing-order debit within its floor still gets a demand, so it is never
                    // left unset.
                    dal.shareD.serverOffDemand = ServerOffMsg.SignWithTransactionReference;
                }



                // These two offline-floor checks run after the floor decision and overwrite
                // serverOffDemand, so for immediate credit terms the immediate offline floor
                // decides the demand. The manual-entry check below can then overwrite it again.
                if (creditTerms.Equals(CreditTerms.Immediate))
                {
                    shekelFloor = ceilD.debitImmOfflineFloor * 100;

                    if (amntToCmp > shekelFloor)
                    {
                        dal.shareD.serverOffDemand = ServerOffMsg.ReferToIssuer;
                    }
                    else
                    {
                        dal.shareD.serverOffDemand = ServerOffMsg.SignWithTransactionReference;
                    }
                }
                // A manual entry without PIN or through MPOS with a nonzero manpik code is finally
                // judged against the offline floor, and this result wins over all earlier demands.
                if (
                    panEntryMode.Equals(PanEntryMode.ISOSwitch_PanManual_NoPIN) ||
                    panEntryMode.Equals(PanEntryMode.MPOS_PanManual)
                    )
                {

                    if (!manpik.code.Equals(0))
                    {
                        shekelFloor = ceilD.clOfflineFloor * 100;
                        if (amntToCmp > shekelFloor)
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.SignWithoutTransactionReference;
                        }
                        else
                        {
                            dal.shareD.serverOffDemand = ServerOffMsg.SignWithTransactionReference;
                        }
                    }
                }

                // saveFloor is the base floor times 100 (or the standing-order floor), not the
                // UFL-lowered one; a base of 500 is written as "50000".
                int saveFloor = refundFloor;
                if (!bCheckAmount && !((ModelData.ParameterJ)inputObjF.getInt32Value(inputObj.parameterJ)).Equals(ModelData.ParameterJ.PrmObsolete))
                {
                    refundFloor = 0;
                }


                // Only for PrmObsolete is the floor written into the request's authorized amount
                // in field 90.
                if (((ModelData.ParameterJ)inputObjF.getInt32Value(inputObj.parameterJ)).Equals(ModelData.ParameterJ.PrmObsolete))
                {
                    dal.requestObj.originalData_90.authorizedAmount.value = saveFloor.ToString();
                }

            }
            catch (Exception ex)
            {
                // bStopExamine is not set here, so callers see the failure only through status and
                // sException.
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
        }


        /// <summary>
        /// Keeps the status and ashStatus already set unless a missing authorization number must
        /// stop the transaction. The number counts as not mandatory when none was entered, or when
        /// one was entered with authorization code manpik "7".
        /// </summary>
        private void checkPreAuthNumber(
            ParmData infoP32,
            TouristParams infoP33,
            clsInput inputObj,
            clsManpikD manpikD,
            clsItem manpik
            )
        {
            try
            {
                bool bNotMandatory = false;
                int keyed_auth = -1;

                // A null authorizationNo makes Trim throw; the catch below then reports it as an
                // exception.
                if (inputObj.authorizationNo.Trim().Equals(""))
                {
                    bNotMandatory = true;
                }
                if (!inputObj.authorizationNo.Trim().Equals("") &&
                    inputObj.authorizationCodeManpik.Equals("7"))
                {
                    bNotMandatory = true;
                }

                // The keyed-auth setting comes from the tourist parameters when manpik code is 0,
                // otherwise from infoP32.
                if (manpik.code.Equals(0))
                {
                    keyed_auth = infoP33.keyed_auth;
                }
                else
                {
                    keyed_auth = infoP32.keyed_auth;
                }


                // keyed_auth 0 disables telephone authorization. A transaction that needs the
                // number is then stopped as unconfirmed, before any communication handling runs.
                if (keyed_auth.Equals(0))
                {
                    dal.shareD.bTelAuthAbility = false;
                    if (!bNotMandatory)
                    {
                        dal.shareD.status = ErrorGlobal.Global_SeeTransactionManualAgent;
                        dal.shareD.ashStatus = ErrorGlobal.PreAuthUnConfirmed;
                        dal.shareD.bStopExamine = true;
                        return;
                    }
                }

                // status and ashStatus are saved because handlingInErrCommunication changes
                // ashStatus and its result is read from it. Only these two fields are put back
                // afterwards.
                ErrorGlobal statusSave = dal.shareD.status;
                ErrorGlobal ashStatusSave = dal.shareD.ashStatus;
                ErrorGlobal testStatus;

                handlingInErrCommunication();
                testStatus = dal.shareD.ashStatus;

                // OK, NotFoundInASH and PreAuthFound are accepted outcomes. Any other ashStatus
                // disables telephone authorization and stops a transaction that needs the number.
                switch (testStatus)
                {
                    case ErrorGlobal.OK:
                    case ErrorGlobal.NotFoundInASH:
                    case ErrorGlobal.PreAuthFound:
                        if (!bNotMandatory)
                        {
                            dal.shareD.ashReason = AshReason.TransactionLimit_2;
                        }
                        dal.shareD.status = statusSave;
                        dal.shareD.ashStatus = ashStatusSave;
                        break;
                    // When the number is not mandatory, a failed outcome still leaves telephone
                    // authorization off, but the saved statuses are restored and the examination
                    // goes on.
                    default:
                        dal.shareD.bTelAuthAbility = false;
                        if (!bNotMandatory)
                        {
                            dal.shareD.status = ErrorGlobal.MustSendRequestToAsh;
                            dal.shareD.ashStatus = ErrorGlobal.PreAuthManual;
                            dal.shareD.bStopExamine = true;
                        }
                        else
                        {
                            dal.shareD.status = statusSave;
                            dal.shareD.ashStatus = ashStatusSave;
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
        }


        /// <summary>
        /// Returns the next sequence number for sTermNo without saving it; setTermSeq stores it
        /// later. A missing entry gives "1" and a stored 5 gives "6". A stored value above 998
        /// moves to the next terminal number, which the caller sees through ref, and looks again.
        /// So terminal "12" at 999 becomes "13", and with no entry for "13" the result is "1".
        /// </summary>
        public string getTermSeq(ref string sTermNo)
        {
            string termSeq = "";

            try
            {
                string stermSeqPath = gPath.tran;
                // The file name comes from the TERM_SEQ app setting when present, else
                // TermSeq.xml, always under gPath.tran; setTermSeq and initTermSeqFile resolve the
                // same path.
                object stermSeqFile = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (stermSeqFile == null)
                {
                    stermSeqPath = Path.Combine(gPath.tran, "TermSeq.xml");
                }
                else
                {
                    stermSeqPath = Path.Combine(gPath.tran, stermSeqFile.ToString());
                }

                clsXmlFile XmlF = new clsXmlFile();
                // The loop ends once a non-empty value is set. It repeats only after a terminal
                // number was moved on, once for each following terminal that is also above 998.
                while (termSeq.Equals(""))
                {
                    termSeq = XmlF.getXmlTag("KeyInfo", "Term", "TermNo", sTermNo, "TermSeq", stermSeqPath, true).Trim();
                    if (termSeq.Equals(""))
                    {
                        termSeq = "1";
                    }
                    else if (Convert.ToInt32(termSeq) > 998)
                    {
                        // A non-numeric stored value or terminal number throws from
                        // Convert.ToInt32. The catch then reports it, and the method returns the
                        // string held at that point.
                        sTermNo = (Convert.ToInt32(sTermNo) + 1).ToString();
                        termSeq = "";
                    }
                    else
                    {
                        termSeq = (Convert.ToInt32(termSeq) + 1).ToString();
                    }
                }

                XmlF = null;


            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
            return termSeq;
        }
        /// <summary>
        /// Writes back whatever terminal number and sequence the request's field 11 holds, so it
        /// must run after those were filled from getTermSeq.
        /// </summary>
        public void setTermSeq()
        {
            try
            {
                string termNo;
                string termSeq;
                string stermSeqPath = gPath.tran;
                object stermSeqFile = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (stermSeqFile == null)
                {
                    stermSeqPath = Path.Combine(gPath.tran, "TermSeq.xml");
                }
                else
                {
                    stermSeqPath = Path.Combine(gPath.tran, stermSeqFile.ToString());
                }

                // The pair is read from the outgoing request, not passed in, so the stored
                // sequence always matches what was sent.
                termNo = dal.requestObj.systemTraceNo_11.termNo.value;
                termSeq = dal.requestObj.systemTraceNo_11.termSeq.value;

                clsXmlFile XmlF = new clsXmlFile();
                XmlF.setXmlTag("KeyInfo", "Term", "TermNo", termNo, "TermSeq", termSeq.Trim(), stermSeqPath, true);
                XmlF = null;


            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
        }
        /// <summary>
        /// Passes the same tag names and path as the read and write methods to the XML helper's
        /// initTermSeq.
        /// </summary>
        public void initTermSeqFile()
        {
            try
            {
                string stermSeqPath = "";

                object stermSeqFile = ConfigurationManager.AppSettings["TERM_SEQ"];
                if (stermSeqFile == null)
                {
                    stermSeqPath = Path.Combine(gPath.tran, "TermSeq.xml");
                }
                else
                {
                    stermSeqPath = Path.Combine(gPath.tran, stermSeqFile.ToString());
                }

                clsXmlFile XmlF = new clsXmlFile();
                XmlF.initTermSeq("KeyInfo", "Term", "TermNo", "TermSeq", stermSeqPath);
                XmlF = null;


            }
            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
        }

        /// <summary>
        /// Returns the stored counter for the brand plus one, or 1 when there is none, without
        /// saving it; a stored 41 gives 42. The path comes from the RANDOM app setting or
        /// Random.xml under gPath.tran, as in setBrandRandomCounter.
        /// </summary>
        private int getBrandRandomCounter(string sBrandNo)
        {
            int BrandCounter = 1;
            try
            {
                string strandomPath = "";

                object strandomFile = ConfigurationManager.AppSettings["RANDOM"];
                if (strandomFile == null)
                {
                    strandomPath = Path.Combine(gPath.tran, "Random.xml");
                }
                else
                {
                    strandomPath = Path.Combine(gPath.tran, strandomFile.ToString());
                }

                clsXmlFile XmlF = new clsXmlFile();
                string sBrandCounter = XmlF.getXmlTag("KeyInfo", "Brand", "BrandNo", sBrandNo, "BrandCounter", strandomPath, true).Trim();
                XmlF = null;

                // A stored value that is not a number or is outside the int range throws here. The
                // catch then reports it and the method returns 1.
                if (sBrandCounter.Equals(""))
                {
                    BrandCounter = 1;
                }
                else
                {
                    BrandCounter = Convert.ToInt32(sBrandCounter) + 1;
                }

            }

            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
            return BrandCounter;
        }
        /// <summary>
        /// Stores the counter as given after trimming. The value is not checked, so the next
        /// getBrandRandomCounter adds one to whatever was written.
        /// </summary>
        public void setBrandRandomCounter(string sBrandNo, string sBrandCounter)
        {
            try
            {
                string strandomPath = "";

                object strandomFile = ConfigurationManager.AppSettings["RANDOM"];
                if (strandomFile == null)
                {
                    strandomPath = Path.Combine(gPath.tran, "Random.xml");
                }
                else
                {
                    strandomPath = Path.Combine(gPath.tran, strandomFile.ToString());
                }

                clsXmlFile XmlF = new clsXmlFile();
                XmlF.setXmlTag("KeyInfo", "Brand", "BrandNo", sBrandNo, "BrandCounter", sBrandCounter.Trim(), strandomPath, true);
                XmlF = null;

            }

            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }
        }




        /// <summary>
        /// Reports a duplicate only when amount, currency, transaction type and credit terms all
        /// match. A mismatch or a failed conversion gives false.
        /// </summary>
        private bool checkDuplicate(EmvTran.clsISO isoRecord, clsInput inputObj)
        {
            // These conversions run before the try, so an exception from them reaches the caller
            // instead of the status fields.
            clsInputF inputObjF = new clsInputF(inputObj);
            CreditTerms creditTerms = (CreditTerms)inputObjF.getInt32Value(inputObj.creditTerms);
            bool b = false;
            try
            {
                // Amounts are compared as 64-bit values, so differing text such as leading zeros
                // still matches when the numbers are equal.
                if (
                    Convert.ToInt64(isoRecord.transAmount_04.value).Equals(Convert.ToInt64(inputObj.amount)) &&
                    inputObjF.getInt32Value(isoRecord.currency_49.value).Equals(inputObjF.getInt32Value(inputObj.currency)) &&
                    inputObjF.getInt32Value(isoRecord.tranType_03.value).Equals(inputObjF.getInt32Value(inputObj.tranType)) &&
                    inputObjF.getInt32Value(isoRecord.creditTerms_57.CreditTerms.value).Equals((int)creditTerms)
                    )
                {
                    b = true;
                }

            }

            catch (Exception ex)
            {
                dal.shareD.status = ErrorGlobal.GLOBAL_EXCEPTION_MESG;
                dal.shareD.sException = ex.Message;
            }

            return b;
        }

        /// <summary>
        /// Turns one character into its value: a digit gives 0 to 9, and any other character gives
        /// its code minus 'A' plus 10. So "A" gives 10, "F" gives 15 and "a" gives 42.
        /// </summary>
        private int convertCharToInt32(string s)
        {
            int i = 0;
            try
            {
                // Convert.ToChar throws unless the string has exactly one character, and the
                // exception is passed on unchanged.
                char c = Convert.ToChar(s);
                if (c >= '0' && c <= '9')
                {
                    i = Convert.ToInt32(s);
                }
                else
                {
                    i = Convert.ToInt32(Convert.ToChar(s)) - 'A' + 10;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return i;
        }


    }
}
