/*
 * Gathers PC bus interface descriptions for CAN, LIN and Flx from each adapter class's static
 * GetPCBusInterfaceInfos. It can scan all three buses at once or one at a time, and keeps the
 * latest result for each bus behind the three properties.
 */
using System.Collections.Generic;

namespace CmnDSValueAccessCore
{
    public class PCBusInterfaceScanner
    {
        public PCBusInterfaceScanner()
        {
            // Empty lists let the properties be read before any scan.
            this.canInterfaces = new List<IPCBusInterfaceInfo>();
            this.linInterfaces = new List<IPCBusInterfaceInfo>();
            this.flxInterfaces = new List<IPCBusInterfaceInfo>();
        }

        public void Scan()
        {
            // Each scan replaces the stored reference with whatever the adapter returns, so
            // earlier results are not merged in.
            this.canInterfaces = DCIAdapterBusNav.GetPCBusInterfaceInfos();
            this.linInterfaces = LINAdapterBusNav.GetPCBusInterfaceInfos();
            this.flxInterfaces = FLXAdapterBusNav.GetPCBusInterfaceInfos();
        }

        /// <summary>
        /// Rescans CAN only; the LIN and Flx lists keep their last results.
        /// </summary>
        public void ScanCAN()
        {
            this.canInterfaces = DCIAdapterBusNav.GetPCBusInterfaceInfos();
        }

        public void ScanLIN()
        {
            this.linInterfaces = LINAdapterBusNav.GetPCBusInterfaceInfos();
        }

        public void ScanFLX()
        {
            this.flxInterfaces = FLXAdapterBusNav.GetPCBusInterfaceInfos();
        }

        public virtual List<IPCBusInterfaceInfo> CANInterfaces
        {
            get
            {
                // Returns the stored list itself, so a caller that modifies it changes what later
                // reads see until the next scan.
                return this.canInterfaces;
            }
        }

        public virtual List<IPCBusInterfaceInfo> LINInterfaces
        {
            get
            {
                return this.linInterfaces;
            }
        }

        public virtual List<IPCBusInterfaceInfo> FLXInterfaces
        {
            get
            {
                return this.flxInterfaces;
            }
        }


        private List<IPCBusInterfaceInfo> canInterfaces;

        private List<IPCBusInterfaceInfo> linInterfaces;

        private List<IPCBusInterfaceInfo> flxInterfaces;

    }
}
