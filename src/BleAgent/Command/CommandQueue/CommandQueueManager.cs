/*
 * Runs BLE operations one at a time through a singleton FIFO list. AddCommand appends a
 * CommandRequest and, if the list was empty, NextRequest sends the head through its
 * BLEDeviceOperator and arms a one-second one-shot timer. The head leaves the list only in
 * CommandSentResult. On success it is removed and the next request is sent; success comes from a
 * matching notification in ReceivedDataBack, or comes at once for notify and DFU types. On timeout
 * the head is sent again until SentTime reaches MaxFailTimes. The static locker guards singleton
 * creation and the list, and every call to NextRequest in this class is made while holding it.
 */
using BleAgent.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;

namespace BleAgent.Command.CommandQueue
{
    public class CommandQueueManager
    {
        /// <summary>
        /// Used both by GetInstance and by every list access. Being static, it serializes all
        /// CommandQueueManager objects, not just the singleton.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Pending requests. The First node is the one in flight and stays there until
        /// CommandSentResult removes it.
        /// </summary>
        private LinkedList<CommandRequest> myCommandList;

        /// <summary>
        /// Delay in milliseconds that CommandSentResult awaits before finishing a DFU package write
        /// from a non-iOS platform. DfuPackageWaitTimeIos is the iOS counterpart and also the delay
        /// used for DFU control writes and DFU notify.
        /// </summary>
        public static readonly int DfuPackageWaitTimeAndroid = 40;
        public static readonly int DfuPackageWaitTimeAndroidPut = 45;
        public static readonly int DfuPackageWaitTimeIos = 10;

        /// <summary>
        /// A request is dropped after a timeout once it has been sent this many times. SentTime
        /// goes 1, 2, 3 across sends, so a command that never gets a reply is sent three times in
        /// all.
        /// </summary>
        private const int MaxFailTimes = 3;
        /// <summary>
        /// One-shot timeout timer, created lazily by StartCheckTimer and reused for each request.
        /// </summary>
        private Timer timer;

        private static CommandQueueManager mInstance;

        /// <summary>
        /// Double-checked lazy creation. The outer null test skips the lock once the instance
        /// exists; the inner test stops two threads that both saw null from each creating an
        /// instance.
        /// </summary>
        public static CommandQueueManager GetInstance()
        {
            if (mInstance == null)
            {
                lock (locker)
                {
                    if (mInstance == null)
                    {
                        mInstance = new CommandQueueManager();
                    }
                }
            }

            return mInstance;
        }

        /// <summary>
        /// Milliseconds a request may wait for its reply before CheckTimerFire reports it as
        /// failed.
        /// </summary>
        private readonly int TimerTriggeredTime = 1000;

        public CommandQueueManager()
        {
            myCommandList = new LinkedList<CommandRequest>();
        }

        /// <summary>
        /// Continue to execute the next command in the queue
        /// </summary>
        public void NextRequest()
        {
            // The head is read, not removed. An empty list stops the timer so that no timeout
            // fires while idle.
            CommandRequest request = myCommandList?.First?.Value;
            if (request == null)
            {
                StopCheckTimer();
                return;
            }

            // Armed before sending, so that a write that never gets a reply still reaches
            // CommandSentResult(false) after TimerTriggeredTime.
            StartCheckTimer();

            switch (request.CommandType)
            {
                // Write and Read requests stay at the head until ReceivedDataBack sees a matching
                // notification or the timer fires.
                case CommandRequest.Type.Write:
                    request.CommandOperator.Write(request.Command, BLEDeviceOperator.BleServiceUuid,
                        BLEDeviceOperator.BleWriteCharacteristicUuid);
                    break;
                case CommandRequest.Type.Read:
                    request.CommandOperator.ReadAsync(BLEDeviceOperator.BleServiceUuid, BLEDeviceOperator.BleReadCharacteristicUuid);
                    break;
                case CommandRequest.Type.Notify:
                    request.CommandOperator.Notify(BLEDeviceOperator.BleServiceUuid,
                        BLEDeviceOperator.BleReadCharacteristicUuid);
                    // CommandSentResult has no await on this path, so it runs synchronously. The
                    // lock is reentrant on the same thread, so the head is removed and the next
                    // request is sent before this switch ends.
                    CommandSentResult(true);
                    break;
                case CommandRequest.Type.DfuWriteControl:
                    request.CommandOperator.Write(request.Command, BLEDeviceOperator.BleDfuServiceUuid, BLEDeviceOperator.BleControlPointCharUuid);
                    // No platform is passed, so control writes always wait DfuPackageWaitTimeIos,
                    // whatever request.PlatformType holds.
                    CommandSentResult(true, true);
                    break;
                case CommandRequest.Type.DfuWritePackage:
                    request.CommandOperator.Write(request.Command, BLEDeviceOperator.BleDfuServiceUuid, BLEDeviceOperator.BlePackageCharUuid);
                    // Only package writes pass the request's platform, which picks the Android or
                    // the iOS delay.
                    CommandSentResult(true, true, request.PlatformType);
                    break;
                case CommandRequest.Type.DfuNotify:
                    request.CommandOperator.Notify(BLEDeviceOperator.BleDfuServiceUuid,
                        BLEDeviceOperator.BleControlPointCharUuid);
                    CommandSentResult(true, true);
                    break;
            }

            // Counts sends, for comparison with MaxFailTimes after a timeout. For notify and
            // undelayed paths the request has already left the list by this point.
            request.SentTime++;
        }

        /// <summary>
        /// Add a new command to the queue
        /// </summary>
        /// <param name="request"></param>
        public void AddCommand(CommandRequest request)
        {
            // The append and the count check share one lock. So only the request that made the
            // list non-empty sends at once; later ones wait until CommandSentResult reaches them.
            lock (locker)
            {
                myCommandList.AddLast(request);
                if (myCommandList.Count == 1)
                {
                    NextRequest();
                }
            }
        }

        /// <summary>
        /// Get the data notified by the ble/bt device
        /// </summary>
        /// <param name="data"></param>
        public void ReceivedDataBack(byte[] data, BLEDeviceOperator.CommandType type)
        {
            // Only notification callbacks can complete a request; all other callback types are
            // ignored.
            if (type != BLEDeviceOperator.CommandType.Nodify)
                return;
            lock (locker)
            {
                CommandRequest request = myCommandList?.First?.Value;
                if (request == null)
                    return;

                // A reply is matched by comparing byte 1 of the sent command with byte 1 of the
                // notification. A null or too-short array throws, and the exception is only
                // logged, so the request waits for the timer.
                try
                {
                    byte command = request.Command[1];
                    byte dataHead = data[1];
                    // Command byte 0x10 completes only on a reply whose byte 1 is 0x1f. Any other
                    // reply is ignored and the timer keeps running.
                    if (command == 0x10)
                    {
                        if (dataHead == 0x1f)
                        {
                            CommandSentResult(true);
                        }

                        return;
                    }
                    else
                    {
                        // Other commands complete on an echo. For example, a command with 0x04 at
                        // byte 1 completes when a notification also has 0x04 at byte 1; a mismatch
                        // leaves the timer running.
                        if (command == dataHead)
                        {
                            CommandSentResult(true);
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    Debug.WriteLine("Notified data error");
                }
            }
        }

        /// <summary>
        /// The result of the response on the command request sent
        /// </summary>
        /// <param name="isSuccessful"></param>
        private async void CommandSentResult(bool isSuccessful, bool waitDfuPackageTime = false, CommandRequest.PhonePlatformType platformType = CommandRequest.PhonePlatformType.iOS)
        {
            // Declared async void, so callers never wait for it. Exceptions are caught here and
            // logged, since none can reach a caller.
            try
            {
                // The DFU delay is awaited before taking the lock, so other threads can still
                // enqueue during the wait.
                if (waitDfuPackageTime)
                {
                    if (platformType == CommandRequest.PhonePlatformType.iOS)
                    {
                        await Task.Delay(DfuPackageWaitTimeIos);
                    }
                    else
                    {
                        await Task.Delay(DfuPackageWaitTimeAndroid);
                    }
                }
                lock (locker)
                {
                    // Stopped first so the old timeout cannot fire against the next request.
                    // NextRequest arms the timer again if a request remains.
                    StopCheckTimer();
                    if (isSuccessful)
                    {
                        // Success removes the head whatever its SentTime is.
                        myCommandList?.RemoveFirst();
                        NextRequest();
                        return;
                    }

                    // On failure NextRequest sends the head again. Once the head has been sent
                    // MaxFailTimes times it is dropped instead, and the next request runs.
                    CommandRequest request = myCommandList?.First?.Value;
                    if (request != null && request.SentTime >= MaxFailTimes)
                    {
                        myCommandList?.RemoveFirst();
                    }

                    NextRequest();
                }
            }
            catch (Exception e)
            {
                MyLog.ShowLine(e.ToString(), false);
            }
        }

        /// <summary>
        /// Start the command response timeout monitor
        /// </summary>
        private void StartCheckTimer()
        {
            // Removing the handler before adding it keeps exactly one CheckTimerFire subscription,
            // however often this runs.
            if (timer == null)
            {
                timer = new Timer(TimerTriggeredTime);
            }

            timer.Elapsed -= CheckTimerFire;
            timer.Elapsed += CheckTimerFire;
            // One-shot: each send gets a single timeout, and the next send restarts it.
            timer.AutoReset = false;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Stop the command response timeout monitor
        /// </summary>
        private void StopCheckTimer()
        {
            // Returns quietly if no request has ever been sent, because the timer is only created
            // on the first send.
            if (timer == null)
                return;
            timer.Elapsed -= CheckTimerFire;
            timer.Stop();
            timer.Close();
        }

        /// <summary>
        /// The current command has timed out
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void CheckTimerFire(Object source, ElapsedEventArgs e)
        {
            // Called when the one-shot timer elapses. It reports failure, which takes the list
            // lock inside CommandSentResult.
            CommandSentResult(false);
        }

    }
}
