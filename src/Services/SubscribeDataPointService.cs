/*
 * Lets callers subscribe event handlers to datapoints of a device, keeping one DevicePollManager
 * per device id that polls the points and raises changes. Subscribing creates or reuses the
 * manager, adds the points, registers the handler once per device and starts polling. Every change
 * from a manager is fanned out to all handlers registered for that device. Unsubscribing removes
 * points and, once polling is no longer reported, stops the manager and drops both it and the
 * device's handlers. Start, pause, resume and forced reads act only on devices that already have a
 * manager.
 */
using System;
using System.Collections.Generic;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using Services.Helper;
using ApplicationModels.Models;

namespace Services
{
    public class SubscribeDataPointService : ISubscribeDataPointService
    {
        /// <summary>
        /// Handlers per device id; the subscribe and unsubscribe methods add and remove this entry
        /// together with the one in _pollManagers.
        /// </summary>
        private readonly Dictionary<int, List<EventHandler<DataPointEventArgs>>> _callBacks;
        private readonly Dictionary<int, DevicePollManager> _pollManagers;

        private readonly IDeviceService _deviceService;
      

        public SubscribeDataPointService(IDeviceService deviceService)
        {
            _deviceService = deviceService;
            _callBacks = new Dictionary<int, List<EventHandler<DataPointEventArgs>>>();
            _pollManagers = new Dictionary<int, DevicePollManager>();
      
            
        }

        /// <summary>
        /// Delegate Equals compares target and method, so the same handler passed twice is
        /// recognised and not registered again.
        /// </summary>
        private bool DoesListContainCallback(EventHandler<DataPointEventArgs> callback, int deviceId)
        {
            if (_callBacks.ContainsKey(deviceId))
            {
                var callbackList = _callBacks[deviceId];
                foreach (var action in callbackList)
                {
                    if (action.Equals(callback))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds all datapoints to poll list and poll them until all callbacks are unsubbed 
        /// </summary>
        /// <param name="deviceId">Device identifier</param>
        /// <param name="datapointIndexes">Datapoints to subscribe</param>
        /// <param name="callBack">Action to call, when data received</param>
        /// <returns></returns>
        public bool SubscribeDataPoints(int deviceId, List<XlinkParameter> datapointIndexes, EventHandler<DataPointEventArgs> callBack)
        {
            DevicePollManager pollManager = null;
            if (!_pollManagers.ContainsKey(deviceId))
            {
                pollManager = new DevicePollManager(_deviceService);
                _pollManagers.Add(deviceId, pollManager);
            }
            else
            {
                pollManager = _pollManagers[deviceId];
            }

            // A point is force-polled immediately only when AddPoint accepts it, so points already
            // being polled are not read again on resubscribe.
            foreach (var index in datapointIndexes)
            {
                if (pollManager.AddPoint(deviceId, index))
                    pollManager.ForcePollAsync(index);
            }

            if (!DoesListContainCallback(callBack, deviceId))
            {
                if (_callBacks.ContainsKey(deviceId))
                    _callBacks[deviceId].Add(callBack);
                else
                {
                    var list = new List<EventHandler<DataPointEventArgs>>();
                    list.Add(callBack);
                    _callBacks.Add(deviceId, list);
                }
            }
            // Init and StartPoll run on every subscribe, not only when the manager is new, and the
            // method returns true in all cases.
            pollManager.Init(deviceId, OnPollManagerDataPointChanged);
            pollManager.StartPoll();
            return true;
        }

        /// <summary>
        /// The device id comes from the event arguments rather than from the manager, and handlers
        /// receive this service as sender; events for a device with no handler list are dropped.
        /// </summary>
        private void OnPollManagerDataPointChanged(object sender, DataPointEventArgs eventArgs)
        {
            if (eventArgs != null && _callBacks.TryGetValue(eventArgs.DeviceId, out var callbackList))
            {
                foreach (var action in callbackList)
                {
                    action.Invoke(this, eventArgs);
                }
            }
        }
        /// <summary>
        /// Removes the datapoints (all if none are given) from poll list and they won't show up in callback until 
        /// user calls <see cref="SubscribeDataPoints"/> method again
        /// </summary>
        /// <param name="deviceId">Device identifier</param>
        /// <param name="datapointIndexes">Datapoints to unsubscribe</param>
        /// <returns></returns>
        public bool UnSubscribeDataPoints(int deviceId, List<int> datapointIndexes)
        {
            _pollManagers.TryGetValue(deviceId, out var pollManager);
            if (pollManager != null)
            {
                var isPolling = false;
                // isPolling keeps only the last RemovePoint result. For indexes [5, 7], if
                // removing 5 returns true and removing 7 returns false, the manager is stopped and
                // removed. A null or empty list leaves isPolling false and so removes everything
                // for the device.
                foreach (var index in datapointIndexes ?? new List<int>())
                    isPolling = pollManager.RemovePoint(index);
                if (isPolling) return true;
                pollManager.StopPoll();
                _pollManagers.Remove(deviceId);
                _callBacks.Remove(deviceId);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Removes all datapoints from poll list and they won't show up in callback until 
        /// user calls <see cref="SubscribeDataPoints"/> method again
        /// </summary>
        /// <param name="deviceId">Device identifier</param>
        /// <returns>Was unsubbing succeeful</returns>
        public bool UnSubscribeAllDataPointsForDevice(int deviceId)
        {
            // Unlike UnSubscribeDataPoints, this removes the manager and handlers without
            // consulting the points, and returns false only when the device has no manager.
            if (_pollManagers.TryGetValue(deviceId, out var pollManager))
            {
                pollManager?.StopPoll();
                _pollManagers?.Remove(deviceId);
                _callBacks.Remove(deviceId);
                return true;
            }
            else
                return false;
        }

        public void ForceReadDataPoints(int deviceId, XlinkParameter parameter)
        {
            if (_pollManagers.TryGetValue(deviceId, out var pollManager))
            {
                pollManager.ForcePollAsync(parameter);
            }
        }

        public void StartReadOut(int deviceId)
        {
            if (_pollManagers.TryGetValue(deviceId, out var pollManager))
            {
                pollManager?.StartPoll();
            }
        }

        public void PauseReadOut(int deviceId)
        {
            if (_pollManagers.TryGetValue(deviceId, out var pollManager))
            {
                pollManager.PausePoll();
            }
        }

        public void ResumeReadOut(int deviceId)
        {
            if (_pollManagers.TryGetValue(deviceId, out var pollManager))
            {
                pollManager.ResumePoll();
            }
        }
    }
}
