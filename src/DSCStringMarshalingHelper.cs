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

        public unsafe int marshalStringToLPCSTR(string sManagedString, sbyte* pCharC, int size)
        {
            int num3 = 0;
            IntPtr ptr = Marshal.StringToHGlobalAnsi(sManagedString);
            sbyte* pCharS = (sbyte*) ptr.ToPointer();
            if (null != pCharS)
            {
                sbyte* ptr2 = pCharS;
                while (ptr2[0] != 0)
                {
                    ptr2++;
                }
                int num = (int) (ptr2 - pCharS) + 1;
                if ((((null != pCharC) && (size > 0)) && (size >= num)) && (strcpy_s(pCharC, new UIntPtr((uint) num), pCharS) == 0))
                {
                    num3 = 1;
                }
                Marshal.FreeHGlobal((IntPtr) pCharS);
            }
            return num3;
        }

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
