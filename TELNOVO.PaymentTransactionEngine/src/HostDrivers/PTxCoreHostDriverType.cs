/*
 * Lists the host drivers the engine can be set to use. Each member carries a System.ComponentModel
 * Description text that reflection can read for display, while the member's integer value
 * identifies the choice.
 */
namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    using TELNOVO.PaymentTransactionEngine;

    /// <summary>
    /// Only None has an explicit value and the rest count upward in declaration order, so ULTLV is
    /// 12 and Diaghost is 13. Inserting or reordering members changes the number of every member
    /// after it, so any integer already stored would then name a different host.
    /// </summary>
    public enum PTxCoreHostDriverType
    {
        /// <summary>
        /// Because None is 0, it is also default(PTxCoreHostDriverType), so an unset field reads as
        /// no host selected.
        /// </summary>
        [System.ComponentModel.Description("No Host Selected")]
        None = 0,

        [System.ComponentModel.Description("Chase Paymentech PNS ISO8583 Host")]
        ChasePNSISO,

        [System.ComponentModel.Description("Credorax API")]
        CredoraxAPI,

        [System.ComponentModel.Description("Elavon Encompass Host")]
        ElavonEncompass,

        [System.ComponentModel.Description("Elavon ISO8583 Host")]
        ElavonISO,

        [System.ComponentModel.Description("Global Payments East ISO8583 Host")]
        GPIEastISO,

        [System.ComponentModel.Description("Global Payments East Text Host")]
        GPIEastText,

        [System.ComponentModel.Description("Global Payments Enterprise Hub")]
        GPIEnterpriseHub,

        [System.ComponentModel.Description("Global Payments Global Transport Host")]
        GPIGT,

        [System.ComponentModel.Description("Global Payments North Host")]
        GPINorth,

        [System.ComponentModel.Description("Global Payments Unified Commerce Spec API")]
        GPIUnifiedCommerceSpec,

        [System.ComponentModel.Description("National Bankcard EPOS Host")]
        NBSEPOS,

        [System.ComponentModel.Description("UL TLV Host Simulator")]
        ULTLV,

        /// <summary>
        /// No host driver: the point of sale authorises and hands the host's answer to the engine.
        /// </summary>
        [System.ComponentModel.Description("Diagnostic Host - Authorised by the POS")]
        Diaghost,
    }
}
