/*
 * Base for peripherals that hold an input and an output byte buffer and report changes through two
 * events. Writes go through WriteData, which announces each byte and then the whole buffer.
 * Subclasses supply the identity and Update, and can use the protected Raise helpers to report
 * output changes the same way.
 */
using System;
using System.ComponentModel;

namespace EngineRoom.Devices
{
    public abstract class AbstractPeripheral : IPeripheral
    {
        /// <summary>
        /// Both buffers are left null here, so a subclass must allocate them before WriteData or
        /// the getters are used.
        /// </summary>
        protected byte[] m_inputData;
        protected byte[] m_outputData;

        abstract public String DeviceID { get; }
        abstract public String DeviceType { get; }
        abstract public void Update();

        virtual public byte[] InputData
        {
            get { return m_inputData; }
        }

        virtual public byte[] OutputData
        {
            get { return m_outputData; }
        }

        virtual public event PropertyChangedEventHandler PropertyChanged;
        virtual public event EventHandler<DataChangedEventArgs> DataChanged;

        /// <summary>
        /// Copies the bytes into InputData at offset, raising DataChanged once per byte and
        /// PropertyChanged("InputData") once.
        /// </summary>
        virtual public void WriteData( int offset, byte[] data )
        {
            // Empty data raises only PropertyChanged. An offset past the buffer throws partway
            // through, leaving the earlier bytes written and announced.
            for (int i = 0; i < data.Length; i++)
            {
                m_inputData[offset + i] = data[i];
                RaiseDataChanged( DataChangedEventArgs.DataTypeEnum.INPUT, offset + i );
            }
            RaisePropertyChanged( "InputData" );
        }

        /// <summary>
        /// Goes through the virtual WriteData, so an override also handles single bytes.
        /// </summary>
        public void WriteByte( int offset, byte data )
        {
            WriteData( offset, new byte[] { data } );
        }

        protected void RaiseDataChanged( DataChangedEventArgs.DataTypeEnum dataType, int index )
        {
            if (DataChanged != null)
                DataChanged(this, new DataChangedEventArgs(dataType, index));
        }

        protected void RaisePropertyChanged( String propertyName )
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
