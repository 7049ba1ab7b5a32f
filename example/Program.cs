/*
 * Connects to the vehicle, applies the minimum speed and four motor speeds from the command line,
 * and runs one update. It then prints the device summary, each peripheral's output bytes in hex
 * and the packet log.
 */
using System;
using System.Globalization;
using EngineRoom.Devices;

namespace EngineRoom.Devices.Example
{
    public class Program
    {
        // Arguments: MinSpeed, then the motor speeds A to D, each -1 .. 1.
        public static void Main( String[] args )
        {
            using (ROVDevice device = new ROVDevice())
            {
                // Connect comes first, because a speed set while no controller is present is only
                // stored and not written.
                device.Connect();
                // Invariant culture makes '.' the decimal separator whatever the locale. Fewer
                // than five arguments throw IndexOutOfRangeException.
                device.MinSpeed = float.Parse( args[0], CultureInfo.InvariantCulture );
                device.MotorSpeedA = float.Parse( args[1], CultureInfo.InvariantCulture );
                device.MotorSpeedB = float.Parse( args[2], CultureInfo.InvariantCulture );
                device.MotorSpeedC = float.Parse( args[3], CultureInfo.InvariantCulture );
                device.MotorSpeedD = float.Parse( args[4], CultureInfo.InvariantCulture );
                device.Update();

                Console.WriteLine( "{0}: {1}", device.Name, device.Summary );
                foreach (IPeripheral peripheral in device.Peripherals)
                    Console.WriteLine( "{0} ({1}): {2}", peripheral.DeviceID, peripheral.DeviceType, Convert.ToHexString( peripheral.OutputData ) );
                foreach (PacketRecord packet in device.Packets)
                    Console.WriteLine( "{0} {1}", packet.Output ? "sent" : "received", packet.Data );
            }
        }
    }
}
