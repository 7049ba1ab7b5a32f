/*
 * Contract for a connectable vehicle: its name, summary, peripherals and packet log, with Connect,
 * Disconnect and Update to drive it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EngineRoom.Devices
{
    public interface IDevice
    {
        String Name { get; }
        String Summary { get; }
        IEnumerable<IPeripheral> Peripherals { get; }
        ObservableCollection<PacketRecord> Packets { get; }

        void Connect();
        void Disconnect();
        void Update();
    }
}
