/*
 * Wraps one native device handle as a peripheral and mirrors its input and output bytes in managed
 * arrays. The constructor sizes both arrays from the native device and snapshots the output bytes.
 * Update then polls the device and reports each output byte that differs from that snapshot.
 * WriteData updates the base copy first and then passes the same bytes to the native device.
 */
using System;
using System.Runtime.InteropServices;
using BotInterface;

namespace EngineRoom.Devices
{
    public class ROVPeripheral : AbstractPeripheral
    {
        private unsafe Device* m_peripheral;


        public unsafe ROVPeripheral( Device* peripheral)
        {
            m_peripheral = peripheral;
            m_inputData = new byte[(int)NativeMethods.GetInputSize(m_peripheral)];
            m_outputData = new byte[(int)NativeMethods.GetOutputSize(m_peripheral)];

            // Seeding the output cache means the first Update raises events only for bytes that
            // change after construction.
            for (int i = 0; i < m_outputData.Length; i++)           
                m_outputData[i] = NativeMethods.GetOutputByte(m_peripheral, i);
        }

        public unsafe override String DeviceID
        {
            get
            {
                return string.Format("Device - {0}", NativeMethods.GetDeviceId(m_peripheral));
            }
        }

        public unsafe override String DeviceType
        {
            get
            {
                // Only type code 'T' is recognised; ROVDevice matches the returned text to pick
                // its motor controller.
                switch ( (char)NativeMethods.GetPeripheralType( m_peripheral ) )
                {
                    case 'T':
                        return "Motor Controller";
                }
                return "Unknown";
            }
        }

        public unsafe override void WriteData( int offset, byte[] data )
        {
            base.WriteData( offset, data );

            // The bytes are copied into unmanaged memory that is allocated and freed within each
            // call.
            sbyte* buffer = (sbyte *)NativeMemory.Alloc((nuint)data.Length);
            int i = 0;
            foreach ( byte value in data )
            {
                buffer[i] = (sbyte)value;
                i++;
            }

            NativeMethods.WriteBytes(m_peripheral, buffer, offset, data.Length );

            NativeMemory.Free(buffer);
        }

        public unsafe override void Update()
        {
            NativeMethods.UpdatePeripheral( m_peripheral );

            // Each differing byte raises its own DataChanged event, while OutputData is raised
            // once per Update and only if something changed.
            bool changed = false;
            for (int i = 0; i < m_outputData.Length; i++)
            {
                Byte outputByte = NativeMethods.GetOutputByte( m_peripheral, i);
                 
                if ( m_outputData[i] != outputByte )
                {
                    m_outputData[i] = outputByte;
                    changed = true;
                    RaiseDataChanged( DataChangedEventArgs.DataTypeEnum.OUTPUT , i);
                }            
            }
            if ( changed )
                RaisePropertyChanged( "OutputData" );
        }
    }
        
}
