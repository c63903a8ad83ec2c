/*
 * Lists the PIN pad drivers the engine can select, each with a Description text for display.
 */
namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers
{
    using TELNOVO.PaymentTransactionEngine;

    /// <summary>
    /// Values count up from None = 0 in declaration order, so VeriFoneXPI is 6, and reordering
    /// members renumbers the ones after the change.
    /// </summary>
    public enum PTxCorePINPadDriverType
    {
        [System.ComponentModel.Description("No PINPad Selected")]
        None = 0,

        [System.ComponentModel.Description("Ingenico CPX PINPad")]
        IngenicoCPX,

        [System.ComponentModel.Description("Ingenico RBA PINPad")]
        IngenicoRBA,

        [System.ComponentModel.Description("Modularity MP3 PINPad")]
        ModularityMP3,

        [System.ComponentModel.Description("UIC PP791 PINPad")]
        UICPP791,

        [System.ComponentModel.Description("Verifone CXPI PINPad")]
        VeriFoneCXPI,

        [System.ComponentModel.Description("Verifone XPI PINPad")]
        VeriFoneXPI
    }
}
