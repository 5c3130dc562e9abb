using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BleAgent;
using BleAgent.Command.CommandQueue;
using BleAgent.Command.WriteCommand;
using nexus.protocols.ble;
using Xunit;
using static ObreNex.Tests.BleAgent.WriteCommandTests;

namespace ObreNex.Tests.BleAgent
{
    public class CommandQueueTests
    {
        private readonly CommandQueueManager _queue = new CommandQueueManager();
        private readonly RecordingGattServer _gatt = new RecordingGattServer();
        private readonly BLEDeviceOperator _operator = new BLEDeviceOperator("AABBCCDDEEFF", null);

        public CommandQueueTests()
        {
            _operator._gattServer = _gatt;
        }

        private void Write(byte[] command)
        {
            _queue.AddCommand(CommandRequest.NewWriteRequest(_operator, command));
        }

        private void Notified(string frame, BLEDeviceOperator.CommandType type = BLEDeviceOperator.CommandType.Nodify)
        {
            _queue.ReceivedDataBack(Hex(frame), type);
        }

        [Fact]
        public void EachWrite_WaitsForTheAnswerOfItsType_AndGetData_ForTheEndOfTheBurst()
        {
            var command = new WriteCommand();
            var command84 = command.Get0x84Command("AABBCCDDEEFF").GetBytes();
            var command10 = command.Get0x10Command().GetBytes();
            var command87 = command.Get0x87Command("AABBCCDDEEFF").GetBytes();

            _queue.AddCommand(CommandRequest.NewNotifyRequest(_operator));
            Write(command84);
            Write(command10);
            Write(command87);
            Assert.Equal(new[] { "notify 6e400003", "6e400002 " + Convert.ToHexString(command84) }, _gatt.Log);

            Notified("AA 84 4F 4B 00", BLEDeviceOperator.CommandType.Write);
            Notified("AA 86 4F 4B 00");
            Assert.Equal(2, _gatt.Log.Count);
            Notified("AA 84 4F 4B 00");
            Assert.Equal("6e400002 " + Convert.ToHexString(command10), _gatt.Log.Last());

            Notified("AA 01 63 79 19 11 1E 20 21 19 12 10 AB CD 11 24 28 04 00 00");
            Notified("AA 04 8D 02 83 D5 28 00 05 64 00 2C 01 10 0E 24 07 00 00 00");
            Assert.Equal(3, _gatt.Log.Count);
            Notified("AA 1F 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00");
            Assert.Equal("6e400002 " + Convert.ToHexString(command87), _gatt.Log.Last());

            Notified("AA 87 04 14 02 28 01 06 00");
            Assert.Equal(4, _gatt.Log.Count);
        }

        [Fact]
        public async Task UnansweredWrite_IsSentThreeTimesOneSecondApart_ThenTheNextOneGoes()
        {
            var command = new WriteCommand();
            var lockCommand = "6e400002 " + Convert.ToHexString(command.Get0x82Command().GetBytes());
            var identifyCommand = "6e400002 " + Convert.ToHexString(command.Get0x86Command("AABBCCDDEEFF").GetBytes());
            var clock = Stopwatch.StartNew();

            Write(command.Get0x82Command().GetBytes());
            Write(command.Get0x86Command("AABBCCDDEEFF").GetBytes());
            while (_gatt.Log.Count < 4 && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                await Task.Delay(50);
            }

            Assert.Equal(new[] { lockCommand, lockCommand, lockCommand, identifyCommand }, _gatt.Log);
            Assert.InRange(clock.Elapsed, TimeSpan.FromSeconds(2.9), TimeSpan.FromSeconds(9));
            Notified("AA 86 4F 4B 00");
        }

        // batteries that connect at once open their notifications from their own threads while the queue runs
        [Fact]
        public void RequestsQueuedFromTwoThreadsAtOnce_AreAllSent()
        {
            Parallel.For(0, 2, _ =>
            {
                for (var i = 0; i < 500; i++)
                {
                    _queue.AddCommand(CommandRequest.NewNotifyRequest(_operator));
                }
            });

            Assert.Equal(1000, _gatt.Log.Count(entry => entry == "notify 6e400003"));
        }

        private class RecordingGattServer : IBleGattServerConnection
        {
            private readonly List<string> _log = new List<string>();

            public List<string> Log
            {
                get
                {
                    lock (_log)
                    {
                        return _log.ToList();
                    }
                }
            }

            private void Add(string entry)
            {
                lock (_log)
                {
                    _log.Add(entry);
                }
            }

            public Task<byte[]> WriteCharacteristicValue(Guid service, Guid characteristic, byte[] value)
            {
                Add(characteristic.ToString().Substring(0, 8) + " " + Convert.ToHexString(value));
                return Task.FromResult(value);
            }

            public IDisposable NotifyCharacteristicValue(Guid service, Guid characteristic, Action<byte[]> onValueChanged, Action<Exception> onError)
            {
                Add("notify " + characteristic.ToString().Substring(0, 8));
                return Disposable.Empty;
            }

            public Task Disconnect() => Task.CompletedTask;

            public Task<IEnumerable<Guid>> ListAllServices() => throw new NotSupportedException();

            public Task<byte[]> ReadCharacteristicValue(Guid service, Guid characteristic) => throw new NotSupportedException();

            public Task<byte[]> WriteDescriptorValue(Guid service, Guid characteristic, Guid descriptor, byte[] value) => throw new NotSupportedException();

            public IDisposable Subscribe(IObserver<ConnectionState> observer) => Disposable.Empty;
        }
    }
}
