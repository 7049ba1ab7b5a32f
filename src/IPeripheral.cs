/*
 * Contract for one device on the vehicle: its identity, input and output byte buffers, per-byte
 * change events, and methods to write input and update.
 */
using System;
using System.ComponentModel;

namespace EngineRoom.Devices
{
    public interface IPeripheral : INotifyPropertyChanged
    {
        String DeviceID { get; }
        String DeviceType { get; }
        byte[] InputData { get; }
        byte[] OutputData { get; }

        event EventHandler<DataChangedEventArgs> DataChanged;

        void WriteData( int offset, byte[] data );
        void WriteByte( int offset, byte data );
        void Update();
    }
}
