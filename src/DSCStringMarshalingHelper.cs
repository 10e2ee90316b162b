/*
 * Converts between managed strings and caller-owned C char buffers. marshalStringToLPCSTR copies
 * an ANSI conversion of the string into the buffer and reports success. stringToChars copies the
 * low byte of each char directly, cutting the string to fit.
 */
namespace CmnDSValueAccessCore
{
    using System;
    using System.Runtime.InteropServices;

    internal class DSCStringMarshalingHelper
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int strcpy_s(sbyte* strDestination, UIntPtr numberOfElements, sbyte* strSource);

        public unsafe string charToString(sbyte* cStr)
        {
            return new string(cStr);
        }

        /// <summary>
        /// Returns 1 only when the buffer is non-null and holds the ANSI string plus its
        /// terminator. Otherwise it returns 0 and leaves the buffer untouched. For example, "abc"
        /// needs 4 bytes, so size 3 fails. The temporary unmanaged copy is freed in both cases.
        /// </summary>
        public unsafe int marshalStringToLPCSTR(string sManagedString, sbyte* pCharC, int size)
        {
            int retVal = 0;
            sbyte* pCharS = (sbyte*) Marshal.StringToHGlobalAnsi(sManagedString).ToPointer();
            if (null != pCharS)
            {
                sbyte* pEnd = pCharS;
                while (pEnd[0] != 0)
                {
                    pEnd++;
                }
                int length = (int) (pEnd - pCharS) + 1;
                if ((((null != pCharC) && (size > 0)) && (size >= length)) && (strcpy_s(pCharC, new UIntPtr((uint) length), pCharS) == 0))
                {
                    retVal = 1;
                }
                Marshal.FreeHGlobal((IntPtr) pCharS);
            }
            return retVal;
        }

        /// <summary>
        /// Each char is cut to its low 8 bits. At most size - 1 chars are written, then a
        /// terminator, so size must be at least 1. For example, "hello" with size 4 gives "hel".
        /// </summary>
        public static unsafe void stringToChars(string sManagedString, sbyte* pCharC, int size)
        {
            int i = 0;
            for (; (i < sManagedString.Length) && (i < size - 1); i++)
            {
                pCharC[i] = (sbyte)sManagedString[i];
            }
            pCharC[i] = 0;
        }
    }
}
