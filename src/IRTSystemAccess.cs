/*
 * Declares target access: init methods connect to a platform or a PC bus adapter, and CAN or LIN
 * capture runs through prepare, start, get and stop calls keyed by board name and task index.
 * Single target variables described by IVariableAddrInfo are read or written through typed
 * methods. Most operations return an int status, and bool results are marshalled as a single byte.
 * IVariableAddrInfo carries a platform and board, a base address with three offsets and a
 * dereference depth, the value in three numeric forms, and a type set from BaseType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.Common.DataTypes;

namespace CmnDSValueAccessCore
{
    #region Interface
    #region IRTSystemAccess

    /// <summary>
    /// This instance mainly gives access to the target platform and provides additional methods for
    /// initialization of CAN, LIN, and FlexRay bus access.
    /// </summary>
    public interface IRTSystemAccess
    {
        // generic target access
        string getSystemName();
        /// <summary>
        /// Both times and the latency are passed by ref so the implementation can write them back,
        /// alongside a one-byte bool result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool getHostAndTargetTime(ref long hostTime, ref long targetTime, ref long latency);
        void reset();
        void flushToStart();

        /// <summary>
        /// Each bus init method returns an int and takes vendor and interface names, a serial and a
        /// controller index; the CAN one also takes two bytes, ucBtr0 and ucBtr1.
        /// </summary>
        int initForDsCanApi(string sVendorName, string sInterfaceName, uint serial, byte ucBtr0, byte ucBtr1, uint controllerIndex);
        /// <summary>
        /// The LIN init adds a baud rate and a protocol version split into major and minor ints.
        /// </summary>
        int initForDsLinApi(string sVendorName, string sInterfaceName, uint serial, uint controllerIndex, uint ulBaudrate,
                           int linProtocolMajorVers, int linProtocolMinorVers);
        /// <summary>
        /// Unlike the CAN and LIN variants, this one takes the serial as a string rather than a
        /// uint.
        /// </summary>
        int initForDsFlxApi(string sVendorName, string sInterfaceName, string serial, uint controllerIndex);

        /// <summary>
        /// netConnection is marshalled as a one-byte bool; the multi-platform variant below takes a
        /// list of names instead of one name or IP.
        /// </summary>
        int initForPHSBusPlatformWithDsDAQ(string sNameOrIP, [MarshalAs(UnmanagedType.U1)] bool netConnection);
        int initForPHSBusMPPlatformWithDsDAQ(List<string> names, [MarshalAs(UnmanagedType.U1)] bool netConnection);
        int initForScalexio(string sDeviceName, string sApplicationImageFilePath);
        int initForScalexioMC(string sDeviceName, string sApplicationUUID);
        /// <summary>
        /// Takes an IP address and a list of application UUIDs, the many-application form of
        /// initForScalexioMC.
        /// </summary>
        int initForScalexioMCMultiApp(string ipAddr, List<string> applicationUUIDs);

        //CAN / LIN BUS access
        int prepareCANorLINBusCapture(string sBoardName, int lTaskIndex,
                                        IBusMonitoringData[] hMonitoringData,
                                        IVariableAddrInfo[] sIDAddrInfo,
                                        IVariableAddrInfo[] sSERVICEAddrInfo,
                                        IVariableAddrInfo[] sDATA1AddrInfo,
                                        IVariableAddrInfo[] sDATA2AddrInfo);
        /// <summary>
        /// Start and get take the same board name, task index and IBusMonitoringData array shape as
        /// prepareCANorLINBusCapture, so each step names the capture the same way.
        /// </summary>
        int startCANorLINBusCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData);
        int getCANorLINCapture(string sBoardName, int lTaskIndex, IBusMonitoringData[] hMonitoringData);
        int stopCANorLINCapture(string sBoardName, int lTaskIndex);
        /// <summary>
        /// These status queries return int rather than the one-byte bool used elsewhere in this
        /// interface.
        /// </summary>
        int isActiveCANorLINCapture(string sBoardName, int lTaskIndex);
        int isPreparedCANorLINCapture(string sBoardName, int lTaskIndex);


        // direct read / write to target
        [return: MarshalAs(UnmanagedType.U1)]
        bool readWriteIsEmulated();


        // generic target access, variable addresses
        int writeByAddr(IVariableAddrInfo vAddrInfo);
        /// <summary>
        /// Reads take IVariableAddrInfo by ref, so an implementation may replace the reference
        /// itself; writes take it by value.
        /// </summary>
        int readByAddr(ref IVariableAddrInfo vAddrInfo);

        /// <summary>
        /// Typed writes pick the target width and signedness by method name, one per integer size
        /// plus two float sizes.
        /// </summary>
        int writeUINT8ByAddr(IVariableAddrInfo vAddrInfo);
        int writeUINT16ByAddr(IVariableAddrInfo vAddrInfo);
        int writeUINT32ByAddr(IVariableAddrInfo vAddrInfo);
        int writeUINT64ByAddr(IVariableAddrInfo vAddrInfo);
        int writeINT8ByAddr(IVariableAddrInfo vAddrInfo);
        int writeINT16ByAddr(IVariableAddrInfo vAddrInfo);
        int writeINT32ByAddr(IVariableAddrInfo vAddrInfo);
        int writeINT64ByAddr(IVariableAddrInfo vAddrInfo);

        int writeFLOAT32ByAddr(IVariableAddrInfo vAddrInfo);
        int writeFLOAT64ByAddr(IVariableAddrInfo vAddrInfo);

        /// <summary>
        /// Typed reads mirror the typed writes method for method.
        /// </summary>
        int readUINT8ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readUINT16ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readUINT32ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readUINT64ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readINT8ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readINT16ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readINT32ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readINT64ByAddr(ref IVariableAddrInfo vAddrInfo);

        int readFLOAT32ByAddr(ref IVariableAddrInfo vAddrInfo);
        int readFLOAT64ByAddr(ref IVariableAddrInfo vAddrInfo);
    }

    #endregion

    #region IVariableAddrInfo

    /// <summary>
    /// Describes one target variable: where it lives, how to reach it, its type, its current value
    /// and a Valid flag.
    /// </summary>
    public interface IVariableAddrInfo
   {
        // get / set
        string PlatformName { get; set; }
        string BoardName { get; set; }
        uint AddressU32 { get; set; }
        /// <summary>
        /// A 16-bit dereference depth sits beside three 32-bit offsets, Offset0U32 to Offset2U32.
        /// </summary>
        ushort DereferenceDepthU16 { get; set; }
        uint Offset0U32 { get; set; }
        uint Offset1U32 { get; set; }
        uint Offset2U32 { get; set; }
        /// <summary>
        /// The value is held as double, unsigned 64-bit and signed 64-bit, since a double alone
        /// cannot hold every 64-bit integer exactly, for example 2^53 + 1.
        /// </summary>
        double ValueDbl { get; set; }
        UInt64 ValueU64 { get; set; }
        Int64 ValueS64 { get; set; }
        /// <summary>
        /// Valid is marshalled as a single byte; equalTypeAndValue below compares type and value
        /// with a tolerance eps.
        /// </summary>
        bool Valid { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        // type and value equality check
        [return: MarshalAs(UnmanagedType.U1)]
        bool equalTypeAndValue(IVariableAddrInfo source, double eps);

        // access / copy (type)
        [return: MarshalAs(UnmanagedType.U1)]
        bool setPtrTypeFromBaseType(BaseType aDSType);
        /// <summary>
        /// setType and setPtrTypeFromBaseType both take a BaseType and return a one-byte bool the
        /// caller can check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool setType(BaseType aDSType);
        BaseType getType();
        /// <summary>
        /// The checks come in two sets, one with BaseType in the name and one without; each set
        /// covers signed int, unsigned int, float and overall support.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedSignedIntBaseType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedUnsignedIntBaseType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedFloatBaseType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedBaseType(BaseType aDSType);

        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedSignedIntType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedUnsignedIntType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedFloatType(BaseType aDSType);
        [return: MarshalAs(UnmanagedType.U1)]
        bool isSupportedType(BaseType aDSType);
        /// <summary>
        /// copyFrom takes another IVariableAddrInfo as its source, the same type that
        /// equalTypeAndValue compares against.
        /// </summary>
        void copyFrom(IVariableAddrInfo source);

    }

    #endregion
    #endregion
}
