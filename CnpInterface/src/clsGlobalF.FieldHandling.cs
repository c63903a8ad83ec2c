/*
 * Decodes single fields of a response message from a raw byte buffer and records which fields of a
 * message hold data. getField finds the field object in the response object by field number and
 * builds a detail descriptor from its size and type settings. It then hands decoding to that
 * field's own generic FromByte, threading a shared read position through by reference. The two
 * check methods set a field's bIsExist flag from isEmpty, and the second also sets the field's bit
 * in a bitmap. All three catch every exception and record it in dal.shareD instead of throwing, so
 * callers must check that shared status as well as the return value.
 */
using System;
using System.Reflection;
using ModelData;
using PRUtility;

namespace CnpInterface
{
    public partial class clsGlobalF
    {
        #region common functions
        /// <summary>
        /// Returns whatever the field's FromByte returns, or null when nothing is decoded. pos goes
        /// by reference through to FromByte, so the caller's cursor into bResponse ends up wherever
        /// that call leaves it. The field object comes from ResponseObj, but the decoding branch is
        /// chosen from fieldInfo's declared type, so fieldIndex and fieldInfo must describe the
        /// same field.
        /// </summary>
        private byte[] getField(FieldNumber fieldIndex, EmvTran.clsISO ResponseObj, byte[] bResponse, FieldInfo fieldInfo, ref int pos)
        {
            byte[] b = null;
            EmvTran.clsDetailField DetailField = new EmvTran.clsDetailField();
            // Starts as a bare object, so a field number with no case below stays a plain object;
            // a matching type-name branch then fails on its cast, and the catch block records the
            // failure.
            object oField = new object();
            try
            {

                // Maps the enum value to the matching member of ResponseObj. Field numbers without
                // a case here (for example 5, 8 or 10) leave oField as the bare object.
                switch (fieldIndex)
                {
                    case FieldNumber.mti_00: oField = ResponseObj.mti_00; break;
                    case FieldNumber.bitMap_01: oField = ResponseObj.bitMap_01; break;
                    case FieldNumber.pan_02: oField = ResponseObj.pan_02; break;
                    case FieldNumber.tranType_03: oField = ResponseObj.tranType_03; break;
                    case FieldNumber.transAmount_04: oField = ResponseObj.transAmount_04; break;
                    case FieldNumber.conversionAmount_06: oField = ResponseObj.conversionAmount_06; break;
                    case FieldNumber.transDateTime_07: oField = ResponseObj.transDateTime_07; break;
                    case FieldNumber.conversionRate_09: oField = ResponseObj.conversionRate_09; break;
                    case FieldNumber.systemTraceNo_11: oField = ResponseObj.systemTraceNo_11; break;
                    case FieldNumber.expirationDate_14: oField = ResponseObj.expirationDate_14; break;
                    case FieldNumber.mcc_18: oField = ResponseObj.mcc_18; break;
                    case FieldNumber.posEntryMode_22: oField = ResponseObj.posEntryMode_22; break;
                    case FieldNumber.cardSeqNumber_23: oField = ResponseObj.cardSeqNumber_23; break;
                    case FieldNumber.responseCode_25: oField = ResponseObj.responseCode_25; break;
                    case FieldNumber.track2Data_35: oField = ResponseObj.track2Data_35; break;
                    case FieldNumber.rrn_37: oField = ResponseObj.rrn_37; break;
                    case FieldNumber.authorizationNo_38: oField = ResponseObj.authorizationNo_38; break;
                    case FieldNumber.f39Response_39: oField = ResponseObj.f39Response_39; break;
                    case FieldNumber.retailer_41: oField = ResponseObj.retailer_41; break;
                    case FieldNumber.compRetailerNum_42: oField = ResponseObj.compRetailerNum_42; break;
                    case FieldNumber.authCode_43: oField = ResponseObj.authCode_43; break;
                    case FieldNumber.dspMessages_47: oField = ResponseObj.dspMessages_47; break;
                    case FieldNumber.additionalData_48: oField = ResponseObj.additionalData_48; break;
                    case FieldNumber.currency_49: oField = ResponseObj.currency_49; break;
                    case FieldNumber.conversionCurrency_51: oField = ResponseObj.conversionCurrency_51; break;
                    case FieldNumber.security_53: oField = ResponseObj.security_53; break;
                    case FieldNumber.additionalAmounts_54: oField = ResponseObj.additionalAmounts_54; break;
                    case FieldNumber.emvData_55: oField = ResponseObj.emvData_55; break;
                    case FieldNumber.creditTerms_57: oField = ResponseObj.creditTerms_57; break;
                    case FieldNumber.specialPaymentTerms_58: oField = ResponseObj.specialPaymentTerms_58; break;
                    case FieldNumber.messageSpecs_59: oField = ResponseObj.messageSpecs_59; break;
                    case FieldNumber.ashReason_60: oField = ResponseObj.ashReason_60; break;
                    case FieldNumber.posData_61: oField = ResponseObj.posData_61; break;
                    case FieldNumber.originalData_90: oField = ResponseObj.originalData_90; break;
                    case FieldNumber.addendum1Settl_104: oField = ResponseObj.addendum1Settl_104; break;
                    case FieldNumber.addendum1_111: oField = ResponseObj.addendum1_111; break;
                    case FieldNumber.ravSapakMutav_112: oField = ResponseObj.ravSapakMutav_112; break;
                    case FieldNumber.addendum2_113: oField = ResponseObj.addendum2_113; break;
                    case FieldNumber.specialInfo_114: oField = ResponseObj.specialInfo_114; break;
                    case FieldNumber.softwareDetails_115: oField = ResponseObj.softwareDetails_115; break;
                    case FieldNumber.testFields_116: oField = ResponseObj.testFields_116; break;
                    case FieldNumber.specialPanEntryDesc_117: oField = ResponseObj.specialPanEntryDesc_117; break;
                    case FieldNumber.addendum2Settl_118: oField = ResponseObj.addendum2Settl_118; break;
                    case FieldNumber.phaseRequest_119: oField = ResponseObj.phaseRequest_119; break;
                    case FieldNumber.avs_120: oField = ResponseObj.avs_120; break;
                    case FieldNumber.addendum3Settl_122: oField = ResponseObj.addendum3Settl_122; break;
                    case FieldNumber.addendum4Settl_123: oField = ResponseObj.addendum4Settl_123; break;
                    // Field 124 is the one case read through a method call instead of a member, so
                    // whatever getAshraitDecision_124 builds or returns is the object decoded.
                    case FieldNumber.ashraitDecision_124: oField = ResponseObj.getAshraitDecision_124(); break;
                    case FieldNumber.addendum5Settl_126: oField = ResponseObj.addendum5Settl_126; break;
                    case FieldNumber.petrol_127: oField = ResponseObj.petrol_127; break;
                }

                // Dispatch uses the declared type name from fieldInfo, not the runtime type of
                // oField. Each branch does the same two steps: it builds a descriptor from the
                // field's kind, fixSize, runtime type and maxSize, then calls FromByte with that
                // concrete type as the generic argument. If oField is null, reading its members
                // throws and the catch below records it.
                switch (fieldInfo.FieldType.Name)
                {
                    case "Field":
                        // The plain Field type gives its kind through the member "type". Every
                        // cls* branch below reads "clsType" instead, so a new branch must use the
                        // member its class actually has.
                        DetailField = getDetailField(((EmvTran.Field)oField).type, ((EmvTran.Field)oField).fixSize, ((EmvTran.Field)oField).GetType(), ((EmvTran.Field)oField).maxSize);
                        // The field passes itself as both the target and the first argument,
                        // together with ResponseObj and the whole buffer, so FromByte can read at
                        // pos and advance it.
                        b = ((EmvTran.Field)oField).FromByte<EmvTran.Field>((EmvTran.Field)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsTransDateTime":
                        // The cls* branches differ only in their cast type. To support another
                        // field class, add a case with its exact type name and repeat both steps
                        // with that type.
                        DetailField = getDetailField(((EmvTran.clsTransDateTime)oField).clsType, ((EmvTran.clsTransDateTime)oField).fixSize, ((EmvTran.clsTransDateTime)oField).GetType(), ((EmvTran.clsTransDateTime)oField).maxSize);
                        b = ((EmvTran.clsTransDateTime)oField).FromByte<EmvTran.clsTransDateTime>((EmvTran.clsTransDateTime)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsConversionRate":
                        DetailField = getDetailField(((EmvTran.clsConversionRate)oField).clsType, ((EmvTran.clsConversionRate)oField).fixSize, ((EmvTran.clsConversionRate)oField).GetType(), ((EmvTran.clsConversionRate)oField).maxSize);
                        b = ((EmvTran.clsConversionRate)oField).FromByte<EmvTran.clsConversionRate>((EmvTran.clsConversionRate)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsSystemTraceNo":
                        DetailField = getDetailField(((EmvTran.clsSystemTraceNo)oField).clsType, ((EmvTran.clsSystemTraceNo)oField).fixSize, ((EmvTran.clsSystemTraceNo)oField).GetType(), ((EmvTran.clsSystemTraceNo)oField).maxSize);
                        b = ((EmvTran.clsSystemTraceNo)oField).FromByte<EmvTran.clsSystemTraceNo>((EmvTran.clsSystemTraceNo)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsPosEntryMode":
                        DetailField = getDetailField(((EmvTran.clsPosEntryMode)oField).clsType, ((EmvTran.clsPosEntryMode)oField).fixSize, ((EmvTran.clsPosEntryMode)oField).GetType(), ((EmvTran.clsPosEntryMode)oField).maxSize);
                        b = ((EmvTran.clsPosEntryMode)oField).FromByte<EmvTran.clsPosEntryMode>((EmvTran.clsPosEntryMode)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsAuthCode":
                        DetailField = getDetailField(((EmvTran.clsAuthCode)oField).clsType, ((EmvTran.clsAuthCode)oField).fixSize, ((EmvTran.clsAuthCode)oField).GetType(), ((EmvTran.clsAuthCode)oField).maxSize);
                        b = ((EmvTran.clsAuthCode)oField).FromByte<EmvTran.clsAuthCode>((EmvTran.clsAuthCode)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;

                    case "clsDspMessages":
                        DetailField = getDetailField(((EmvTran.clsDspMessages)oField).clsType, ((EmvTran.clsDspMessages)oField).fixSize, ((EmvTran.clsDspMessages)oField).GetType(), ((EmvTran.clsDspMessages)oField).maxSize);
                        b = ((EmvTran.clsDspMessages)oField).FromByte<EmvTran.clsDspMessages>((EmvTran.clsDspMessages)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsAdditionalData":
                        DetailField = getDetailField(((EmvTran.clsAdditionalData)oField).clsType, ((EmvTran.clsAdditionalData)oField).fixSize, ((EmvTran.clsAdditionalData)oField).GetType(), ((EmvTran.clsAdditionalData)oField).maxSize);
                        b = ((EmvTran.clsAdditionalData)oField).FromByte<EmvTran.clsAdditionalData>((EmvTran.clsAdditionalData)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsSecurity":
                        DetailField = getDetailField(((EmvTran.clsSecurity)oField).clsType, ((EmvTran.clsSecurity)oField).fixSize, ((EmvTran.clsSecurity)oField).GetType(), ((EmvTran.clsSecurity)oField).maxSize);
                        b = ((EmvTran.clsSecurity)oField).FromByte<EmvTran.clsSecurity>((EmvTran.clsSecurity)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsAdditionalAmounts":
                        DetailField = getDetailField(((EmvTran.clsAdditionalAmounts)oField).clsType, ((EmvTran.clsAdditionalAmounts)oField).fixSize, ((EmvTran.clsAdditionalAmounts)oField).GetType(), ((EmvTran.clsAdditionalAmounts)oField).maxSize);
                        b = ((EmvTran.clsAdditionalAmounts)oField).FromByte<EmvTran.clsAdditionalAmounts>((EmvTran.clsAdditionalAmounts)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsCreditTerms":
                        DetailField = getDetailField(((EmvTran.clsCreditTerms)oField).clsType, ((EmvTran.clsCreditTerms)oField).fixSize, ((EmvTran.clsCreditTerms)oField).GetType(), ((EmvTran.clsCreditTerms)oField).maxSize);
                        b = ((EmvTran.clsCreditTerms)oField).FromByte<EmvTran.clsCreditTerms>((EmvTran.clsCreditTerms)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsSpecialPaymentTerms":
                        DetailField = getDetailField(((EmvTran.clsSpecialPaymentTerms)oField).clsType, ((EmvTran.clsSpecialPaymentTerms)oField).fixSize, ((EmvTran.clsSpecialPaymentTerms)oField).GetType(), ((EmvTran.clsSpecialPaymentTerms)oField).maxSize);
                        b = ((EmvTran.clsSpecialPaymentTerms)oField).FromByte<EmvTran.clsSpecialPaymentTerms>((EmvTran.clsSpecialPaymentTerms)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsMessageSpecs":
                        DetailField = getDetailField(((EmvTran.clsMessageSpecs)oField).clsType, ((EmvTran.clsMessageSpecs)oField).fixSize, ((EmvTran.clsMessageSpecs)oField).GetType(), ((EmvTran.clsMessageSpecs)oField).maxSize);
                        b = ((EmvTran.clsMessageSpecs)oField).FromByte<EmvTran.clsMessageSpecs>((EmvTran.clsMessageSpecs)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsPosData":
                        DetailField = getDetailField(((EmvTran.clsPosData)oField).clsType, ((EmvTran.clsPosData)oField).fixSize, ((EmvTran.clsPosData)oField).GetType(), ((EmvTran.clsPosData)oField).maxSize);
                        b = ((EmvTran.clsPosData)oField).FromByte<EmvTran.clsPosData>((EmvTran.clsPosData)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsOriginalData":
                        DetailField = getDetailField(((EmvTran.clsOriginalData)oField).clsType, ((EmvTran.clsOriginalData)oField).fixSize, ((EmvTran.clsOriginalData)oField).GetType(), ((EmvTran.clsOriginalData)oField).maxSize);
                        b = ((EmvTran.clsOriginalData)oField).FromByte<EmvTran.clsOriginalData>((EmvTran.clsOriginalData)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsRavSapakMutav":
                        DetailField = getDetailField(((EmvTran.clsRavSapakMutav)oField).clsType, ((EmvTran.clsRavSapakMutav)oField).fixSize, ((EmvTran.clsRavSapakMutav)oField).GetType(), ((EmvTran.clsRavSapakMutav)oField).maxSize);
                        b = ((EmvTran.clsRavSapakMutav)oField).FromByte<EmvTran.clsRavSapakMutav>((EmvTran.clsRavSapakMutav)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsSpecialInfo":
                        DetailField = getDetailField(((EmvTran.clsSpecialInfo)oField).clsType, ((EmvTran.clsSpecialInfo)oField).fixSize, ((EmvTran.clsSpecialInfo)oField).GetType(), ((EmvTran.clsSpecialInfo)oField).maxSize);
                        b = ((EmvTran.clsSpecialInfo)oField).FromByte<EmvTran.clsSpecialInfo>((EmvTran.clsSpecialInfo)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsSoftwareDetails":
                        DetailField = getDetailField(((EmvTran.clsSoftwareDetails)oField).clsType, ((EmvTran.clsSoftwareDetails)oField).fixSize, ((EmvTran.clsSoftwareDetails)oField).GetType(), ((EmvTran.clsSoftwareDetails)oField).maxSize);
                        b = ((EmvTran.clsSoftwareDetails)oField).FromByte<EmvTran.clsSoftwareDetails>((EmvTran.clsSoftwareDetails)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsTestFields":
                        DetailField = getDetailField(((EmvTran.clsTestFields)oField).clsType, ((EmvTran.clsTestFields)oField).fixSize, ((EmvTran.clsTestFields)oField).GetType(), ((EmvTran.clsTestFields)oField).maxSize);
                        b = ((EmvTran.clsTestFields)oField).FromByte<EmvTran.clsTestFields>((EmvTran.clsTestFields)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    case "clsAvs":
                        DetailField = getDetailField(((EmvTran.clsAvs)oField).clsType, ((EmvTran.clsAvs)oField).fixSize, ((EmvTran.clsAvs)oField).GetType(), ((EmvTran.clsAvs)oField).maxSize);
                        b = ((EmvTran.clsAvs)oField).FromByte<EmvTran.clsAvs>((EmvTran.clsAvs)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                    // Last handled type. Any other FieldType.Name skips decoding entirely: b stays
                    // null, pos is unchanged and no status is set, so the caller cannot tell this
                    // apart from a field that produced no bytes.
                    case "clsPetrol":
                        DetailField = getDetailField(((EmvTran.clsPetrol)oField).clsType, ((EmvTran.clsPetrol)oField).fixSize, ((EmvTran.clsPetrol)oField).GetType(), ((EmvTran.clsPetrol)oField).maxSize);
                        b = ((EmvTran.clsPetrol)oField).FromByte<EmvTran.clsPetrol>((EmvTran.clsPetrol)oField, fieldInfo, ResponseObj, DetailField, bResponse, ref pos);
                        break;
                }
            }
            catch (Exception e)//exit with error
            {
                // The failure goes into shared state rather than being thrown. Concatenating the
                // enum gives its name, so a failure on the card number reads "<message> in field
                // number pan_02".
                dal.shareD.status = ErrorGlobal.EXCEPTION;
                dal.shareD.sException = e.Message + " in field number " + fieldIndex;
            }
            // After an exception b is still null, because each branch assigns b only once FromByte
            // has returned.
            return b;
        }

        /// <summary>
        /// Syncs bIsExist with the field's content and reports whether a required field is missing.
        /// It returns false only when the field is empty and bMustExist is true. It never touches a
        /// bitmap.
        /// </summary>
        private bool checkAndUpdateExistFieldProperty(ref EmvTran.Field f, bool bMustExist)
        {
            bool bOK = true;
            try
            {
                // Emptiness is decided entirely by the field's own isEmpty.
                if (f.isEmpty())
                {
                    // An empty field is marked absent even when it is required, unlike
                    // checkAndUpdateNormalityField, which leaves the flag as it was in that case.
                    f.bIsExist = false;
                    if (bMustExist)
                    {
                        // A required but empty field is the only path that returns false. For
                        // example, an empty field with bMustExist true gives false with bIsExist
                        // false, and with bMustExist false it gives true with bIsExist false.
                        bOK = false;
                    }

                }
                else
                {
                    f.bIsExist = true;
                }
            }
            catch (Exception e)
            {
                // An exception leaves bOK at true, so such a failure shows up only through
                // dal.shareD.status and sException, not through the return value.
                dal.shareD.status = ErrorGlobal.EXCEPTION;
                dal.shareD.sException = e.Message;
            }

            return bOK;
        }

        /// <summary>
        /// Like checkAndUpdateExistFieldProperty, but it also sets the field's bit in bitMap when
        /// the field has data. bitMap is passed by reference so updateBitMap may change or replace
        /// the array the caller holds. Several calls on the same bitmap build up the set of present
        /// fields one bit per call.
        /// </summary>
        private bool checkAndUpdateNormalityField(ref EmvTran.Field f, string sErrMsg, bool bMustExist, ref byte[] bitMap)
        {
            bool bOK = true;
            try
            {
                if (f.isEmpty())
                {
                    // When a required field is empty, false is returned and bIsExist is left as it
                    // was. Only an optional empty field is marked absent.
                    if (bMustExist)
                    {
                        bOK = false;
                    }
                    else
                        f.bIsExist = false;

                }
                else
                {
                    // The bit position comes from the field's own fieldIndex, not from a
                    // parameter. The bit is set before the flag, so if updateBitMap throws,
                    // bIsExist is left unchanged.
                    updateBitMap(ref bitMap, f.fieldIndex);
                    f.bIsExist = true;
                }
            }
            catch (Exception e)
            {
                // As in the other check method, the exception is recorded in shared state while
                // bOK keeps its current value, which is true on this path.
                dal.shareD.status = ErrorGlobal.EXCEPTION;
                dal.shareD.sException = e.Message;
            }

            // False means only "required but empty"; any other problem has to be read from
            // dal.shareD.
            return bOK;
        }
        #endregion



    }
}
