// Stand-in for bus interface hardware: in-process virtual buses that the CAN, LIN and FlexRay driver
// stand-ins run on. A test or example plugs interfaces in (vendor, interface name, serial, controllers);
// a channel is one registered controller of a plugged-in interface; a frame sent on a channel reaches
// the other active channels of the same interface, and a frame of another node reaches all of them.
using System;
using System.Collections.Generic;

public class VirtualBusInterface
{
    public string Vendor;
    public string Name;
    public string Serial;
    public uint Controllers;
}

public unsafe class VirtualBus<TFrame> where TFrame : unmanaged
{
    private class Channel
    {
        public VirtualBusInterface Interface;
        public uint Controller;
        public bool Active;
        public Queue<TFrame> Received = new Queue<TFrame>();
    }

    private readonly object m_lock = new object();
    private readonly List<VirtualBusInterface> m_interfaces = new List<VirtualBusInterface>();
    private readonly Dictionary<uint, Channel> m_channels = new Dictionary<uint, Channel>();
    private uint m_nextHandle = 1;

    public void PlugIn(string vendor, string name, string serial, uint controllers)
    {
        lock (m_lock)
        {
            m_interfaces.Add(new VirtualBusInterface { Vendor = vendor, Name = name, Serial = serial, Controllers = controllers });
        }
    }

    public void UnplugAll()
    {
        lock (m_lock)
        {
            m_interfaces.Clear();
            m_channels.Clear();
        }
    }

    public List<VirtualBusInterface> Interfaces
    {
        get { lock (m_lock) { return new List<VirtualBusInterface>(m_interfaces); } }
    }

    /// <summary>Every controller of every plugged-in interface, at most capacity of them.</summary>
    public List<(VirtualBusInterface Interface, uint Controller)> Controllers(uint capacity)
    {
        List<(VirtualBusInterface Interface, uint Controller)> controllers = new List<(VirtualBusInterface Interface, uint Controller)>();
        foreach (VirtualBusInterface i in Interfaces)
        {
            for (uint c = 0; c < i.Controllers && controllers.Count < capacity; c++)
            {
                controllers.Add((i, c));
            }
        }
        return controllers;
    }

    /// <summary>The interface type (1, 2, ...) of a vendor and interface name; 0 if none is plugged in.</summary>
    public uint TypeOf(string vendor, string name)
    {
        lock (m_lock)
        {
            return (uint)(m_interfaces.FindIndex(i => i.Vendor == vendor && i.Name == name) + 1);
        }
    }

    public VirtualBusInterface InterfaceOfType(uint type)
    {
        lock (m_lock)
        {
            return (type > 0 && type <= m_interfaces.Count) ? m_interfaces[(int)type - 1] : null;
        }
    }

    /// <summary>Registers a controller of the first plugged-in interface that matches.</summary>
    public bool Register(Predicate<VirtualBusInterface> match, uint controller, uint* handle)
    {
        lock (m_lock)
        {
            VirtualBusInterface found = m_interfaces.Find(i => match(i) && controller < i.Controllers);
            if (null == found)
            {
                return false;
            }
            *handle = m_nextHandle++;
            m_channels.Add(*handle, new Channel { Interface = found, Controller = controller });
            return true;
        }
    }

    public bool Unregister(uint handle)
    {
        lock (m_lock)
        {
            return m_channels.Remove(handle);
        }
    }

    public bool SetActive(uint handle, bool active)
    {
        lock (m_lock)
        {
            Channel c;
            if (!m_channels.TryGetValue(handle, out c))
            {
                return false;
            }
            c.Active = active;
            return true;
        }
    }

    public bool IsActive(uint handle)
    {
        lock (m_lock)
        {
            Channel c;
            return m_channels.TryGetValue(handle, out c) && c.Active;
        }
    }

    /// <summary>Takes up to *count received frames; *count is their number afterwards.</summary>
    public bool Read(uint handle, TFrame* frames, uint* count)
    {
        lock (m_lock)
        {
            Channel c;
            uint capacity = *count;
            *count = 0;
            if (!m_channels.TryGetValue(handle, out c) || !c.Active)
            {
                return false;
            }
            while (*count < capacity && c.Received.Count > 0)
            {
                frames[(*count)++] = c.Received.Dequeue();
            }
            return true;
        }
    }

    public bool Flush(uint handle)
    {
        lock (m_lock)
        {
            Channel c;
            if (!m_channels.TryGetValue(handle, out c) || !c.Active)
            {
                return false;
            }
            c.Received.Clear();
            return true;
        }
    }

    /// <summary>Sends a frame from an active channel to the other active channels of its interface.</summary>
    public bool Send(uint handle, TFrame frame)
    {
        lock (m_lock)
        {
            Channel sender;
            if (!m_channels.TryGetValue(handle, out sender) || !sender.Active)
            {
                return false;
            }
            Deliver(sender.Interface, sender, frame);
            return true;
        }
    }

    /// <summary>Puts another node's frame on the bus of a plugged-in interface.</summary>
    public bool Put(string serial, TFrame frame)
    {
        lock (m_lock)
        {
            VirtualBusInterface iface = m_interfaces.Find(i => i.Serial == serial);
            if (null == iface)
            {
                return false;
            }
            Deliver(iface, null, frame);
            return true;
        }
    }

    private void Deliver(VirtualBusInterface iface, Channel sender, TFrame frame)
    {
        foreach (Channel c in m_channels.Values)
        {
            if (c.Interface == iface && c != sender && c.Active)
            {
                c.Received.Enqueue(frame);
            }
        }
    }
}
