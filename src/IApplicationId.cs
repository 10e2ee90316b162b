/*
 * Describes a target application: one of six Init methods fills it for a given target kind, then
 * the properties read the values back and the LPWSTR getters return unmanaged UTF-16 copies.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
    public interface IApplicationId
    {
        void Init_ScalexioSC(String _platform, String _IP, String _applicationUUID);
        void Init_ScalexioMC(String _platform, String _IP);
        void Init_ScalexioMC_Child(String _platform, String _applicationUUID);
        void Init_DS2510(String _platform, String _IP, String _sdfFilePath);
        void Init_PHS(String _platform, String _boardOrIP, String _sdfFilePath, [MarshalAs(UnmanagedType.U1)]bool _netConnection);
        void Init_PHS_Child(String _platform, String _boardOrIP, String _memberApplicationName, [MarshalAs(UnmanagedType.U1)] bool _netConnection);
        bool NetConnection { [return: MarshalAs(UnmanagedType.U1)] get; }
        String Platform { get; }
        String ApplicationUUID { get; }
        Int32 ProcessorIDX { get; set; }
        String BoardOrIP { get; }
        String MemberApplicationName { get; set; }
        String SDFFilePath { get; }

        unsafe Char* GetBoardOrIP_LPWSTR();
        unsafe Char* GetSDFFilePath_LPWSTR();
        /// <summary>
        /// In ApplicationId this getter copies MemberApplicationName again on every call, so a name
        /// set after Init shows up here; the other three return copies made once during Init.
        /// </summary>
        unsafe Char* GetMemberApplicationName_LPWSTR();
        unsafe Char* GetApplicationUUID_LPWSTR();
    }
}
