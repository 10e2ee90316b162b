// Captures CAN frames through the library: plugs in a virtual CAN interface, lists the interfaces,
// opens the first one through DSCPCSystemAccess, lets another node send frames and prints them.
using System;
using CmnDSValueAccessCore;

internal static class Program
{
    private static unsafe int Main()
    {
        // The same number is later passed to PutOnBus, so the frames sent below go through the
        // interface plugged in here.
        DCICanDriver.PlugIn("TORNETEC", "DCI-CAN", 4711, 2);

        PCBusInterfaceScanner scanner = new PCBusInterfaceScanner();
        // ScanCAN has to run before CANInterfaces is read, or the list below has nothing from this
        // scan.
        scanner.ScanCAN();
        foreach (IPCBusInterfaceInfo info in scanner.CANInterfaces)
        {
            Console.WriteLine("interface: " + info.Description);
        }

        IPCBusInterfaceInfo used = scanner.CANInterfaces[0];
        DSCPCSystemAccess access = new DSCPCSystemAccess();
        // Only a return of 1 counts as opened; any other value ends the program with exit code 1.
        if (1 != access.initForDsCanApi(used.VendorName, used.InterfaceName, (uint)used.HwSerialNumber, 0x01, 0x1C, used.ControllerIndex))
        {
            Console.WriteLine("the interface is offline");
            return 1;
        }
        Console.WriteLine("opened " + access.getUsedAdapterTypeName() + " at " + access.getUsedBaudrate() + " bit/s");

        IBusMonitoringData[] monitoring = { new DSCBusMonitoringData(100, eBusType.CAN) };
        access.prepareCANorLINBusCapture(access.getSystemName(), 0, monitoring, null, null, null, null);
        // Capture is prepared and then started with the same system name, channel 0 and monitoring
        // array, before any frame is sent.
        access.startCANorLINBusCapture(access.getSystemName(), 0, monitoring);

        // another node on the bus
        for (uint i = 0; i < 3; i++)
        {
            // Loop values 0 to 2 give identifiers 0x100, 0x101 and 0x102, each with two data
            // bytes: i, then 0xAB.
            DSTStructCanMsgTag msg = new DSTStructCanMsgTag { ulIdentifier = 0x100 + i, ulDataLength = 2, lMsgType = DSTStructCanMsgTag.DSK_DATA_FRAME, sFormat = DSTStructCanMsgTag.DSK_STANDARD };
            msg.aucData[0] = (byte)i;
            msg.aucData[1] = 0xAB;
            DCICanDriver.PutOnBus(4711, msg);
        }

        // Fills monitoring[0] with the captured frames that the loop below reads.
        access.getCANorLINCapture(access.getSystemName(), 0, monitoring);
        foreach (IBusFrame frame in monitoring[0])
        {
            // Times are printed relative to TApp0, and only the first DLC payload bytes are shown,
            // so frame 0 prints as 0x100 followed by 00-AB.
            Console.WriteLine(string.Format("{0,8:F6} s  {1} 0x{2:X3}  {3}", frame.ApplicationTimestamp - monitoring[0].TApp0, frame.FrameType, frame.FrameID, BitConverter.ToString(frame.Payload, 0, frame.DLC)));
        }
        access.stopCANorLINCapture(access.getSystemName(), 0);
        access.reset();
        return 0;
    }
}
