using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using TransEMV;

namespace CnpInterface
{
    public partial class clsGlobalF
    {

        //以客戶端資料產生表頭、TLV
        public byte[] buildTranRecord(clsInput inputObj)
        {
            // Stays null on every failure path (stop flag, bitmap failure, null byte array,
            // exception), so callers must treat null as failure and read the error details from
            // dal.shareD.
            byte[] bResultXX = null;
            // Cleared only when the source MTI is Finance, Refund or OfflineSales; their paired
            // variants (Void, RefundVoid, OfflineSales2) and every other MTI keep it true, and
            // buildBitMap receives it.
            bool bConvertAuthDetail = true;
            clsInputF inputObjF;

            try
            {
                inputObjF = new clsInputF(inputObj);
                bConvertAuthDetail = true;
                var isoF = new EmvTran.clsISO();

                //Xml回傳的MTI、TranType與來源MTI、TranType是支援的不同組合時，需要修改回傳的Xml字串
                switch (dal.requestObj.getMti())
                {
                    // The MTI on dal.requestObj is overwritten here, so code after this switch
                    // sees the mapped MTI, not the source one; for example, Void with a
                    // tranType_03 that parses to 0 becomes Withdrawal with the flag still true.
                    case ModelData.Mti.Finance:
                    case ModelData.Mti.Void:
                        // The source MTI must be tested before setMti runs, because setMti
                        // replaces it.
                        if (dal.requestObj.getMti().Equals(ModelData.Mti.Finance))
                        {
                            bConvertAuthDetail = false;
                        }
                        //預借現金
                        if (inputObjF.getInt32Value(dal.requestObj.tranType_03.value).Equals(0))
                        {
                            dal.requestObj.setMti(ModelData.Mti.Withdrawal);
                        }
                        else
                        {
                            dal.requestObj.setMti(ModelData.Mti.AuthDetail);
                        }
                        break;

                    case ModelData.Mti.Refund:
                    case ModelData.Mti.RefundVoid:
                        // Same pattern as the Finance branch: a tranType_03 of 0 maps to
                        // Withdrawal, and any other value maps to RefundDetail.
                        if (dal.requestObj.getMti().Equals(ModelData.Mti.Refund))
                        {
                            bConvertAuthDetail = false;
                        }
                        //預借現金
                        if (inputObjF.getInt32Value(dal.requestObj.tranType_03.value).Equals(0))
                        {
                            dal.requestObj.setMti(ModelData.Mti.Withdrawal);
                        }
                        else
                        {
                            dal.requestObj.setMti(ModelData.Mti.RefundDetail);
                        }

                        break;

                    case ModelData.Mti.OfflineSales:
                    case ModelData.Mti.OfflineSales2:
                        // Offline sales map to Withdrawal whatever tranType_03 holds.
                        if (dal.requestObj.getMti().Equals(ModelData.Mti.OfflineSales))
                        {
                            bConvertAuthDetail = false;
                        }
                        dal.requestObj.setMti(ModelData.Mti.Withdrawal);
                        break;

                    default:
                        // Any unlisted MTI becomes AuthDetail with the flag left true.
                        dal.requestObj.setMti(ModelData.Mti.AuthDetail);
                        break;
                }

                var bitMap = new byte[16];
                // Field 35 is filled from the PAN through getTrack2Screen before the stop check,
                // so it is set even when the method returns null.
                dal.requestObj.track2Data_35.value = getTrack2Screen(inputObj.pan);

                //更改交易
                if (!inputObj.authorizationNo.Trim().Equals("") && inputObj.authorizationCodeManpik.Trim().Equals("7"))
                {
                    dal.requestObj.messageSpecs_59.uid.value = inputObj.originalUid;
                }

                //有錯誤發生,認為無法再執行下去
                if (dal.shareD.bStopExamine)
                {
                    return null;
                }

                //將標準實體層訊息及選用層訊息回傳的離散欄位資料產生電文Bitmap
                if (!buildBitMap(ref bitMap, bConvertAuthDetail, inputObj))
                {
                    dal.shareD.ashStatus = ModelData.ErrorGlobal.spERR_CB1;
                    dal.shareD.status = ModelData.ErrorGlobal.spERR_CB12000;
                    dal.shareD.bStopExamine = true;
                    return null;
                }

                //轉成10進位交易電文
                bResultXX = buildByteArray(bitMap);
                // No status is set here, so any error reporting for a null byte array is left to
                // buildByteArray.
                if (bResultXX == null)
                {
                    return null;
                }
            }

            catch (Exception ex)
            {
                // The exception message is stored and bResultXX, still null at this point, is
                // returned.
                dal.shareD.status = ModelData.ErrorGlobal.spERR_SHR;
                dal.shareD.sException = ex.Message;
            }

            return bResultXX;
        }

        /// <summary>
        /// 取得結構內的電文編號與欄位長度,key=電文編號,value=欄位宣告長度
        /// </summary>
        /// <param name="t">類型為對應的類別</param>
        /// <param name="obj">類別實體</param>
        /// <returns>Mapping後的字典集合</returns>
        private ConcurrentDictionary<int, int> getSubFieldDictionary(Type t, object obj)
        {
            var digitsDictionary = new ConcurrentDictionary<int, int>();

            try
            {
                int maxSize = -1;
                int index = -1;
                // Only non-public instance fields are read, and each one must hold an
                // EmvTran.General, or the cast throws.
                FieldInfo[] result = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

                foreach (FieldInfo k in result)
                {
                    index = (int)((EmvTran.General)k.GetValue(obj)).fieldIndex;
                    maxSize = ((EmvTran.General)k.GetValue(obj)).maxSize;
                    // TryAdd keeps the first maxSize when two fields share an index.
                    digitsDictionary.TryAdd(index, maxSize);
                }
            }
            catch (Exception ex)
            {
                // After a failure, the entries added before the exception are still returned.
                dal.shareD.status = ModelData.ErrorGlobal.spERR_SHR;
                dal.shareD.sException = ex.Message;
            }

            return digitsDictionary;
        }
    }
}
