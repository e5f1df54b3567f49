// Stand-in for Windows Phone's Microsoft.Devices.Sensors accelerometer (a device this machine does not have):
// it starts and stops and never has a reading to report.
using System;

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading { }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    public class AccelerometerFailedException : Exception
    {
        public AccelerometerFailedException(string message) : base(message) { }
    }

    public class Accelerometer
    {
        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start() { }
        public void Stop() { }
    }
}
