// STAND-IN for the native BotInterface library and the ROV behind it, which cannot be had here.
// It simulates a vehicle with two devices in unmanaged memory: id 1, a motor controller ('T')
// with 6 registers (1 to 4 motors A to D, 5 the minimum speed), and id 2, a depth sensor ('D')
// with 2. WriteBytes stores bytes into a device's input registers and UpdatePeripheral makes the
// device apply them to its output registers. Each call hands the interface's PacketHandler a
// packet: the device id and its register bytes in hex, sent (true) or received (false).
using System;
using System.Runtime.InteropServices;

namespace BotInterface
{
    public delegate void PacketHandler( bool output, String data );

    public unsafe struct ROVInterface
    {
        public IntPtr Handler;
        public int DeviceCount;
        public Device* Devices;
    }

    public unsafe struct Device
    {
        public ROVInterface* Owner;
        public int Id;
        public sbyte Type;
        public int Size;
        public fixed byte Input[6];
        public fixed byte Output[6];
    }

    public static unsafe class NativeMethods
    {
        public static ROVInterface* CreateInterface( PacketHandler handler )
        {
            ROVInterface* rov = (ROVInterface*)NativeMemory.AllocZeroed((nuint)sizeof(ROVInterface));
            // The handle keeps the handler alive until DeleteInterface.
            rov->Handler = GCHandle.ToIntPtr(GCHandle.Alloc(handler));
            rov->DeviceCount = 2;
            rov->Devices = (Device*)NativeMemory.AllocZeroed((nuint)rov->DeviceCount, (nuint)sizeof(Device));
            InitDevice(rov->Devices, rov, 1, 'T', 6);
            InitDevice(rov->Devices + 1, rov, 2, 'D', 2);
            return rov;
        }

        private static void InitDevice( Device* device, ROVInterface* owner, int id, char type, int size )
        {
            device->Owner = owner;
            device->Id = id;
            device->Type = (sbyte)type;
            device->Size = size;
        }

        public static void DeleteInterface( ROVInterface* rov, uint flags )
        {
            GCHandle.FromIntPtr(rov->Handler).Free();
            NativeMemory.Free(rov->Devices);
            NativeMemory.Free(rov);
        }

        public static int GetDeviceCount( ROVInterface* rov )
        {
            return rov->DeviceCount;
        }

        public static Device* GetDevice( ROVInterface* rov, int index )
        {
            return rov->Devices + index;
        }

        public static uint GetInputSize( Device* device )
        {
            return (uint)device->Size;
        }

        public static uint GetOutputSize( Device* device )
        {
            return (uint)device->Size;
        }

        public static byte GetOutputByte( Device* device, int index )
        {
            return device->Output[index];
        }

        public static int GetDeviceId( Device* device )
        {
            return device->Id;
        }

        public static sbyte GetPeripheralType( Device* device )
        {
            return device->Type;
        }

        public static void WriteBytes( Device* device, sbyte* data, int offset, int length )
        {
            for (int i = 0; i < length; i++)
                device->Input[offset + i] = (byte)data[i];
            Send(device, true, device->Input);
        }

        public static void UpdatePeripheral( Device* device )
        {
            for (int i = 0; i < device->Size; i++)
                device->Output[i] = device->Input[i];
            Send(device, false, device->Output);
        }

        private static void Send( Device* device, bool output, byte* registers )
        {
            PacketHandler handler = (PacketHandler)GCHandle.FromIntPtr(device->Owner->Handler).Target;
            handler(output, String.Format("{0:X2} {1}", device->Id, Convert.ToHexString(new ReadOnlySpan<byte>(registers, device->Size))));
        }
    }
}
