/*
 * Tests ROVDevice's packet log, speed properties, peripheral listing, change events and behaviour
 * after disconnecting. Each step is observed through the device's events and logged packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EngineRoom.Devices;
using Xunit;

namespace EngineRoom.Devices.Tests
{
    public class ROVDeviceTests
    {
        [Fact]
        public void ReportPacketKeepsTheNewest100()
        {
            using ROVDevice device = new ROVDevice();
            // Even i marks a sent packet. With 101 packets p0 is dropped, so index 0 holds p1, a
            // received packet.
            for (int i = 0; i < 101; i++)
                device.ReportPacket( i % 2 == 0, "p" + i );

            Assert.Equal( 100, device.Packets.Count );
            Assert.Equal( "p1", device.Packets[0].Data );
            Assert.False( device.Packets[0].Output );
            Assert.Equal( "p100", device.Packets[99].Data );
        }

        [Fact]
        public void SpeedWithoutControllerIsStoredAndRaisedOnce()
        {
            using ROVDevice device = new ROVDevice();
            List<String> raised = new List<String>();
            device.PropertyChanged += (s, e) => raised.Add( e.PropertyName );

            // There is no Connect here, so the value is only stored, and setting the same value
            // again must not raise a second change.
            device.MotorSpeedA = 0.5f;
            device.MotorSpeedA = 0.5f;

            Assert.Equal( 0.5f, device.MotorSpeedA );
            Assert.Equal( new[] { "MotorSpeedA" }, raised );
        }

        [Fact]
        public void ConnectListsThePeripherals()
        {
            using ROVDevice device = new ROVDevice();
            device.Connect();

            // Peripherals come in device order, and only the first has a known type.
            Assert.Equal( new[] { "Device - 1", "Device - 2" }, device.Peripherals.Select( p => p.DeviceID ) );
            Assert.Equal( new[] { "Motor Controller", "Unknown" }, device.Peripherals.Select( p => p.DeviceType ) );
        }

        [Fact]
        public void SpeedsReachTheMotorController()
        {
            using ROVDevice device = new ROVDevice();
            device.Connect();
            device.MinSpeed = 0.5f;
            device.MotorSpeedA = 0.5f;
            device.MotorSpeedB = 1f;
            device.MotorSpeedC = -1f;
            device.MotorSpeedD = 0f;

            // Bytes 1 to 4 follow speeds A to D and byte 5 holds MinSpeed. Here 0.5 gives 95, 1
            // gives 127, -1 gives 129 and 0 gives 0, while byte 0 stays 0.
            Assert.Equal( new byte[] { 0, 95, 127, 129, 0, 95 }, device.Peripherals.First().InputData );
        }

        [Fact]
        public void UpdateRaisesOnlyChangedOutputs()
        {
            using ROVDevice device = new ROVDevice();
            device.Connect();
            IPeripheral controller = device.Peripherals.First();
            device.MotorSpeedA = 1f;
            device.MotorSpeedB = 1f;
            List<String> raised = new List<String>();
            // Handlers are subscribed after the speeds are set, so only Update's events are
            // caught.
            controller.DataChanged += (s, e) => raised.Add( e.DataType + " " + e.Index );
            controller.PropertyChanged += (s, e) => raised.Add( e.PropertyName );

            device.Update();
            // Only bytes 1 and 2 changed, so only they are announced, followed by OutputData.
            Assert.Equal( new[] { "OUTPUT 1", "OUTPUT 2", "OutputData" }, raised );
            Assert.Equal( 127, controller.OutputData[2] );

            raised.Clear();
            // The output already matches the input, so nothing is raised.
            device.Update();
            Assert.Empty( raised );
        }

        [Fact]
        public void WriteDataReachesTheDeviceAndIsLogged()
        {
            using ROVDevice device = new ROVDevice();
            device.Connect();
            IPeripheral sensor = device.Peripherals.Last();
            List<String> raised = new List<String>();
            sensor.DataChanged += (s, e) => raised.Add( e.DataType + " " + e.Index );
            sensor.PropertyChanged += (s, e) => raised.Add( e.PropertyName );

            sensor.WriteData( 0, new byte[] { 0x12, 0xAB } );
            device.Update();

            Assert.Equal( new byte[] { 0x12, 0xAB }, sensor.OutputData );
            Assert.Equal( new[] { "INPUT 0", "INPUT 1", "InputData", "OUTPUT 0", "OUTPUT 1", "OutputData" }, raised );
            // One two-byte write produces exactly one sent packet, holding the device id and both
            // bytes in hex. Update then logs the same text as received.
            PacketRecord sent = device.Packets.Single( p => p.Output );
            Assert.Equal( "02 12AB", sent.Data );
            Assert.Contains( device.Packets, p => !p.Output && p.Data == "02 12AB" );
        }

        [Fact]
        public void SpeedAfterDisconnectIsNotWritten()
        {
            // There is no using here: the test disposes explicitly after two Disconnect calls, to
            // check that both are tolerated before a speed is set.
            ROVDevice device = new ROVDevice();
            device.Connect();
            IPeripheral controller = device.Peripherals.First();
            device.Disconnect();
            device.Disconnect();
            device.Dispose();

            device.MotorSpeedA = 1f;

            Assert.Equal( 1f, device.MotorSpeedA );
            // The controller captured earlier sees no write and nothing is logged, so Connect by
            // itself logs no packets.
            Assert.Equal( 0, controller.InputData[1] );
            Assert.Empty( device.Packets );
        }
    }
}
