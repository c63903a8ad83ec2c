/*
 * Reads fields out of a binary ISO response and builds the request bitmap. getField first picks
 * the clsISO member that matches the field number. It then turns that member's type and size
 * attributes into a clsDetailField with getDetailField, and calls that type's own FromByte on the
 * response buffer, passing the shared position by ref. checkAndUpdateExistFieldProperty and
 * checkAndUpdateNormalityField set a Field's bIsExist flag from isEmpty, and the second also marks
 * the field's bit in the request bitmap through updateBitMap. Each of the four methods catches its
 * own exceptions and records them in dal.shareD.status and dal.shareD.sException, logging a status
 * tag to logXmlObj when it is set, then returns its default result instead of rethrowing.
 */
using System;

using DAL;

using ModelData;
using System.Reflection;
using System.Security.Principal;

using TransEMV;
using EmvTran;
using EmvPinpad;


namespace EmvInterface
{
    public partial class clsGlobalF
    {
        /// <summary>
        /// פונקציה שמחזירה מבנה שיכיל את זהות השדה 
        /// </summary>
        private clsDetailField getDetailField(ModelData.FieldType t, FixSize bFixSize, Type tCls, int maxSize)
        {
            // d is created before the try, so the caller always gets a non-null clsDetailField,
            // even if a setter throws part way through and leaves later members unset.
            clsDetailField d = new clsDetailField();
            try
            {
                // The four values are copied as given, with no range or null check on maxSize or
                // tCls, so the descriptor is only as good as the Field it came from.
                d.fType = t;
                d.fFixSize = bFixSize;
                d.fClsType = tCls;
                d.fMaxSize = maxSize;
            }

            catch (System.Exception e)
            {
                // Failures travel through shared state rather than exceptions, so callers must
                // check dal.shareD.status after the call to tell a real descriptor from one that
                // failed to fill.
                dal.shareD.status = ErrorGlobal.Exceprion;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null) logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "getDetailField"));
            }
            return d;
        }


        /// <summary>
        /// פונקציה שמקבלת מספר של השדה וקוראת את ערכו מהתשובה הבינארית
        /// </summary>
        /// <param name="pos">מהוימת שמייצגת את האורך שנקרא במהלך הפונקציה</param>
        private byte[] getField(FieldNumber fieldIndex, clsISO ResponseObj, byte[] bResponse, System.Reflection.FieldInfo fieldInfo, ref int pos)
        {
            // bre stays null unless one of the FromByte cases runs. A null return can mean an
            // exception, or a declared type name that no case handles.
            byte[] bre = null;
            // o starts as a bare object. If fieldIndex matches no case below, o keeps that value
            // and the cast in the second switch throws InvalidCastException. The catch then
            // records this with the field number.
            object o = new object();
            clsDetailField dField = new clsDetailField();

            try
            {
                // This switch picks which member of ResponseObj to read. The second switch picks
                // how to cast it from fieldInfo's declared type, so fieldIndex and fieldInfo must
                // describe the same member. For example, enSystemTraceNo gives systemTraceNo_11,
                // and fieldInfo must then have type name "clsSystemTraceNo". Only the field
                // numbers listed here have a case.
                switch (fieldIndex)
                {
                    case FieldNumber.enMTI:
                        o = ResponseObj.mti_00;
                        break;

                    case FieldNumber.enBitMap:
                        o = ResponseObj.bitMap_01;
                        break;

                    case FieldNumber.enPan:
                        o = ResponseObj.pan_02;
                        break;

                    case FieldNumber.enTransType:
                        o = ResponseObj.tranType_03;
                        break;

                    case FieldNumber.enTransAmount:
                        o = ResponseObj.transAmount_04;
                        break;

                    case FieldNumber.enConversionAmount:
                        o = ResponseObj.conversionAmount_06;
                        break;

                    case FieldNumber.enTransDateTime:
                        o = ResponseObj.transDateTime_07;
                        break;

                    case FieldNumber.enConversionRate:
                        o = ResponseObj.conversionRate_09;
                        break;

                    case FieldNumber.enSystemTraceNo:
                        o = ResponseObj.systemTraceNo_11;
                        break;

                    case FieldNumber.enExpirationDate:
                        o = ResponseObj.expirationDate_14;
                        break;

                    case FieldNumber.enMCC:
                        o = ResponseObj.mcc_18;
                        break;

                    case FieldNumber.enPosEntryMode:
                        o = ResponseObj.posEntryMode_22;
                        break;

                    case FieldNumber.enCardSeqNumber:
                        o = ResponseObj.cardSeqNumber_23;
                        break;

                    case FieldNumber.enResponseCode:
                        o = ResponseObj.responseCode_25;
                        break;

                    case FieldNumber.enTrack2Data:
                        o = ResponseObj.track2Data_35;
                        break;

                    case FieldNumber.enRRN:
                        o = ResponseObj.rrn_37;
                        break;

                    case FieldNumber.enAuthorizationNo:
                        o = ResponseObj.authorizationNo_38;
                        break;

                    case FieldNumber.enF39Response:
                        o = ResponseObj.f39Response_39;
                        break;

                    case FieldNumber.enRetailer:
                        o = ResponseObj.retailer_41;
                        break;

                    case FieldNumber.enCompRetailerNum:
                        o = ResponseObj.compRetailerNum_42;
                        break;

                    case FieldNumber.enAuthCode:
                        o = ResponseObj.authCode_43;
                        break;

                    case FieldNumber.enDspMessages:
                        o = ResponseObj.dspMessages_47;
                        break;

                    case FieldNumber.enAdditionalData:
                        o = ResponseObj.additionalData_48;
                        break;

                    case FieldNumber.enCurrency:
                        o = ResponseObj.currency_49;
                        break;

                    case FieldNumber.enConversionCurrency:
                        o = ResponseObj.conversionCurrency_51;
                        break;

                    case FieldNumber.enSecurity:
                        o = ResponseObj.security_53;
                        break;

                    case FieldNumber.enAdditionalAmounts:
                        o = ResponseObj.additionalAmounts_54;
                        break;

                    case FieldNumber.enEmvData:
                        o = ResponseObj.emvData_55;
                        break;

                    case FieldNumber.enCreditTerms:
                        o = ResponseObj.creditTerms_57;
                        break;

                    case FieldNumber.enSpecialPaymentTerms:
                        o = ResponseObj.specialPaymentTerms_58;
                        break;

                    case FieldNumber.enMessageSpecs:
                        o = ResponseObj.messageSpecs_59;
                        break;

                    case FieldNumber.enAshReason:
                        o = ResponseObj.ashReason_60;
                        break;

                    case FieldNumber.enPosData:
                        o = ResponseObj.posData_61;
                        break;

                    case FieldNumber.enOriginalData:
                        o = ResponseObj.originalData_90;
                        break;

                    case FieldNumber.enAddendum1Settl:
                        o = ResponseObj.addendum1Settl_104;
                        break;

                    case FieldNumber.enAddendum1:
                        o = ResponseObj.addendum1_111;
                        break;

                    case FieldNumber.enRavSapakMutav:
                        o = ResponseObj.ravSapakMutav_112;
                        break;

                    case FieldNumber.enAddendum2:
                        o = ResponseObj.addendum2_113;
                        break;

                    case FieldNumber.enSpecialInfo:
                        o = ResponseObj.specialInfo_114;
                        break;

                    case FieldNumber.enSoftwareDetails:
                        o = ResponseObj.softwareDetails_115;
                        break;

                    case FieldNumber.enTestFields:
                        o = ResponseObj.testFields_116;
                        break;

                    case FieldNumber.enSpecialPanEntryDesc:
                        o = ResponseObj.specialPanEntryDesc_117;
                        break;

                    case FieldNumber.enAddendum2Settl:
                        o = ResponseObj.addendum2Settl_118;
                        break;

                    case FieldNumber.enPhaseRequest:
                        o = ResponseObj.phaseRequest_119;
                        break;

                    case FieldNumber.enAvs:
                        o = ResponseObj.avs_120;
                        break;

                    case FieldNumber.enAddendumP2PE:
                        o = ResponseObj.addendumP2PE_121;
                        break;

                    case FieldNumber.enAddendum3Settl:
                        o = ResponseObj.addendum3Settl_122;
                        break;

                    case FieldNumber.enAddendum4Settl:
                        o = ResponseObj.addendum4Settl_123;
                        break;

                    // Field 124 is the only one read through a method call rather than a member,
                    // so whatever getAshraitDecision_124 returns becomes o and must match the type
                    // named by fieldInfo.
                    case FieldNumber.enAshraitDecision:
                        o = ResponseObj.getAshraitDecision_124();
                        break;

                    case FieldNumber.enAddendum5Settl:
                        o = ResponseObj.addendum5Settl_126;
                        break;

                    case FieldNumber.enPetrol:
                        o = ResponseObj.petrol_127;
                        break;
                }

                // Dispatch matches the short type name as a string, not the namespace-qualified
                // type. A class renamed without updating its case label falls through every case
                // and returns null without setting any error status.
                switch (fieldInfo.FieldType.Name)
                {
                    // Plain Field supplies its kind through type, while every specialised class
                    // below supplies it through clsType. In each case o is both the receiver and
                    // the first argument of FromByte, together with the descriptor, the whole
                    // response buffer and the shared position.
                    case "Field":
                        dField = getDetailField(((Field)o).type, ((Field)o).fixSize, ((Field)o).GetType(), ((Field)o).maxSize);
                        // pos is passed by ref so FromByte can report how far it read, as the
                        // parameter description says. Callers that read several fields in a row
                        // depend on that updated value to find where the next field starts.
                        bre = ((Field)o).FromByte((Field)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    // Every specialised case repeats the same two steps: build the descriptor from
                    // the object's own clsType, fixSize and maxSize, then hand it to that class's
                    // FromByte.
                    case "clsTransDateTime":
                        dField = getDetailField(((clsTransDateTime)o).clsType, ((clsTransDateTime)o).fixSize, ((clsTransDateTime)o).GetType(), ((clsTransDateTime)o).maxSize);
                        bre = ((clsTransDateTime)o).FromByte((clsTransDateTime)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsConversionRate":
                        dField = getDetailField(((clsConversionRate)o).clsType, ((clsConversionRate)o).fixSize, ((clsConversionRate)o).GetType(), ((clsConversionRate)o).maxSize);
                        bre = ((clsConversionRate)o).FromByte((clsConversionRate)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsSystemTraceNo":
                        dField = getDetailField(((clsSystemTraceNo)o).clsType, ((clsSystemTraceNo)o).fixSize, ((clsSystemTraceNo)o).GetType(), ((clsSystemTraceNo)o).maxSize);
                        bre = ((clsSystemTraceNo)o).FromByte((clsSystemTraceNo)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsPosEntryMode":
                        dField = getDetailField(((clsPosEntryMode)o).clsType, ((clsPosEntryMode)o).fixSize, ((clsPosEntryMode)o).GetType(), ((clsPosEntryMode)o).maxSize);
                        bre = ((clsPosEntryMode)o).FromByte((clsPosEntryMode)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsAuthCode":
                        dField = getDetailField(((clsAuthCode)o).clsType, ((clsAuthCode)o).fixSize, ((clsAuthCode)o).GetType(), ((clsAuthCode)o).maxSize);
                        bre = ((clsAuthCode)o).FromByte((clsAuthCode)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsDspMessages":
                        dField = getDetailField(((clsDspMessages)o).clsType, ((clsDspMessages)o).fixSize, ((clsDspMessages)o).GetType(), ((clsDspMessages)o).maxSize);
                        bre = ((clsDspMessages)o).FromByte((clsDspMessages)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsAdditionalData":
                        dField = getDetailField(((clsAdditionalData)o).clsType, ((clsAdditionalData)o).fixSize, ((clsAdditionalData)o).GetType(), ((clsAdditionalData)o).maxSize);
                        bre = ((clsAdditionalData)o).FromByte((clsAdditionalData)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsSecurity":
                        dField = getDetailField(((clsSecurity)o).clsType, ((clsSecurity)o).fixSize, ((clsSecurity)o).GetType(), ((clsSecurity)o).maxSize);
                        bre = ((clsSecurity)o).FromByte((clsSecurity)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsAdditionalAmounts":
                        dField = getDetailField(((clsAdditionalAmounts)o).clsType, ((clsAdditionalAmounts)o).fixSize, ((clsAdditionalAmounts)o).GetType(), ((clsAdditionalAmounts)o).maxSize);
                        bre = ((clsAdditionalAmounts)o).FromByte((clsAdditionalAmounts)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsCreditTerms":
                        dField = getDetailField(((clsCreditTerms)o).clsType, ((clsCreditTerms)o).fixSize, ((clsCreditTerms)o).GetType(), ((clsCreditTerms)o).maxSize);
                        bre = ((clsCreditTerms)o).FromByte((clsCreditTerms)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsSpecialPaymentTerms":
                        dField = getDetailField(((clsSpecialPaymentTerms)o).clsType, ((clsSpecialPaymentTerms)o).fixSize, ((clsSpecialPaymentTerms)o).GetType(), ((clsSpecialPaymentTerms)o).maxSize);
                        bre = ((clsSpecialPaymentTerms)o).FromByte((clsSpecialPaymentTerms)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsMessageSpecs":
                        dField = getDetailField(((clsMessageSpecs)o).clsType, ((clsMessageSpecs)o).fixSize, ((clsMessageSpecs)o).GetType(), ((clsMessageSpecs)o).maxSize);
                        bre = ((clsMessageSpecs)o).FromByte((clsMessageSpecs)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsPosData":
                        dField = getDetailField(((clsPosData)o).clsType, ((clsPosData)o).fixSize, ((clsPosData)o).GetType(), ((clsPosData)o).maxSize);
                        bre = ((clsPosData)o).FromByte((clsPosData)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsOriginalData":
                        dField = getDetailField(((clsOriginalData)o).clsType, ((clsOriginalData)o).fixSize, ((clsOriginalData)o).GetType(), ((clsOriginalData)o).maxSize);
                        bre = ((clsOriginalData)o).FromByte((clsOriginalData)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsRavSapakMutav":
                        dField = getDetailField(((clsRavSapakMutav)o).clsType, ((clsRavSapakMutav)o).fixSize, ((clsRavSapakMutav)o).GetType(), ((clsRavSapakMutav)o).maxSize);
                        bre = ((clsRavSapakMutav)o).FromByte((clsRavSapakMutav)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsSpecialInfo":
                        dField = getDetailField(((clsSpecialInfo)o).clsType, ((clsSpecialInfo)o).fixSize, ((clsSpecialInfo)o).GetType(), ((clsSpecialInfo)o).maxSize);
                        bre = ((clsSpecialInfo)o).FromByte((clsSpecialInfo)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsSoftwareDetails":
                        dField = getDetailField(((clsSoftwareDetails)o).clsType, ((clsSoftwareDetails)o).fixSize, ((clsSoftwareDetails)o).GetType(), ((clsSoftwareDetails)o).maxSize);
                        bre = ((clsSoftwareDetails)o).FromByte((clsSoftwareDetails)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsTestFields":
                        dField = getDetailField(((clsTestFields)o).clsType, ((clsTestFields)o).fixSize, ((clsTestFields)o).GetType(), ((clsTestFields)o).maxSize);
                        bre = ((clsTestFields)o).FromByte((clsTestFields)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    case "clsAvs":
                        dField = getDetailField(((clsAvs)o).clsType, ((clsAvs)o).fixSize, ((clsAvs)o).GetType(), ((clsAvs)o).maxSize);
                        bre = ((clsAvs)o).FromByte((clsAvs)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;

                    // clsPetrol is the last type handled. Any other declared type name leaves bre
                    // null with status untouched.
                    case "clsPetrol":
                        dField = getDetailField(((clsPetrol)o).clsType, ((clsPetrol)o).fixSize, ((clsPetrol)o).GetType(), ((clsPetrol)o).maxSize);
                        bre = ((clsPetrol)o).FromByte((clsPetrol)o, fieldInfo, ResponseObj, dField, bResponse, ref pos);
                        break;
                }
            }

            catch (System.Exception e)
            {
                // The enum value is concatenated by its name, so a failure while reading the PAN
                // is recorded as the message followed by "in field number enPan". This lets the
                // shared exception text identify which field broke the parse.
                dal.shareD.status = ErrorGlobal.Exceprion;
                dal.shareD.sException = e.Message + " in field number " + fieldIndex;
                if (logXmlObj != null) logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "getField"));
            }
            // On an exception the return is null, but pos may already have been moved by a
            // FromByte call that failed midway, so callers should not trust pos after a failed
            // read.
            return bre;
        }


        /// <summary>
        /// מעדכן האם השדה קיים, ומחזיר שקר אם שדה חובה ריק
        /// </summary>
        private bool checkAndUpdateExistFieldProperty(ref Field f, bool bMustExist)
        {
            // b is true by default. Only an empty mandatory field makes it false. An exception
            // leaves it true and reports the problem through dal.shareD instead.
            bool b = true;

            try
            {
                // bIsExist is set in both branches, so it never keeps a value left over from an
                // earlier message unless isEmpty itself throws.
                if (f.isEmpty())
                {
                    f.bIsExist = false;
                    // An empty optional field is not an error. The method returns true with
                    // bIsExist false, so callers can tell "absent but allowed" from "required and
                    // missing".
                    if (bMustExist) b = false;
                }
                else
                {
                    // A non-empty field is marked present whether or not it is mandatory, and the
                    // return stays true.
                    f.bIsExist = true;
                }
            }

            catch (System.Exception e)
            {
                dal.shareD.status = ErrorGlobal.Exceprion;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null) logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "checkAndUpdateExistFieldProperty"));
            }
            return b;
        }


        /// <summary>
        /// בודק האם השדה קיים אם כן מעדכן את הביטמאפ
        /// </summary>
        private bool checkAndUpdateNormalityField(ref Field f, string sErrMsg, bool bMustExist, ref byte[] bitMap)
        {
            // As in checkAndUpdateExistFieldProperty, the result is true unless a mandatory field
            // is empty. An exception also leaves it true.
            bool b = true;

            try
            {
                // Unlike checkAndUpdateExistFieldProperty, an empty mandatory field here gets a
                // log entry but its bIsExist is left as it was, and dal.shareD.status is not
                // changed. Only the false return signals the problem.
                if (f.isEmpty())
                {
                    if (bMustExist)
                    {
                        // The tag text is built from the caller's label. With sErrMsg "PAN" the
                        // logged value is "PAN is empty", under the tag ERR_REQUEST_DATA.
                        if (logXmlObj != null) logXmlObj.addChild1Tag("ERR_REQUEST_DATA", sErrMsg + " is empty");
                        b = false;
                    }
                    else
                    {
                        // An empty optional field is just marked absent. Its bit is not set, so it
                        // is left out of the bitmap that describes which fields the message
                        // carries.
                        f.bIsExist = false;
                    }
                }
                else
                {
                    // updateBitMap runs before bIsExist is set and uses f.fieldIndex to choose the
                    // bit. bitMap is passed by ref, so when this method is called for each field
                    // in turn, the caller's array gains one bit for every non-empty field.
                    updateBitMap(ref bitMap, f.fieldIndex);
                    f.bIsExist = true;
                }
            }

            catch (System.Exception e)
            {
                dal.shareD.status = ErrorGlobal.Exceprion;
                dal.shareD.sException = e.Message;
                if (logXmlObj != null) logXmlObj.addChild1Tag(clsDescription.getTagStatus(dal.shareD.status, e.Message, "checkAndUpdateNormalityField"));
            }
            // The return is false only for an empty mandatory field. The bitmap and bIsExist
            // changes made above stay in place regardless of the result.
            return b;
        }
    }
}
