/*
 * Sets up a pin pad through its driver request object and starts pin entry. Init and UpdateVersion
 * each build a new request, set its driver type from the PINPAD_TYPE setting, and pass the working
 * directory and comm port settings to device initialization or download, returning the driver's
 * result. PinPadStart instead works on objects the caller owns and passes by ref, logs the
 * driver's error text, and forces a stop when the pin pad reports it has stopped.
 */
using System;
using EmvInterface;
using EmvPinpad;

namespace EMVClient
{
    static class PinPad
    {
        #region 启用设备
        #region 公共方法
        /// <summary>
        /// PinPadDeviceInitialize : 密码键盘初始化
        /// </summary>
        /// <returns></returns>
        internal static bool Init()
        {
            //请求密码键盘初始化
            clsRequestTreatment request = new clsRequestTreatment();
            request.pinpadDriverType = Config.GetPinPadType(Config.GetAppSetting("PINPAD_TYPE"));

            string dir;

            dir = Config.GetAppSetting("WORKING_DIRECTORY");

            return request.PinPadDeviceInitialize(dir, Config.GetAppSetting("PINPAD_COMM_PORT"));
        }

        /// <summary>
        /// 密码键盘升级
        /// </summary>
        /// <returns></returns>
        internal static bool UpdateVersion()
        {
            clsRequestTreatment request = new clsRequestTreatment();
            request.pinpadDriverType = Config.GetPinPadType(Config.GetAppSetting("PINPAD_TYPE"));

            string dir;

            dir = Config.GetAppSetting("WORKING_DIRECTORY");

            return request.PinPadDownload(dir,
                       Config.GetAppSetting("PINPAD_COMM_PORT"));
        }
        #endregion
        #endregion

        #region 与密码键盘交换信息
        /// <summary>
        /// PinPadStart : 开始启用密码键盘
        /// </summary>
        /// <returns></returns>
        internal static bool PinPadStart(ref clsRequestTreatment deal, ref clsGlobal globalObj,
            ref clsInput inputObj, ref clsPinPad pinpadObj)
        {
            deal.PinPadStart(ref inputObj, ref pinpadObj);
            // Null error fields are logged as empty text, so the line always carries both parts.
            Logger.WriteToLog(String.Format("PinPadStart : {0}, {1}",
                    (pinpadObj.errDescription == null ? "" : pinpadObj.errDescription),
                    (pinpadObj.sException == null ? "" : pinpadObj.sException)));

            //密码键盘已经中止
            if (pinpadObj.bStopExamine)
            {
                // After the forced stop the method returns false, so callers can tell a stopped
                // pin pad from a started one.
                deal.ForceStop(inputObj, pinpadObj, ref globalObj, true);
                return false;
            }

            return true;
        }
        #endregion
    }
}
