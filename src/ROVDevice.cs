/*
 * Wraps a native ROV link as a bindable device. Connect creates the native interface, wraps each
 * device it reports as a peripheral, and keeps the motor controller among them. The four motor
 * speed properties and MinSpeed turn a float into a signed byte, write it to that controller at
 * offsets 1 to 5, and raise PropertyChanged for each accepted change. Packets the native side
 * reports through ReportPacket collect in a bounded observable list. Update polls every
 * peripheral, so Connect must run first, and Disconnect and Dispose release the native interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BotInterface;

namespace EngineRoom.Devices
{
    public class ROVDevice : IDevice, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Native handle created in Connect and released in Disconnect; it is null whenever no link
        /// is open.
        /// </summary>
        unsafe private ROVInterface* m_rovInterface;

        /// <summary>
        /// Created only in Connect, so this list and Peripherals stay null until then.
        /// </summary>
        private List<IPeripheral> m_peripherals;
        /// <summary>
        /// Holds at most the 100 most recent packets, oldest first.
        /// </summary>
        private ObservableCollection<PacketRecord> m_packets = new ObservableCollection<PacketRecord>();

        /// <summary>
        /// Set in Connect to a peripheral typed Motor Controller; while null, the speed setters
        /// only store the value and notify.
        /// </summary>
        private IPeripheral m_motorController = null;

        private float m_motorSpeedA;
        private float m_motorSpeedB;
        private float m_motorSpeedC;
        private float m_motorSpeedD;
        private float m_minSpeed;

        public unsafe ROVDevice()
        {
            m_rovInterface = null;
            // Assigned before any controller exists, so the setter stores the value and raises
            // MinSpeed without writing to hardware.
            MinSpeed = 0.47244096f;
            
        }

        private void DisposeManaged()
        {
            ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
            Disconnect();
        }

        virtual public String Name
        {
            get
            {
                return "DoFROV";
            }
        }

        virtual public String Summary
        {
            get
            {
                return "Summary! Yar!";
            }
        }


        virtual unsafe public void Connect()
        {
            unsafe
            {
                // Create the underlying reference, which reports each packet on the link
                m_rovInterface = NativeMethods.CreateInterface( ReportPacket );
                m_peripherals = new List<IPeripheral>();
                int count = NativeMethods.GetDeviceCount( m_rovInterface );
                for (int i = 0; i < count; i++)
                {
                    ROVPeripheral peripheral = new ROVPeripheral( NativeMethods.GetDevice( m_rovInterface, i ) );
                    m_peripherals.Add( peripheral );
                    // If several peripherals report this type, the later one replaces the earlier.
                    if (peripheral.DeviceType == "Motor Controller")
                        m_motorController = peripheral;
                }
            }
        }

        virtual unsafe public void Disconnect()
        {
            unsafe
            {
                // Destroy the underlying reference
                // Disconnect can be called repeatedly. With a null interface it only clears the
                // fields.
                if (m_rovInterface != null)
                    NativeMethods.DeleteInterface( m_rovInterface , 1);
                m_rovInterface = null;

                m_motorController = null;
            }
        }

        virtual public void Update()
        {
            // Throws if called before Connect, because the peripheral list is created there.
            foreach (IPeripheral peripheral in Peripherals)
            {
                // Ensure values match
                peripheral.Update();
            }
        }        
         
        public void ReportPacket( bool output , String data )
        {
            PacketRecord record = new PacketRecord();
            record.Data = data;
            record.Output = output;
            m_packets.Add( record );
            // Trimming after the add keeps the count at 100: the 101st packet evicts the first.
            if (m_packets.Count > 100)
                m_packets.RemoveAt(0);
            RaisePropertyChanged("Packets");

            
        }

        public float MotorSpeedA
        {
            get { return m_motorSpeedA; }
            set
            {
                // Equal values return early, so an unchanged speed causes no repeated write or
                // notification.
                if (m_motorSpeedA == value)
                    return;
                m_motorSpeedA = value;
                // Offset 1 holds motor A, and B, C, D and MinSpeed use offsets 2 to 5. The sbyte
                // result is cast to byte, so negative speeds arrive as two's-complement bytes; for
                // example, -95 becomes 161.
                if( m_motorController != null )
                    m_motorController.WriteByte(1, (byte)TranslateSpeed(value));
                    
                RaisePropertyChanged("MotorSpeedA");
            }
        }

        public float MotorSpeedB
        {
            get { return m_motorSpeedB; }
            set
            {
                if (m_motorSpeedB == value)
                    return;
                m_motorSpeedB = value;
                if (m_motorController != null)
                    m_motorController.WriteByte(2, (byte)TranslateSpeed(value));
                RaisePropertyChanged("MotorSpeedB");
            }
        }

        public float MotorSpeedC
        {
            get { return m_motorSpeedC; }
            set
            {
                if (m_motorSpeedC == value)
                    return;
                m_motorSpeedC = value;
                if (m_motorController != null)
                    m_motorController.WriteByte(3, (byte)TranslateSpeed(value));
                RaisePropertyChanged("MotorSpeedC");
            }
        }

        public float MotorSpeedD
        {
            get { return m_motorSpeedD; }
            set
            {
                if (m_motorSpeedD == value)
                    return;
                m_motorSpeedD = value;
                if (m_motorController != null)
                    m_motorController.WriteByte(4, (byte)TranslateSpeed(value));
                RaisePropertyChanged("MotorSpeedD");
            }
        }

        public float MinSpeed
        {
            get { return m_minSpeed; }
            set
            {
                if (m_minSpeed == value)
                    return;
                m_minSpeed = value;
                if (m_motorController != null)
                    m_motorController.WriteByte(5, (byte)TranslateSpeed(value));
                RaisePropertyChanged("MinSpeed");
            }
        }

        virtual public IEnumerable<IPeripheral> Peripherals
        {
            get { return m_peripherals; }
        }

        virtual public ObservableCollection<PacketRecord> Packets
        {
            get { return m_packets; }
        }

        virtual public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged( String propertyName )
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Scales the speed so any non-zero input lands beyond plus or minus MinSpeed, then maps it
        /// to plus or minus 127. With MinSpeed 0.5 and speed 0.5, 0.5 times 0.5 is 0.25, plus 0.5
        /// is 0.75, and times 127 is 95.25, truncated to 95. A speed of 1 gives 127, -1 gives -127,
        /// and 0 stays 0.
        /// </summary>
        private sbyte TranslateSpeed(float speed)
        {
            // speed is 1 .. -1 need a small scale factor and a config offset
            speed = (float)((1.0 - MinSpeed) * speed);
            if (speed > 0)
                speed = speed + MinSpeed;
            else if (speed < 0)
                speed = speed - MinSpeed;
            
            return (sbyte)(speed * 127.0);
                 
        }

        /// <summary>
        /// Both branches end in Disconnect, so explicit disposal and finalization release the
        /// native interface the same way.
        /// </summary>
        virtual protected void Dispose( bool disposing )
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            { 
                // Disconnect the peripheral
                ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            // Also remove object from finalizer queue
            GC.SuppressFinalize( this );            
        }
        
    }
}
