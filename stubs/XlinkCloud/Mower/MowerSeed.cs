// Stands in for the robotic mower behind the Xlink cloud: the state a mower keeps, seeded from mowers.json.
using System.Linq;

namespace XlinkCloud.Mower
{
    internal class MowerSeed
    {
        public string SerialNumber { get; set; }
        public string PairingCode { get; set; }
        public string Mac { get; set; }
        public string Name { get; set; }
        public bool Online { get; set; } = true;
        public int Pin { get; set; } = 0xFFFF;
        public int SecurityLevel { get; set; }
        public int State { get; set; } = 2;
        public int SourceForNextStart { get; set; } = 1;
        public int Battery { get; set; } = 100;
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int TimeZoneOffset { get; set; }

        // main application, cutting application, main boot, cutting boot: group, sub device, variant, major, minor, build
        public int[][] Versions { get; set; } =
        {
            new[] { 1, 0, 0, 2, 4, 17 }, new[] { 1, 1, 0, 1, 3, 5 }, new[] { 1, 0, 0, 1, 0, 2 }, new[] { 1, 1, 0, 1, 0, 1 }
        };

        public MowerSettings Settings { get; set; } = new MowerSettings();
    }

    // User settings; a factory reset brings back these defaults.
    internal class MowerSettings
    {
        // Mon1, Mon2, Tue1 ... Sun2: start hour, start minute, length minutes, enabled
        public int[][] WeekTimers { get; set; } =
            Enumerable.Range(0, 14).Select(i => i % 2 == 0 ? new[] { 9, 0, 240, 1 } : new[] { 0, 0, 0, 0 }).ToArray();

        // min/max for boundary wire, guide wire 1, guide wire 2
        public int[] Corridor { get; set; } = { 0, 10, 0, 10, 0, 10 };

        // 0xFF: boundary wire not used
        public int WireDelay { get; set; } = 5;
        public int FrostSensor { get; set; }

        // points 1..5: enabled, how, distance, how often
        public int[][] StartPoints { get; set; } =
        {
            new[] { 1, 2, 10, 60 }, new[] { 1, 3, 40, 40 }, new[] { 0, 0, 1, 0 }, new[] { 0, 0, 1, 0 }, new[] { 0, 0, 1, 0 }
        };
    }
}
