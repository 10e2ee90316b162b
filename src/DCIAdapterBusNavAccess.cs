/*
 * Bridges a DCI CAN channel to the managed frame interface through the native adapter m_ad. The
 * BTR constructor turns the bus timing bytes into a baud rate and registers the controller. canRx
 * copies the adapter's receive buffer into the reused frameArray entries under m_myLock, and canTx
 * packs one frame into a driver message. Both only move frames while m_ad's channel is online.
 * GetPCBusInterfaceInfos lists the controllers the driver reports.
 */
using System.Collections.Generic;

namespace CmnDSValueAccessCore
{
	unsafe public partial class DCIAdapterBusNav
	{
		/// Opens the controller of the interface named by vendor and interface name; the baud rate comes
		/// from the bus timing registers of an SJA1000 controller at 16 MHz.
		public DCIAdapterBusNav(string sVendorName, string sInterfaceName, uint ulHwSerialNumber, byte ucBtr0, byte ucBtr1, uint ulControllerIndex)
			: this(ulHwSerialNumber, BaudrateFromBtr(ucBtr0, ucBtr1), ulControllerIndex)
		{
			DSTEnumCanIfTypeTag ifType;
			// Canif_name_init runs only when the interface type lookup returns 0, and then with
			// hardware channel 0 and the baud rate already held in m_ad->m_baudrate.
			if (0 == DCICanDriver.GetInterfaceType(sVendorName, sInterfaceName, &ifType))
			{
				m_ad->Canif_name_init(ifType, ulHwSerialNumber, m_ad->m_baudrate, 0/*hw channel*/, 0, ulControllerIndex);
			}
		}

		private static uint BaudrateFromBtr(byte ucBtr0, byte ucBtr1)
		{
			// The prescaler is twice the low six bits of BTR0 plus one, and a bit has 3 quanta
			// plus the low nibble and bits 4 to 6 of BTR1, so the divisor is never below 6.
			// Example: BTR0 0x00 and BTR1 0x14 give 2 and 3 + 4 + 1 = 8, so 16000000 / 16 =
			// 1000000.
			uint prescaler = 2u * ((ucBtr0 & 0x3Fu) + 1u);
			uint quantaPerBit = 3u + (ucBtr1 & 0x0Fu) + (((uint)ucBtr1 >> 4) & 0x07u);
			return 16000000u / (prescaler * quantaPerBit);
		}

		/// Reads the received frames; the first numFrames entries of the returned array are valid until the next call.
		virtual public ICanFrame[] canRx(ref uint numFrames)
		{
			// The lock keeps two readers from refilling the adapter buffer and frameArray at once;
			// numFrames ends at the count read, and entries past it keep older data.
			lock (m_myLock)
			{
				uint ulNumberMsg = 0;
				DSTStructCanMsgTag* msg = m_ad->ReadMessages(&ulNumberMsg);
				for (numFrames = 0; numFrames < ulNumberMsg; numFrames++, msg++)
				{
					ICanFrame f = frameArray[numFrames];
					ulong ticks = DSCDCIAdapter.ConvertTimeStamp(&msg->tTimeStamp);
					f.ApplicationTimeticks = ticks;
					f.ApplicationTimestamp = timer.TicksToSeconds((long)ticks);
					f.DeltaTime = 0.0;
					f.BusID = m_ad->m_controllerIndex;
					f.Direction = eDirection.RX;
					f.FrameID = (int)msg->ulIdentifier;
					f.DLC = (ushort)msg->ulDataLength;
					for (int i = 0; i < f.DLC && i < 8; i++)
					{
						f.Payload[i] = msg->aucData[i];
					}
					// Every message type other than a data frame is reported as CAN_ERR and
					// counted in m_numErrorFrames.
					if (DSTStructCanMsgTag.DSK_DATA_FRAME != msg->lMsgType)
					{
						f.FrameType = eBusFrameType.CAN_ERR;
						m_ad->m_numErrorFrames++;
					}
					else
					{
						f.FrameType = (DSTStructCanMsgTag.DSK_EXTENDED == msg->sFormat) ? eBusFrameType.CAN_EXT : eBusFrameType.CAN_STD;
					}
				}
				return frameArray;
			}
		}

		/// <summary>
		/// The bool is marshaled as one byte; it is true only when the adapter is online and the
		/// driver accepts the data frame, and at most 8 payload bytes are copied.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		virtual public bool canTx(ICanFrame mc)
		{
			DSTStructCanMsgTag msg = new DSTStructCanMsgTag();
			DSTStructTimeStampTag txTime;
			msg.ulIdentifier = (uint)mc.FrameID;
			msg.ulDataLength = mc.DLC;
			msg.lMsgType = DSTStructCanMsgTag.DSK_DATA_FRAME;
			msg.sFormat = (eBusFrameType.CAN_EXT == mc.FrameType) ? DSTStructCanMsgTag.DSK_EXTENDED : DSTStructCanMsgTag.DSK_STANDARD;
			for (int i = 0; i < mc.DLC && i < 8; i++)
			{
				msg.aucData[i] = mc.Payload[i];
			}
			return 1 == m_ad->TransmitMessage(&msg, &txTime);
		}

		/// One entry per controller of every CAN interface the driver finds.
		public static List<IPCBusInterfaceInfo> GetPCBusInterfaceInfos()
		{
			List<IPCBusInterfaceInfo> infos = new List<IPCBusInterfaceInfo>();
			// Room for 256 channels is passed in count with the array pinned for the native call;
			// the loop uses count as read back afterwards.
			DSTStructAvailableChannels[] channels = new DSTStructAvailableChannels[256];
			uint count = (uint)channels.Length;
			fixed (DSTStructAvailableChannels* pChannels = channels)
			{
				DCICanDriver.GetAvailableChannels(&count, pChannels);
			}
			for (uint i = 0; i < count; i++)
			{
				PCBusInterfaceInfo info = new PCBusInterfaceInfo();
				info.VendorName = DCICanDriver.GetVendorName(channels[i].tIfType);
				info.InterfaceName = DCICanDriver.GetInterfaceName(channels[i].tIfType);
				info.HwSerialNumber = channels[i].ulSerialNumber;
				info.HwSerialString = channels[i].ulSerialNumber.ToString();
				info.ControllerIndex = (byte)channels[i].ulControllerIndex;
				infos.Add(info);
			}
			return infos;
		}
	}
}
