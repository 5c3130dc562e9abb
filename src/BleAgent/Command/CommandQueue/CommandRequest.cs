/*
 * Describes one queued BLE operation for CommandQueueManager. It holds the operation kind, the
 * BLEDeviceOperator that performs it, the bytes to write and the phone platform that picks the DFU
 * delay. It also holds a send counter that the manager increments. Read and notify requests built
 * by the two-argument constructor carry no Command bytes, and their PlatformType is the enum
 * default, iOS.
 */
using System;

namespace BleAgent.Command.CommandQueue
{
    public class CommandRequest
    {
        public enum PhonePlatformType
        {
            iOS,
            Android,
            /// <summary>
            /// Has the same value as iOS, so both names compare equal.
            /// </summary>
            IOS = iOS
        }

        public enum Type
        {
            Write,
            Read,
            Notify,
            DfuWriteControl,
            DfuWritePackage,
            DfuNotify,
            /// <summary>
            /// WRITE and OneTime have the same value as Write and are sent exactly like it.
            /// </summary>
            WRITE = Write,
            OneTime = Write
        }

        private PhonePlatformType _platformType;

        private Type _commandType;
        private BLEDeviceOperator _commandOperator;
        private byte[] _command;
        /// <summary>
        /// Number of times the manager has sent this request; starts at 0.
        /// </summary>
        private int _sentTime;

        public PhonePlatformType PlatformType
        {
            get => _platformType;
            set => _platformType = value;
        }

        public Type CommandType
        {
            get => _commandType;
            set => _commandType = value;
        }

        public BLEDeviceOperator CommandOperator
        {
            get => _commandOperator;
            set => _commandOperator = value;
        }

        public byte[] Command
        {
            get => _command;
            set => _command = value;
        }

        public int SentTime
        {
            get => _sentTime;
            set => _sentTime = value;
        }

        public CommandRequest(Type type, BLEDeviceOperator bleDeviceOperator)
        {
            CommandType = type;
            CommandOperator = bleDeviceOperator;
        }

        public CommandRequest(Type type, BLEDeviceOperator bleDeviceOperator, byte[] command, PhonePlatformType platformType)
        {
            CommandType = type;
            CommandOperator = bleDeviceOperator;
            Command = command;
            PlatformType = platformType;
        }

        public static CommandRequest NewReadRequest(BLEDeviceOperator bleDeviceOperator)
        {
            return new CommandRequest(Type.Read, bleDeviceOperator);
        }

        /// <summary>
        /// The only factory that sets Command and PlatformType, so DFU write types are passed in
        /// through the type parameter.
        /// </summary>
        public static CommandRequest NewWriteRequest(BLEDeviceOperator bleDeviceOperator, byte[] command, Type type = Type.Write, PhonePlatformType platformType = PhonePlatformType.iOS)
        {
            return new CommandRequest(type, bleDeviceOperator, command, platformType);
        }

        /// <summary>
        /// Also takes Type.DfuNotify. No bytes are stored, since the queue completes notify
        /// requests as soon as it sends them.
        /// </summary>
        public static CommandRequest NewNotifyRequest(BLEDeviceOperator bleDeviceOperator, Type type = Type.Notify)
        {
            return new CommandRequest(type, bleDeviceOperator);
        }
    }
}
