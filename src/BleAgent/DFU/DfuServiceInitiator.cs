/*
 * Runs one firmware update per battery over BLE. SetFirmWareFile splits the file into init packet
 * and image. StartDfu then walks the update steps, raising DfuStateHandler at each step and
 * DfuProgressHandler while the image goes out. Commands go out through BLEWrapper.SendData2Device,
 * and answers return as notifications through OnData into a channel. Each Expect reads that
 * channel until a wanted answer arrives or 5 s pass. DfuFinish cancels any pending wait and
 * removes the instance, so the next GetInstance for that address builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using BleAgent.Command;
using BleAgent.Command.CommandQueue;
using BleAgent.Command.Exceptions;
using BleAgent.Command.ReadCommand;
using BleAgent.Log;

namespace BleAgent.DFU
{
    /// <summary>
    /// Nordic legacy DFU of one battery through the BLE wrapper's command queue. The firmware file is the 14-byte
    /// init packet (device type, revision, application version u32, softdevice list, CRC-16 of the image) + the image.
    /// </summary>
    public class DfuServiceInitiator
    {
        /// <summary>
        /// One instance per normalized MAC address; access is guarded by locking this dictionary.
        /// </summary>
        private static readonly Dictionary<string, DfuServiceInitiator> instances = new Dictionary<string, DfuServiceInitiator>();

        private const int InitPacketSize = 14;
        /// <summary>
        /// Image bytes per write; the last packet of an image can be shorter.
        /// </summary>
        private const int PacketSize = 20;
        /// <summary>
        /// Packets sent between receipt waits; the same count is sent to the device when
        /// transmission begins.
        /// </summary>
        private const int PacketsPerReceipt = 10;
        /// <summary>
        /// First byte of a receipt notification; Expect reads its bytes 1 to 4 as the count of
        /// bytes received.
        /// </summary>
        private const byte PacketReceipt = 0x11;
        /// <summary>
        /// Applies to each Expect call separately, not to the whole update.
        /// </summary>
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(5);

        public delegate void DfuStateEventHandler(DfuState state);
        public event DfuStateEventHandler DfuStateHandler;
        public delegate void DfuProgressEventHandler(double progress);
        public event DfuProgressEventHandler DfuProgressHandler;

        public CommandRequest.PhonePlatformType PlatFormType { get; set; } = CommandRequest.PhonePlatformType.Android;

        private readonly string _macAddress;
        private byte[] _initPacket;
        private byte[] _image;
        private Channel<byte[]> _answers;
        private CancellationTokenSource _cancel;

        private DfuServiceInitiator(string macAddress)
        {
            _macAddress = macAddress;
        }

        public static DfuServiceInitiator GetInstance(string macAddress)
        {
            // "aa:bb:cc:dd:ee:ff" and "AABBCCDDEEFF" both become the key AABBCCDDEEFF.
            macAddress = macAddress.Replace(":", "").ToUpper();
            lock (instances)
            {
                if (!instances.TryGetValue(macAddress, out DfuServiceInitiator instance))
                {
                    instance = new DfuServiceInitiator(macAddress);
                    instances.Add(macAddress, instance);
                }
                return instance;
            }
        }

        public void SetFirmWareFile(Stream file)
        {
            var content = new MemoryStream();
            file.CopyTo(content);
            var bytes = content.ToArray();
            // A 1014-byte file gives a 14-byte init packet and a 1000-byte image. A file under 14
            // bytes leaves the image empty, which StartDfu rejects.
            _initPacket = bytes.Take(InitPacketSize).ToArray();
            _image = bytes.Skip(InitPacketSize).ToArray();
            State(DfuState.ImportFirmware);
        }

        public async Task StartDfu()
        {
            var wrapper = BLEWrapper.GetInstance();
            _cancel = new CancellationTokenSource();
            _answers = Channel.CreateUnbounded<byte[]>();
            // The handler is attached before any command is sent, so an early answer still lands
            // in the fresh channel; the finally block detaches it.
            wrapper.DataHandler += OnData;
            try
            {
                if (_image == null || _image.Length == 0)
                {
                    throw new DfuException("[DFU]no firmware image");
                }
                State(DfuState.CheckDfuServices);
                wrapper.DeviceDic.TryGetValue(_macAddress, out BLEDeviceOperator device);
                // An unknown address or a missing GATT server gives an empty list, which ends in
                // the no-DFU-service error.
                var services = device?._gattServer == null ? new List<Guid>() : await device._gattServer.ListAllServices();
                if (!services.Any(s => BLEDeviceOperator.BleDfuServiceUuid.Equals(s.ToString(), StringComparison.OrdinalIgnoreCase)))
                {
                    throw new DfuException("[DFU]no DFU service");
                }

                State(DfuState.ReadDfuRevision);
                var revision = await wrapper.ReadDeviceInfo(_macAddress);
                State(DfuState.EnableControlPointNotifications);
                wrapper.NotifyDeviceInfo(_macAddress, CommandRequest.Type.DfuNotify);
                // The revision is read as two bytes, low first. [0x04,0x00] is 4, below 5, so the
                // battery is first switched to its bootloader, while [0x06,0x00] skips that step;
                // a null or short read also takes the bootloader path.
                if (revision == null || revision.Length < 2 || revision[0] + revision[1] * 256 < 5)
                {
                    State(DfuState.StartBootloader);
                    Send(new Command.WriteCommand.WriteCommand().Get0x85Command(_macAddress).GetBytes(), CommandRequest.Type.Write);
                    // The answer must be 5 bytes with the expected header and type, and bytes 2
                    // and 3 must read "OK" in ASCII.
                    var answer = await Expect(a => a.Length == 5 && a[0] == ReadCommandBase.CommandHeader0xaa && a[1] == ReadCommandBase.TypeDfu0x85);
                    if (Encoding.ASCII.GetString(answer, 2, 2) != "OK")
                    {
                        throw new DfuException("[DFU]bootloader refused");
                    }
                }

                State(DfuState.StartDfu);
                Control(DfuReadCommand.ROC_StartDFU, 0x04);
                // Eight zero bytes, then the image length as four bytes in machine byte order, 12
                // bytes in all. For 1000 on a little-endian machine the tail is E8 03 00 00.
                Send(new byte[8].Concat(BitConverter.GetBytes(_image.Length)).ToArray(), CommandRequest.Type.DfuWritePackage);
                await Expect(DfuReadCommand.ROC_StartDFU);

                State(DfuState.InitializeUpdateParameters);
                // The init packet is bracketed by control writes ending in 0x00 and 0x01, and only
                // then is one response awaited.
                Control(DfuReadCommand.ROC_InitDfuParam, 0x00);
                Send(_initPacket, CommandRequest.Type.DfuWritePackage);
                Control(DfuReadCommand.ROC_InitDfuParam, 0x01);
                await Expect(DfuReadCommand.ROC_InitDfuParam);

                State(DfuState.TransmitApplication);
                // Tells the device the receipt interval, PacketsPerReceipt (10) as two bytes, low
                // first, after 0x08.
                Control(0x08, PacketsPerReceipt, 0x00);
                Control(DfuReadCommand.ROC_ReceFirmwareImage);
                Progress(0);
                // For a 450-byte image, the first batch sends 200 bytes and waits for a receipt,
                // and the second reaches 400 and waits. The third sends 20, 20 and 10 bytes,
                // reaching 460, so there is no receipt wait. When the length is an exact multiple,
                // the last batch also skips the wait.
                for (var sent = 0; sent < _image.Length;)
                {
                    for (var n = 0; n < PacketsPerReceipt && sent < _image.Length; n++, sent += PacketSize)
                    {
                        Send(_image.Skip(sent).Take(PacketSize).ToArray(), CommandRequest.Type.DfuWritePackage);
                    }
                    if (sent < _image.Length)
                    {
                        await Expect(PacketReceipt);
                    }
                }
                // After the whole image, one final response to the receive command is awaited.
                await Expect(DfuReadCommand.ROC_ReceFirmwareImage);
                Progress(1);

                State(DfuState.ValidateFirmware);
                Control(DfuReadCommand.ROC_ValidateFirmware);
                await Expect(DfuReadCommand.ROC_ValidateFirmware);

                State(DfuState.ActivateImageAndReset);
                Control(0x05);
                // Waits for the disconnect for up to 50 rounds of 100 ms, about 5 s; success is
                // raised once the loop ends, however it ended.
                for (var i = 0; i < 50 && !wrapper.IsDeviceDisconnect(_macAddress); i++)
                {
                    await Task.Delay(100, _cancel.Token);
                }
                State(DfuState.Successful);
                State(DfuState.EntireDfuFinish);
            }
            catch (Exception e)
            {
                // Any failure ends here, including a 5 s answer timeout or a cancel from
                // DfuFinish, and raises Fail then EntireDfuError without rethrowing.
                MyLog.ShowLine("[DFU]" + e.Message, false);
                State(DfuState.Fail);
                State(DfuState.EntireDfuError);
            }
            finally
            {
                wrapper.DataHandler -= OnData;
            }
        }

        /// <summary>
        /// Ends the update; after a failure the battery is reset so that it leaves its bootloader.
        /// </summary>
        public void DfuFinish(bool isSuccess)
        {
            // Cancelling makes a pending Expect or delay in StartDfu throw, so that run ends
            // through its catch.
            _cancel?.Cancel();
            if (!isSuccess)
            {
                Control(0x06);
            }
            _image = null;
            lock (instances)
            {
                // Because the key was normalized in GetInstance, this removes the same entry; a
                // later GetInstance starts with no firmware.
                instances.Remove(_macAddress);
            }
        }

        private void OnData(byte[] data, string deviceAddress, BLEDeviceOperator.CommandType type)
        {
            // Only notifications from this battery with at least 3 bytes reach the channel.
            if (type == BLEDeviceOperator.CommandType.Nodify && deviceAddress == _macAddress && data?.Length >= 3)
            {
                _answers.Writer.TryWrite(data);
            }
        }

        private Task<byte[]> Expect(byte op)
        {
            // A receipt is matched on its first byte alone. Any other op needs a 3-byte answer
            // that starts with DfuReadCommand.OpCode followed by op.
            return Expect(a => op == PacketReceipt ? a[0] == op : a.Length == 3 && a[0] == DfuReadCommand.OpCode && a[1] == op);
        }

        private async Task<byte[]> Expect(Func<byte[], bool> wanted)
        {
            // The linked token fires on DfuFinish's cancel or after 5 s, and either way ReadAsync
            // throws into StartDfu's catch.
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(_cancel.Token))
            {
                timeout.CancelAfter(AnswerTimeout);
                while (true)
                {
                    var answer = await _answers.Reader.ReadAsync(timeout.Token);
                    if (answer[0] == PacketReceipt && answer.Length == 5)
                    {
                        // Any 5-byte receipt updates progress, even while a different answer is
                        // awaited; a receipt of 200 bytes on a 450-byte image gives about 0.44.
                        Progress(BitConverter.ToInt32(answer, 1) / (double)_image.Length);
                    }
                    else if (answer.Length == 3 && answer[0] == DfuReadCommand.OpCode)
                    {
                        MyLog.ShowLine(new DfuReadCommand(new ReadBuffer(answer)).DataProcess(), false);
                    }
                    // Answers that do not match are dropped, not kept for a later Expect.
                    if (wanted(answer))
                    {
                        return answer;
                    }
                }
            }
        }

        private void Control(params byte[] command)
        {
            // Control bytes go as DfuWriteControl writes; image and init data go through Send as
            // DfuWritePackage.
            Send(command, CommandRequest.Type.DfuWriteControl);
        }

        private void Send(byte[] command, CommandRequest.Type type)
        {
            BLEWrapper.GetInstance().SendData2Device(_macAddress, command, type, PlatFormType);
        }

        private void State(DfuState state)
        {
            DfuStateHandler?.Invoke(state);
        }

        private void Progress(double progress)
        {
            DfuProgressHandler?.Invoke(progress);
        }
    }
}
