// Stand-in for the real-time platform's Data Target Access (torneTec.Router.Interop.DTA): the calls the
// library makes, over in-process platform applications. The host (a test or program) creates a platform
// application per board name, or per device and application, and ticks its task; an application has byte
// memory (little endian), its time, and captures that take one sample of their variables per task tick.
// Return codes: 0 for success, 1 for an error.
using System;
using System.Collections.Generic;
using torneTec.Common.DataTypes;

namespace torneTec.Router.Interop.DTA
{
    public static class DataType
    {
        public const BaseType DT_INT8 = BaseType.bsInt8;
        public const BaseType DT_UINT8 = BaseType.bsUInt8;
        public const BaseType DT_INT16 = BaseType.bsInt16;
        public const BaseType DT_UINT16 = BaseType.bsUInt16;
        public const BaseType DT_INT32 = BaseType.bsInt32;
        public const BaseType DT_UINT32 = BaseType.bsUInt32;
        public const BaseType DT_INT64 = BaseType.bsInt64;
        public const BaseType DT_UINT64 = BaseType.bsUInt64;
        public const BaseType DT_FLOAT32 = BaseType.bsSingle;
        public const BaseType DT_FLOAT64 = BaseType.bsDouble;
    }

    /// <summary>A connection to a platform application.</summary>
    public struct DsCDTAApplication
    {
        public int m_id;
    }

    /// <summary>A capture of a platform application.</summary>
    public struct DsCDTACapture
    {
        public int m_id;
    }

    /// <summary>Pointer offsets: the variable's address holds a pointer, to which the first offset is added, and so on.</summary>
    public unsafe struct DsCDTAOffset
    {
        public byte m_count;
        public fixed uint m_values[3];
    }

    /// <summary>A platform application as the host runs it.</summary>
    public unsafe class DTAPlatformApplication
    {
        private class Capture
        {
            public List<uint> Addresses = new List<uint>();
            public List<DsCDTAOffset> Offsets = new List<DsCDTAOffset>();
            public bool Active;
            public List<double> Times = new List<double>();
            public List<uint>[] Values;
        }

        private static readonly List<DTAPlatformApplication> s_applications = new List<DTAPlatformApplication>();
        private static readonly List<Capture> s_captures = new List<Capture>();

        public readonly string Name;
        public readonly string Application;
        public readonly byte[] Memory = new byte[65536];
        private double m_time;
        private readonly List<Capture> m_captures = new List<Capture>();

        private DTAPlatformApplication(string name, string application)
        {
            Name = name;
            Application = application;
        }

        /// <summary>Starts the application of a board (PHS bus) or of a device (SCALEXIO) for the library to connect to.</summary>
        public static DTAPlatformApplication Create(string name, string application = null)
        {
            lock (s_applications)
            {
                DTAPlatformApplication a = new DTAPlatformApplication(name, application);
                s_applications.Add(a);
                return a;
            }
        }

        public static void RemoveAll()
        {
            lock (s_applications)
            {
                s_applications.Clear();
                s_captures.Clear();
            }
        }

        /// <summary>The platform time in seconds.</summary>
        public double Time
        {
            get { lock (s_applications) { return m_time; } }
        }

        /// <summary>One step of the platform's task: the time advances and every active capture takes a sample.</summary>
        public void Tick(double period)
        {
            lock (s_applications)
            {
                m_time += period;
                foreach (Capture c in m_captures)
                {
                    if (c.Active)
                    {
                        c.Times.Add(m_time);
                        for (int i = 0; i < c.Addresses.Count; i++)
                        {
                            DsCDTAOffset offset = c.Offsets[i];
                            c.Values[i].Add(BitConverter.ToUInt32(Memory, (int)Resolve(c.Addresses[i], offset)));
                        }
                    }
                }
            }
        }

        internal static DTAPlatformApplication Find(string name, string application)
        {
            return s_applications.Find(a => a.Name == name && a.Application == application);
        }

        internal static DTAPlatformApplication Get(int id)
        {
            return (id > 0 && id <= s_applications.Count) ? s_applications[id - 1] : null;
        }

        internal uint Resolve(uint address, DsCDTAOffset offset)
        {
            for (int i = 0; i < offset.m_count; i++)
            {
                address = BitConverter.ToUInt32(Memory, (int)address) + offset.m_values[i];
            }
            return address;
        }

        internal static int Connect(DsCDTAApplication* app, string name, string application)
        {
            lock (s_applications)
            {
                app->m_id = s_applications.IndexOf(Find(name, application)) + 1;
                return (0 == app->m_id) ? DTA.ERROR : DTA.OK;
            }
        }

        internal static object Lock
        {
            get { return s_applications; }
        }

        internal int CreateCapture()
        {
            Capture c = new Capture();
            m_captures.Add(c);
            s_captures.Add(c);
            return s_captures.Count;
        }

        internal static bool AddVariable(int capture, uint address, DsCDTAOffset offset)
        {
            Capture c = GetCapture(capture);
            if (null == c || c.Active)
            {
                return false;
            }
            c.Addresses.Add(address);
            c.Offsets.Add(offset);
            return true;
        }

        internal static bool SetActive(int capture, bool active)
        {
            Capture c = GetCapture(capture);
            if (null == c || c.Active == active)
            {
                return false;
            }
            if (active)
            {
                c.Times.Clear();
                c.Values = new List<uint>[c.Addresses.Count];
                for (int i = 0; i < c.Values.Length; i++)
                {
                    c.Values[i] = new List<uint>();
                }
            }
            c.Active = active;
            return true;
        }

        internal static bool Fetch(int capture, out double[] times, out uint[][] values)
        {
            Capture c = GetCapture(capture);
            times = null;
            values = null;
            if (null == c || null == c.Values)
            {
                return false;
            }
            times = c.Times.ToArray();
            c.Times.Clear();
            values = new uint[c.Values.Length][];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = c.Values[i].ToArray();
                c.Values[i].Clear();
            }
            return true;
        }

        private static Capture GetCapture(int capture)
        {
            return (capture > 0 && capture <= s_captures.Count) ? s_captures[capture - 1] : null;
        }
    }

    /// <summary>The Data Target Access calls.</summary>
    public static unsafe class DTA
    {
        internal const int OK = 0;
        internal const int ERROR = 1;

        /// <summary>Connects to the application of a board of a PHS bus system.</summary>
        public static int ApplicationConnect(DsCDTAApplication* app, string boardName)
        {
            return DTAPlatformApplication.Connect(app, boardName, null);
        }

        /// <summary>Opens an application (image file or application id) on a SCALEXIO device.</summary>
        public static int ApplicationOpen(DsCDTAApplication* app, string deviceName, string application)
        {
            return DTAPlatformApplication.Connect(app, deviceName, application);
        }

        private static int Size(BaseType dataType)
        {
            switch (dataType)
            {
                case DataType.DT_INT8:
                case DataType.DT_UINT8:
                    return 1;
                case DataType.DT_INT16:
                case DataType.DT_UINT16:
                    return 2;
                case DataType.DT_INT32:
                case DataType.DT_UINT32:
                case DataType.DT_FLOAT32:
                    return 4;
                case DataType.DT_INT64:
                case DataType.DT_UINT64:
                case DataType.DT_FLOAT64:
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>Copies the bytes of a variable of the given type between the application's memory and data.</summary>
        private static int Access(DsCDTAApplication* app, uint address, BaseType dataType, DsCDTAOffset* offset, byte* data, bool write)
        {
            lock (DTAPlatformApplication.Lock)
            {
                DTAPlatformApplication a = DTAPlatformApplication.Get(app->m_id);
                int size = Size(dataType);
                if (null == a || 0 == size)
                {
                    return ERROR;
                }
                try
                {
                    uint at = a.Resolve(address, *offset);
                    if ((long)at + size > a.Memory.Length)
                    {
                        return ERROR;
                    }
                    for (int i = 0; i < size; i++)
                    {
                        if (write)
                        {
                            a.Memory[at + i] = data[i];
                        }
                        else
                        {
                            data[i] = a.Memory[at + i];
                        }
                    }
                    return OK;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return ERROR;
                }
            }
        }

        public static int ApplicationReadVariable(DsCDTAApplication* app, uint address, BaseType dataType, DsCDTAOffset* offset, byte* data)
        {
            return Access(app, address, dataType, offset, data, false);
        }

        public static int ApplicationWriteVariable(DsCDTAApplication* app, uint address, BaseType dataType, DsCDTAOffset* offset, byte* data)
        {
            return Access(app, address, dataType, offset, data, true);
        }

        /// <summary>The application's time in seconds.</summary>
        public static int ApplicationGetTime(DsCDTAApplication* app, double* time)
        {
            DTAPlatformApplication a = DTAPlatformApplication.Get(app->m_id);
            if (null == a)
            {
                return ERROR;
            }
            *time = a.Time;
            return OK;
        }

        /// <summary>Creates a capture on a task of the application.</summary>
        public static int ApplicationCreateCapture(DsCDTAApplication* app, uint taskIndex, DsCDTACapture* capture)
        {
            lock (DTAPlatformApplication.Lock)
            {
                DTAPlatformApplication a = DTAPlatformApplication.Get(app->m_id);
                capture->m_id = (null == a) ? 0 : a.CreateCapture();
                return (0 == capture->m_id) ? ERROR : OK;
            }
        }

        /// <summary>Adds a 32 bit unsigned variable to a capture that does not run.</summary>
        public static int CaptureAddVariable(DsCDTACapture* capture, uint address, DsCDTAOffset* offset)
        {
            lock (DTAPlatformApplication.Lock)
            {
                return DTAPlatformApplication.AddVariable(capture->m_id, address, *offset) ? OK : ERROR;
            }
        }

        public static int CaptureStart(DsCDTACapture* capture)
        {
            lock (DTAPlatformApplication.Lock)
            {
                return DTAPlatformApplication.SetActive(capture->m_id, true) ? OK : ERROR;
            }
        }

        public static int CaptureStop(DsCDTACapture* capture)
        {
            lock (DTAPlatformApplication.Lock)
            {
                return DTAPlatformApplication.SetActive(capture->m_id, false) ? OK : ERROR;
            }
        }

        /// <summary>The samples taken since the capture started or was last fetched: the time of each step and the values of each variable.</summary>
        public static int CaptureFetchResult(DsCDTACapture* capture, out double[] times, out uint[][] values)
        {
            lock (DTAPlatformApplication.Lock)
            {
                return DTAPlatformApplication.Fetch(capture->m_id, out times, out values) ? OK : ERROR;
            }
        }
    }
}
