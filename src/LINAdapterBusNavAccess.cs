/*
 * Receives LIN traffic through the adapter behind m_ad and lists the LIN controllers the driver
 * finds. linRx turns each raw frame, which is either a data frame or a bus event, into one of the
 * reusable ILinFrame objects in frameArray while holding m_myLock. GetPCBusInterfaceInfos turns
 * each driver channel entry into a PCBusInterfaceInfo.
 */
using System.Collections.Generic;

namespace CmnDSValueAccessCore
{
    unsafe public partial class LINAdapterBusNav
    {
        /// Opens the controller of the LIN interface named by vendor and interface name.
        public LINAdapterBusNav(string sVendorName, string sInterfaceName, uint ulHwSerialNumber, uint ulControllerIndex, uint ulBaudrate, int linProtocolMajorVers, int linProtocolMinorVers)
            : this(ulHwSerialNumber, ulControllerIndex, ulBaudrate, linProtocolMajorVers, linProtocolMinorVers)
        {
            DSELinInterfaceType ifType;
            // The vendor and interface names are used only for this lookup. A nonzero return from
            // the driver marks the adapter offline, and the serial number and controller index go
            // to the chained constructor.
            if (0 != DSLINDriver.DSLIN_GetInterfaceType(sVendorName, sInterfaceName, &ifType))
            {
                m_ad->onlineState(false);
            }
        }

        /// Reads the received frames and bus events; the first numFrames entries of the returned array are valid until the next call.
        virtual public ILinFrame[] linRx(ref uint numFrames)
        {
            lock (m_myLock)
            {
                uint ulNumberMsg = 0;
                DSSLinFrame* frame = m_ad->ReadFrames(&ulNumberMsg);
                for (numFrames = 0; numFrames < ulNumberMsg; numFrames++, frame++)
                {
                    ILinFrame f = frameArray[numFrames];
                    // The frame type byte decides how the fields below are read. For an event,
                    // ucId holds the event ID and ucSubId its sub ID rather than a frame ID.
                    bool isEvent = (DSSLinFrame.DSL_EVENT == frame->ucFrameType);
                    // The raw timestamp is first converted by ConvertLinTime. The converted value
                    // is both stored as ticks and passed to the timer for seconds.
                    ulong ticks = DSCLINAdapter.ConvertLinTime(frame->ui64TimeStamp);
                    f.ApplicationTimeticks = ticks;
                    f.ApplicationTimestamp = timer.TicksToSeconds((long)ticks);
                    f.DeltaTime = 0.0;
                    f.BusID = m_ad->m_controllerIndex;
                    f.Direction = eDirection.RX;
                    f.FrameType = isEvent ? eBusFrameType.LIN_EVENT : eBusFrameType.LIN_DATA;
                    // Every event gets frame ID 255, and data frames get event IDs of None, so
                    // each of these fields has a defined value for both kinds of frame.
                    f.FrameID = isEvent ? 255 : frame->ucId;
                    f.LINEventID = isEvent ? (eLinEventID)frame->ucId : eLinEventID.None;
                    f.LINEventSubID = isEvent ? (eLinEventSubID)frame->ucSubId : eLinEventSubID.None;
                    // Events get a DLC of 0, which skips the payload copy. Data frames copy at
                    // most 8 bytes, even if ucDataLength is larger.
                    f.DLC = isEvent ? (ushort)0 : frame->ucDataLength;
                    for (int i = 0; i < f.DLC && i < 8; i++)
                    {
                        f.Payload[i] = frame->aucData[i];
                    }
                    f.LINChecksum = frame->ucChecksum;
                    f.LINChecksumEnhanced = (DSELinChecksumType.Enhanced == frame->eChecksumType);
                    // This flag is inverted against the three below it: it is true when the
                    // DSL_CHECKSUM_ERROR bit is clear. For example, a status with only
                    // DSL_DATA_LOST set gives a valid checksum and lost data.
                    f.LINChecksumValid = (0 == (frame->ucStatus & DSSLinFrame.DSL_CHECKSUM_ERROR));
                    f.LINSlaveNotResponding = (0 != (frame->ucStatus & DSSLinFrame.DSL_SLAVE_NOT_RESPONDING));
                    f.LINDataLost = (0 != (frame->ucStatus & DSSLinFrame.DSL_DATA_LOST));
                    f.LINFramingError = (0 != (frame->ucStatus & DSSLinFrame.DSL_FRAMING_ERROR));
                }
                return frameArray;
            }
        }

        /// One entry per controller of every LIN interface the driver finds.
        public static List<IPCBusInterfaceInfo> GetPCBusInterfaceInfos()
        {
            List<IPCBusInterfaceInfo> infos = new List<IPCBusInterfaceInfo>();
            DSSLinChannelInfo[] channels = new DSSLinChannelInfo[256];
            uint count = (uint)channels.Length;
            DSLINDriver.DSLIN_GetAvailableChannels(&count, channels);
            for (uint i = 0; i < count; i++)
            {
                PCBusInterfaceInfo info = new PCBusInterfaceInfo();
                info.VendorName = channels[i].VendorName;
                info.InterfaceName = channels[i].InterfaceName;
                // The driver reports the serial as a number. The string form here is its decimal
                // text, for example 4711 gives "4711", the reverse of the FlexRay listing.
                info.HwSerialNumber = channels[i].SerialNumber;
                info.HwSerialString = channels[i].SerialNumber.ToString();
                info.ControllerIndex = (byte)channels[i].ControllerIndex;
                infos.Add(info);
            }
            return infos;
        }
    }
}
