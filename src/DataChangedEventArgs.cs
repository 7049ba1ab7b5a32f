/*
 * Event data naming which buffer changed, input or output, and the index of the changed byte
 * within it.
 */
using System;

namespace EngineRoom.Devices
{
    public class DataChangedEventArgs : EventArgs
    {
        public enum DataTypeEnum { INPUT, OUTPUT }

        private DataTypeEnum m_dataType;
        private int m_index;

        public DataChangedEventArgs( DataTypeEnum dataType, int index )
        {
            m_dataType = dataType;
            m_index = index;
        }

        public DataTypeEnum DataType
        {
            get { return m_dataType; }
        }

        /// <summary>
        /// Events are raised per byte, so a multi-byte write yields several of these.
        /// </summary>
        public int Index
        {
            get { return m_index; }
        }
    }
}
