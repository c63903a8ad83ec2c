using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using EmvInterface;
using EmvPinpad;
using Web = EmvInterface.EMVWeb;

namespace EMVClient
{
    /// <summary>
    /// The class a point-of-sale program creates: it sets the PIN pad up and charges cards through
    /// the PIN pad and the payment service (ICREDIT_SERVICE), with the settings of this
    /// assembly's .config. A charge answers the ChargeResult as JSON; with the service down a
    /// call reports failure (false, null, an empty string, status -998) instead of throwing.
    /// </summary>
    [ComVisible(true)]
    [ProgId("EMVClient.Interface")]
    [Guid("7D281F7B-7B72-40A9-9FAF-4A5EE742D635")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Interface
    {
        /// <summary>The token the payment service knows this point of sale by.</summary>
        public System.Guid CreditboxToken { get; set; }

        /// <summary>Writes the service's PIN pad settings into WORKING_DIRECTORY, then initialises the PIN pad.</summary>
        public bool DeviceInit()
        {
            EMVDeviceInitResponse init = iCredit.EMVDeviceInit(new EMVDeviceInitRequest { CreditboxToken = CreditboxToken });
            if (init == null || init.res != 0)
                return false;
            string dir = Config.GetAppSetting("WORKING_DIRECTORY");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Config.xml"), init.config);
            File.WriteAllText(Path.Combine(dir, "BinTable.xml"), init.bintable);
            File.WriteAllText(Path.Combine(dir, "CAKey.xml"), init.cakey);
            return PinPad.Init();
        }

        public bool UpdateVersion()
        {
            return PinPad.UpdateVersion();
        }

        /// <summary>
        /// An EMV charge step by step: the PIN pad reads the card, the service checks it
        /// (EMVAshStart), the PIN pad runs the card's EMV step, the service authorises it
        /// (EMVAshAuth), the PIN pad ends the EMV step and the service ends the transaction
        /// (EMVAshEnd). xmlStr is the transaction request (EmvInterface's clsInput.xmlStr).
        /// </summary>
        public string Charge(string xmlStr)
        {
            clsRequestTreatment deal = new clsRequestTreatment();
            deal.pinpadDriverType = Config.GetPinPadType(Config.GetAppSetting("PINPAD_TYPE"));
            deal.serialCommPort = Config.GetAppSetting("PINPAD_COMM_PORT");
            clsInput input = new clsInput { xmlStr = xmlStr };
            clsGlobal global = new clsGlobal();
            clsPinPad pinpad = new clsPinPad { workingDirectory = Config.GetAppSetting("WORKING_DIRECTORY") };
            ChargeResult result = new ChargeResult();
            if (PinPad.PinPadStart(ref deal, ref global, ref input, ref pinpad))
            {
                if (Back(iCredit.EMVAshStart(Request<EMVAshStartRequest>(deal, input, pinpad, global)), deal, ref pinpad, ref global))
                {
                    deal.PinPadAuth(input, ref pinpad);
                    if (Back(iCredit.EMVAshAuth(Request<EMVAshAuthRequest>(deal, input, pinpad, global)), deal, ref pinpad, ref global))
                    {
                        deal.PinPadEnd(input, ref pinpad);
                        result = iCredit.EMVAshEnd(Request<EMVAshEndRequest>(deal, input, pinpad, global)) ?? result;
                    }
                }
                if (result.status == -998)
                    deal.ForceStop(input, pinpad, ref global, false);
                else
                    deal.PinPadFinishTransaction(input, pinpad, result.status == 777);
            }
            if (result.status == -998)
                result.details.error_message = global.outputObj.ashStatusDes.valueTag;
            return result.JSON();
        }

        /// <summary>A charge in one call (EMVAshGen) of the card the request names.</summary>
        public string ChargeOneShot(string xmlStr, bool createToken)
        {
            clsRequestTreatment deal = new clsRequestTreatment();
            EMVAshGenRequest request = new EMVAshGenRequest { CreditboxToken = CreditboxToken, createToken = createToken };
            request.input = (Web.clsInput)deal.CopyObjTo(new Web.clsInput(), new clsInput { xmlStr = xmlStr });
            request.global = (Web.clsGlobal)deal.CopyObjTo(new Web.clsGlobal(), new clsGlobal());
            return (iCredit.EMVAshGen(request) ?? new ChargeResult()).JSON();
        }

        /// <summary>The currencies the service charges in, by code; null when the service did not answer.</summary>
        public Dictionary<int, string> CurrencyList()
        {
            return iCredit.CurrencyList();
        }

        /// <summary>Reports a failed transaction (a TransactionRequestDTO in JSON); answers the service's Response in JSON.</summary>
        public string FailedTransaction(string requestJson)
        {
            return iCredit.FailedTransaction(requestJson.Deserialize<TransactionRequestDTO>()).JSON();
        }

        private T Request<T>(clsRequestTreatment deal, clsInput input, clsPinPad pinpad, clsGlobal global) where T : EMVAshStartRequest, new()
        {
            return new T
            {
                CreditboxToken = CreditboxToken,
                input = (Web.clsInput)deal.CopyObjTo(new Web.clsInput(), input),
                pinpad = (Web.clsPinPad)deal.CopyObjTo(new Web.clsPinPad(), pinpad),
                global = (Web.clsGlobal)deal.CopyObjTo(new Web.clsGlobal(), global)
            };
        }

        /// <summary>Takes the service's PIN pad and transaction state; false when the service did not answer.</summary>
        private static bool Back(EMVAshStartResponse response, clsRequestTreatment deal, ref clsPinPad pinpad, ref clsGlobal global)
        {
            if (response == null)
                return false;
            pinpad = (clsPinPad)deal.CopyObjTo(pinpad, response.pinpad);
            global = (clsGlobal)deal.CopyObjTo(global, response.global);
            return true;
        }
    }
}
