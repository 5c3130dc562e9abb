// Stands in for the robotic mower behind the Xlink cloud: decodes the app's PID|LEN|DATA command packets, applies them
// and stores the answer datapoints the app reads back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace XlinkCloud.Mower
{
    public partial class SimulatedMower
    {
        private const int WrongPin = 4, NotAvailable = 3, InvalidData = 1;
        private static readonly string[] Days =
            { "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "sunday" };
        private static readonly Dictionary<int, int> Index = new Dictionary<int, int>
        {
            [0x04] = 4, [0x08] = 6, [0x0A] = 7, [0x0C] = 8, [0x2E] = -1, [0x30] = -1, [0x44] = 25, [0x46] = 26,
            [0x48] = 27, [0x4A] = 28, [0x50] = 31, [0x8A] = 55, [0xA4] = 66, [0xD8] = 92, [0xE4] = 96, [0x138] = 122,
            [0x13A] = 123, [0x142] = 125
        };

        private static string Key(int pid)
        {
            if (pid >= 0x90 && pid <= 0x98)
                return (58 + (pid - 0x90) / 2).ToString();
            if (pid >= 0xBE && pid <= 0xD0)
                return (79 + (pid - 0xBE) / 2).ToString();
            return Index.TryGetValue(pid, out var i) ? i.ToString() : null;
        }

        public void Execute(int index, string hexPacket)
        {
            lock (_lock)
            {
                if (!Online)
                    return;
                byte[] p;
                try
                {
                    p = Convert.FromHexString(hexPacket ?? "");
                }
                catch (FormatException)
                {
                    return;
                }

                if (p.Length < 2)
                    return;
                int pid = p[0] | p[1] << 8, pos = 3;
                int U8() => p[pos++];
                int U16() => p[pos++] | p[pos++] << 8;
                int I32() => BitConverter.ToInt32(p, (pos += 4) - 4);
                try
                {
                    if (p.Length != 3 + p[2] || !Apply(pid, index, U8, U16, I32))
                        Nak(pid);
                }
                catch (ArgumentException)
                {
                    Nak(pid);
                }
                catch (IndexOutOfRangeException)
                {
                    Nak(pid);
                }
            }
        }

        // false: the mower does not take this packet (unknown PID or a value out of range)
        private bool Apply(int pid, int index, Func<int> u8, Func<int> u16, Func<int> i32)
        {
            switch (pid)
            {
                case 0xE4:
                    u16();
                    int startPin = u16();
                    bool needsPin = _s.Pin != 0xFFFF && ((_s.SecurityLevel & 1) != 0 || _notification == 1);
                    int rc = Faulted ? NotAvailable : needsPin && startPin != _s.Pin ? WrongPin : 0;
                    if (rc == 0)
                    {
                        if (_notification == 1)
                            _notification = 0;
                        _nextStart = 0;
                        SetState(4, 0);
                    }

                    Answer(pid, rc);
                    return true;
                case 0xE2:
                    u16();
                    if (_s.State >= 4 && _s.State <= 6)
                        SetState(3, 0);
                    return true;
                case 0xE6:
                    int minutes = u16();
                    if (!Faulted)
                    {
                        _nextStart = minutes >= 0xFFFE ? 0 : ClockNow + minutes * 60;
                        SetState(2, 4);
                    }

                    return true;
                case 0x50:
                    Answer(pid, 0, ("mower_main_state", _s.State, 1), ("mower_sub_state", 0, 1),
                        ("battery_status", _s.Battery, 1), ("next_start", _nextStart, 4),
                        ("source_for_next_start", _s.SourceForNextStart, 1));
                    return true;
                case 0x04:
                    int oldPin = u16(), newPin = u16();
                    rc = oldPin != _s.Pin ? WrongPin : newPin == 0 || newPin > 9999 ? InvalidData : 0;
                    if (rc == 0)
                        _s.Pin = newPin;
                    Answer(pid, rc);
                    return true;
                case 0x0C:
                    bool ok = PinOk(u16());
                    if (ok && (_notification == 4 || _notification == 5))
                    {
                        _notification = 0;
                        PushStatus();
                    }

                    if (ok)
                        Answer(pid, 0, ("security_level", _s.SecurityLevel, 2));
                    else
                        Answer(pid, WrongPin);
                    return true;
                case 0x0A:
                    ok = PinOk(u16());
                    int level = u16();
                    if (ok)
                        _s.SecurityLevel = level;
                    Answer(pid, ok ? 0 : WrongPin);
                    return true;
                case 0x08:
                    rc = !PinOk(u16()) ? WrongPin : _s.Latitude == 0 && _s.Longitude == 0 ? NotAvailable : 0;
                    if (rc == 0)
                        _geofence = (_s.Latitude, _s.Longitude);
                    Answer(pid, rc, ("latitude", _geofence.Lat, 4), ("longitude", _geofence.Lon, 4));
                    return true;
                case 0x2E:
                    ok = PinOk(u16());
                    if (ok)
                        _loopCode = Random.Shared.Next(1, 0xFFFF);
                    Answer(pid, ok ? 0 : WrongPin, ("loop_code", ok ? _loopCode : 0, 2));
                    return true;
                case 0x30:
                    ok = PinOk(u16());
                    if (ok)
                        _s.Settings = new MowerSettings();
                    Answer(pid, ok ? 0 : WrongPin);
                    return true;
                case 0x44:
                case 0x46:
                case 0x48:
                case 0x4A:
                    var v = _s.Versions[(pid - 0x44) / 2];
                    Answer(pid, 0, ("device_group_no", v[0], 1), ("sub_device_no", v[1], 1),
                        ("variant_no", v[2], 1), ("major_part_of_sw_version", v[3], 1),
                        ("minor_part_of_sw_version", v[4], 1), ("build_no", v[5], 2));
                    return true;
                case 0x9A:
                    _clock = (uint)i32();
                    _timeZone = i32();
                    _clockSetAt = DateTime.UtcNow;
                    StoreRaw(Hex(pid, new byte[] { 0 }), index.ToString(), "-1");
                    return true;
                case 0x9C:
                    var clock = BitConverter.GetBytes((uint)ClockNow).Concat(BitConverter.GetBytes(_timeZone));
                    StoreRaw(Hex(pid, new byte[] { 0 }.Concat(clock).ToList()), index.ToString(), "-1");
                    return true;
                case 0x8A:
                case 0x8C:
                case 0x8E:
                    int min = u8(), max = u8();
                    if (max > 20 || min > max)
                        return false;
                    _s.Settings.Corridor[pid - 0x8A] = min;
                    _s.Settings.Corridor[pid - 0x8A + 1] = max;
                    Answer(pid, 0);
                    return Apply(0x138, index, u8, u16, i32);
                case 0x138:
                    var c = _s.Settings.Corridor;
                    Answer(pid, 0, ("min_distance_to_boundary_wire", c[0], 1), ("max_distance_to_boundary_wire", c[1], 1),
                        ("min_distance_to_guide_wire_1", c[2], 1), ("max_distance_to_guide_wire_1", c[3], 1),
                        ("min_distance_to_guide_wire_2", c[4], 1), ("max_distance_to_guide_wire_2", c[5], 1));
                    return true;
                case 0xA2:
                    _s.Settings.WireDelay = u8();
                    return Apply(0xA4, index, u8, u16, i32);
                case 0xA4:
                    Answer(pid, 0, ("delay_time_boundary_wire", _s.Settings.WireDelay, 1));
                    return true;
                case 0xD6:
                    int frost = u8();
                    if (frost > 1)
                        return false;
                    _s.Settings.FrostSensor = frost;
                    return Apply(0xD8, index, u8, u16, i32);
                case 0xD8:
                    Answer(pid, 0, ("frost_sensor", _s.Settings.FrostSensor, 1));
                    return true;
                case 0x90:
                case 0x92:
                case 0x94:
                case 0x96:
                case 0x98:
                    int how = u8(), distance = u16(), often = u16();
                    if (how > 3 || often > 100)
                        return false;
                    var point = _s.Settings.StartPoints[(pid - 0x90) / 2];
                    (point[1], point[2], point[3]) = (how, distance, often);
                    Answer(pid, 0);
                    return Apply(0x13A, index, u8, u16, i32);
                case 0x13A:
                    var fields = new List<(string, object, int)>();
                    for (int n = 0; n < 5; n++)
                    {
                        var sp = _s.Settings.StartPoints[n];
                        fields.Add(($"start_position_{n + 1}_how", sp[1], 1));
                        fields.Add(($"start_position_{n + 1}_distance", sp[2], 2));
                        fields.Add(($"start_position_{n + 1}_how_often", sp[3], 2));
                    }

                    Answer(pid, 0, fields.ToArray());
                    return true;
                case 0xBE:
                case 0xC2:
                case 0xC6:
                case 0xCA:
                case 0xCE:
                    _s.Settings.StartPoints[(pid - 0xBE) / 4][0] = u8() == 0 ? 0 : 1;
                    Answer(pid, 0);
                    for (int n = 0; n < 5; n++)
                        Apply(0xC0 + 4 * n, index, u8, u16, i32);
                    return true;
                case 0xC0:
                case 0xC4:
                case 0xC8:
                case 0xCC:
                case 0xD0:
                    Answer(pid, 0, _s.Settings.StartPoints
                        .Select((e, n) => ($"enable_start_position_{n + 1}", (object)(e[0] == 1), 1)).ToArray());
                    return true;
                case 0x140:
                    var timers = new int[14][];
                    for (int t = 0; t < 14; t++)
                    {
                        timers[t] = new[] { u8(), u8(), u16(), u8() };
                        if (timers[t][0] > 23 || timers[t][1] > 59)
                            return false;
                    }

                    _s.Settings.WeekTimers = timers;
                    return Apply(0x142, index, u8, u16, i32);
                case 0x144:
                    int timer = u8(), mode = u8();
                    if (timer > 13)
                        return false;
                    _s.Settings.WeekTimers[timer][3] = mode == 0 ? 0 : 1;
                    return Apply(0x142, index, u8, u16, i32);
                case 0x142:
                    fields = new List<(string, object, int)>();
                    for (int t = 0; t < 14; t++)
                    {
                        var w = _s.Settings.WeekTimers[t];
                        string name = $"{Days[t / 2]}_timer_{t % 2 + 1}_";
                        fields.Add((name + "start_time_hour", w[0], 1));
                        fields.Add((name + "start_time_minute", w[1], 1));
                        fields.Add((name + "length_minutes", w[2], 2));
                        fields.Add((name + "timer_mode", w[3], 1));
                    }

                    Answer(pid, 0, fields.ToArray());
                    return true;
                default:
                    return false;
            }
        }

        private bool Faulted => _s.State == 8 || _s.State == 9 || _s.State == 11;

        private bool PinOk(int pin)
        {
            return _s.Pin == 0xFFFF || pin == _s.Pin;
        }

        private void Answer(int pid, int rc, params (string Name, object Value, int Size)[] fields)
        {
            var key = Key(pid);
            if (key != null)
                Put("response", pid, rc, fields, key);
        }

        // FFFF 04 <reason 01: invalid parameter> 00 <PID LE16>, on the parameter's datapoint
        private void Nak(int pid)
        {
            Store("response", new Dictionary<string, object>
            {
                ["return_code"] = InvalidData,
                ["response_payload"] = Hex(0xFFFF, new byte[] { 1, 0, (byte)pid, (byte)(pid >> 8) })
            }, Key(pid) ?? "-1");
        }
    }
}
