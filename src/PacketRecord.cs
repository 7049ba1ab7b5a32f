/*
 * One logged packet: its text, with Output true when it was sent rather than received.
 */
using System;

namespace EngineRoom.Devices
{
    public class PacketRecord
    {
        public String Data { get; set; }
        public bool Output { get; set; }
    }
}
