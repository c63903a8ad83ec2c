/*
 * Defines receipt categories, each with a display description, and a COM-visible interface with
 * four int-returning steps that update a global object by reference, plus a method that builds
 * client and seller receipt text.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace CnpInterface
{
    public enum ReceiptCategory 
    { 
        [Description("Client & Seller")]
        BOTH = 0, 
        
        [Description("Client")]
        CLIENT = 1, 
        
        [Description("Seller")]
        SELLER = 2
    };

    /// <summary>
    /// Dual lets COM clients call through either the vtable or IDispatch.
    /// </summary>
    [GuidAttribute("2735EDBA-EA2F-4FAB-9BBB-D1B56F6BFF1C"), 
	ComVisible(true),
	InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	public interface IInterfaceEmv
	{
        int AshFull(clsInput inputObj, ref clsGlobal globalObj);
        
        int AshStart(clsInput inputObj, ref clsGlobal globalObj);
        
        int AshAuth(clsInput inputObj, ref clsGlobal globalObj);
        
        int AshEnd(clsInput inputObj, ref clsGlobal globalObj);

        void BuildReceiptFromObj(clsReceipt receiptObj, bool bCreateFile, ref string sClientReceipt, ref string sSellerReceipt);
	}
}
