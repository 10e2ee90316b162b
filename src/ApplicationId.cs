using System;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public partial class ApplicationId : IApplicationId
    {
        /// <summary>
        /// Length in UTF-16 chars; each unmanaged buffer is StrLength * 2 bytes (1024 chars, 2048
        /// bytes). One char is kept for the terminator, so at most 1023 chars fit.
        /// </summary>
        private static int StrLength = 1024;

        private int processorIDX;
        private bool netConnection;
        private string platform;
        private string applicationUUID;
        private unsafe char* LPWSTRApplicationUUID;
        private string boardOrIP;
        private unsafe char* LPWSTRBoardOrIP;
        private string memberApplicationName;
        private unsafe char* LPWSTRMemberApplicationName;
        private string sdfFilePath;
        private unsafe char* LPWSTRSdfFilePath;

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int strcpy_s(sbyte* strDestination, UIntPtr numberOfElements, sbyte* strSource);

        /// <summary>
        /// Members this platform lacks are set to "---", never left null, so marshaling always
        /// finds a string. ProcessorIDX starts at -1 after every Init_ call.
        /// </summary>
        public virtual void Init_ScalexioSC(string _platform, string _IP, string _applicationUUID)
        {
            platform = _platform;
            boardOrIP = _IP;

            // set-up sdfFilePath, netConnection, applicationUUID and memberApplicationName in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            sdfFilePath = "---";
            netConnection = true; // Cannot be Scalexio SC if false
            applicationUUID = _applicationUUID;
            MemberApplicationName = "---";
            ProcessorIDX = -1; // init processor index to invalid value
            // Must stay last: it copies the current boardOrIP, sdfFilePath and applicationUUID
            // into unmanaged buffers, and later field changes do not reach those buffers.
            SetupLPWStrings();
        }

        public virtual void Init_ScalexioMC(string _platform, string _IP)
        {
            platform = _platform;
            boardOrIP = _IP;

            // set-up sdfFilePath, netConnection, memberApplicationName and applicationUUID in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            sdfFilePath = "---";
            netConnection = true; // Cannot be Scalexio SC if false
            applicationUUID = "---"; // only set for Scalexio_SC, don't set PHS Application IDs here, too
            MemberApplicationName = "---";
            ProcessorIDX = -1; // init processor index to invalid value
            SetupLPWStrings();
        }

        /// <summary>
        /// A child has no board or IP of its own, so boardOrIP is the placeholder and the UUID
        /// identifies it.
        /// </summary>
        public virtual void Init_ScalexioMC_Child(string _platform, string _applicationUUID)
        {
            platform = _platform;
            boardOrIP = "---";
 
            // set-up sdfFilePath, netConnection, memberApplicationName and applicationUUID in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            sdfFilePath = "---";
            netConnection = true; // Cannot be Scalexio SC if false
            applicationUUID = _applicationUUID;
            MemberApplicationName = "---";
            ProcessorIDX = -1; // init processor index to invalid value
            SetupLPWStrings();
        }

        public virtual void Init_DS2510(string _platform, string _IP, string _sdfFilePath)
        {
            platform = _platform;
            boardOrIP = _IP;
            sdfFilePath = _sdfFilePath;

            // set-up memberApplicationName and applicationUUID in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            netConnection = true; // Cannot be Scalexio SC if false
            applicationUUID = "---"; // only set for Scalexio_SC, don't set PHS Application IDs here, too
            MemberApplicationName = "---";
            ProcessorIDX = -1; // init processor index to invalid value
            SetupLPWStrings();
        }

        /// <summary>
        /// Only the PHS variants take netConnection from the caller; every other Init_ sets it to
        /// true.
        /// </summary>
        public virtual void Init_PHS(string _platform, string _boardOrIP, string _sdfFilePath, [MarshalAs(UnmanagedType.U1)] bool _netConnection)
        {
            platform = _platform;
            boardOrIP = _boardOrIP;
            sdfFilePath = _sdfFilePath;
            netConnection = _netConnection;

            // set-up memberApplicationName and applicationUUID in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            applicationUUID = "---"; // only set for Scalexio_SC, don't set PHS Application IDs here, too
            MemberApplicationName = "---";
            ProcessorIDX = -1; // init processor index to invalid value
            SetupLPWStrings();
        }

        public virtual void Init_PHS_Child(string _platform, string _boardOrIP, string _memberApplicationName, [MarshalAs(UnmanagedType.U1)] bool _netConnection)
        {
            platform = _platform;
            boardOrIP = _boardOrIP;
            sdfFilePath = "---";
            netConnection = _netConnection;

            // set-up applicationUUID in order to avoid exceptions
            // during marschaling of ApplicationId since PHS, Scalexio MC and DS2615 do not provide these members
            applicationUUID = "---"; // only set for Scalexio_SC, don't set PHS Application IDs here, too
            MemberApplicationName = _memberApplicationName;
            ProcessorIDX = -1; // init processor index to invalid value
            SetupLPWStrings();
        }

        public virtual bool NetConnection { [return: MarshalAs(UnmanagedType.U1)] get { return netConnection; } }
        public virtual string Platform { get { return platform; } }
        public virtual string ApplicationUUID { get { return applicationUUID; } }
            
        /// <summary>
        /// -1 means no processor index has been assigned since the last Init_ call.
        /// </summary>
        public virtual int ProcessorIDX
        {
            get { return processorIDX; }
            set { processorIDX = value; }
        }
        public virtual string BoardOrIP { get { return boardOrIP; } }
        public virtual string MemberApplicationName
        {
            get { return memberApplicationName; }
            set { memberApplicationName = value; }
        }
        public virtual string SDFFilePath { get { return sdfFilePath; } }

        public virtual unsafe char* GetBoardOrIP_LPWSTR() { return LPWSTRBoardOrIP; }
        public virtual unsafe char* GetSDFFilePath_LPWSTR() { return LPWSTRSdfFilePath; }
        /// <summary>
        /// Re-copies memberApplicationName on every call so that changes made through the setter
        /// show up. If the name is null or 1024 chars or longer, the copy is skipped and the buffer
        /// keeps whatever it held before.
        /// </summary>
        public virtual unsafe char* GetMemberApplicationName_LPWSTR() 
        { 
            marshalStringToLPWSTR(memberApplicationName, LPWSTRMemberApplicationName, StrLength);
            return LPWSTRMemberApplicationName;
        }
        public virtual unsafe char* GetApplicationUUID_LPWSTR() { return LPWSTRApplicationUUID; }

        
        /// <summary>
        /// Each buffer holds StrLength chars. The member name buffer is filled only by its getter.
        /// A string that does not fit leaves its buffer unwritten.
        /// </summary>
        private unsafe void SetupLPWStrings()
        {
            LPWSTRBoardOrIP = (char*)Marshal.AllocHGlobal(StrLength * 2);
            marshalStringToLPWSTR(boardOrIP, LPWSTRBoardOrIP, StrLength);

            LPWSTRMemberApplicationName = (char*)Marshal.AllocHGlobal(StrLength * 2);

            LPWSTRSdfFilePath = (char*)Marshal.AllocHGlobal(StrLength * 2);
            marshalStringToLPWSTR(sdfFilePath, LPWSTRSdfFilePath, StrLength);

            LPWSTRApplicationUUID = (char*)Marshal.AllocHGlobal(StrLength * 2);
            marshalStringToLPWSTR(applicationUUID, LPWSTRApplicationUUID, StrLength);
        }

        /// <summary>
        /// Returns 1 only if the ANSI form, terminator included, fits in size bytes and strcpy_s
        /// reports success; otherwise returns 0. Example: "abc" gives ansiStringSize 4 and needs
        /// size &gt;= 4.
        /// </summary>
        private unsafe int marshalStringToLPCSTR(String sManagedString, sbyte* pCharC, int size)
        {
            int Retval = 0;
            sbyte* pAnsiString = (sbyte*)Marshal.StringToHGlobalAnsi(sManagedString).ToPointer();
            if (null != pAnsiString)
            {
                sbyte* pTmpString = pAnsiString;
                while (0 != *pTmpString)
                {
                    pTmpString++;
                }
                // +1 counts the terminating zero, which strcpy_s copies too.
                int ansiStringSize = (int)((pTmpString - pAnsiString) + 1);
                if ((null != pCharC) && (size > 0) && (size >= ansiStringSize))
                {
                    if (0 == strcpy_s(pCharC, new UIntPtr((uint)ansiStringSize), pAnsiString))
                    {
                        Retval = 1;
                    }
                }
                // The temporary ANSI copy is freed whether or not the copy succeeded.
                Marshal.FreeHGlobal((IntPtr)pAnsiString);
            }
            return Retval;
        }

        /// <summary>
        /// size is in chars and must exceed Length so the terminator fits: "abc" needs size &gt;=
        /// 4. On a null string, null pointer or too-long string, returns 0 and writes nothing.
        /// </summary>
        private unsafe int marshalStringToLPWSTR(String sManagedString, char* pWChar, int size)
        {
            int Retval = 0;
            if ((null != sManagedString) && (null != pWChar) && (size > sManagedString.Length))
            {
                // The destination span bounds the copy to size chars. CopyTo adds no terminator,
                // so the next line writes it.
                sManagedString.AsSpan().CopyTo(new Span<char>(pWChar, size));
                pWChar[sManagedString.Length] = '\0';
                Retval = 1;
            }
            return Retval;
        }

    }
}
