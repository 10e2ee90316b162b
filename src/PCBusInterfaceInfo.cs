using System;

namespace CmnDSValueAccessCore
{
    /// <summary>
    /// This class may be used for handling information about interfaces connected to the bus and may be used with DSAccessCore 1.6
    /// </summary>
    public class PCBusInterfaceInfo : IPCBusInterfaceInfo
    {
        /// <summary>
        /// constructor initializing objects for building the GUI
        /// </summary>
        public PCBusInterfaceInfo()
        {
            VendorName = "---";
            InterfaceName = "---";
            HwSerialString = "---";
            HwSerialNumber = 0;
            ControllerIndex = 0;
        }

        #region IPCBusInterfaceInfo Members

        /// <summary>
        /// Vendorname (TORNETEC/VECTOR/ETAS only supported...)
        /// </summary>
        virtual public string VendorName
        {
            get { return vendorName; }
            set { vendorName = value; }
        }

        /// <summary>
        /// Name of the interface on the bus (e. g. CANcardX/Light - Slot 1 or list search1 of VectorXL
        /// </summary>
        virtual public string InterfaceName
        {
            get { return interfaceName; }
            set { interfaceName = value; }
        }

        /// <summary>
        /// serial number as string
        /// </summary>
        virtual public string HwSerialString
        {
            get { return hwSerialString; }
            set { hwSerialString = value; }
        }

        /// <summary>
        /// 64 bit serial number used by torneTec > CANcardXL/Light or Vector XL
        /// </summary>
        virtual public UInt64 HwSerialNumber
        {
            get { return hwSerialNumber; }
            set { hwSerialNumber = value; }
        }

        /// <summary>
        /// index of controller on interface - typical for CAN
        /// </summary>
        virtual public byte ControllerIndex
        {
            get { return controllerIndex; }
            set { controllerIndex = value; }
        }

        /// <summary>
        /// Complete Description onto list boxes, e. g. "VectorXL <name> Serial: 66043 Controller: 0"
        /// </summary>
        virtual public string Description
        {
            get
            {
                return string.Format("{0} {1} Serial:{2} Controller:{3}", VendorName, InterfaceName, HwSerialNumber, ControllerIndex);
            }
        }

        #endregion

        #region private variables

        string vendorName;
        string interfaceName;
        string hwSerialString;
        UInt64 hwSerialNumber;
        byte controllerIndex ;

        #endregion

    }
}
