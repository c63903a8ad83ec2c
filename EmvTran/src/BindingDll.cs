/*
 * Declares the native entry points KeepT and OpenT twice, with identical signatures, in two
 * classes that differ only in the library file each loads: TranFinalDll.dll or TranFinalDll64.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace EmvTran
{
    public class  BindingDll
    {
        /// <summary>
        /// The DLL is loaded on the first call, so a missing file throws DllNotFoundException at
        /// that point rather than at startup; outBufLen is passed by reference so the native side
        /// can write a length back.
        /// </summary>
        [DllImport("TranFinalDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int KeepT(Byte[] buff, int buffLen, Byte[] outBuf, ref int outBufLen, Byte[] val1, int lenVal1, byte[] IV);

        [DllImport("TranFinalDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenT(Byte[] buff, int buffLen, Byte[] outBuf, ref int outBufLen, Byte[] val1, int lenVal1, byte[] IV);
    }


    public class BindingDll64
    {
        [DllImport("TranFinalDll64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int KeepT(Byte[] buff, int buffLen, Byte[] outBuf, ref int outBufLen, Byte[] val1, int lenVal1, byte[] IV);

        [DllImport("TranFinalDll64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenT(Byte[] buff, int buffLen, Byte[] outBuf, ref int outBufLen, Byte[] val1, int lenVal1, byte[] IV);
    }
}
