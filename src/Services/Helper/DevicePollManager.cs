/*
 * Polls one device for a set of data points on a timer and reports each new value through a
 * callback. Init binds the device and callback and creates the timer, AddPoint registers
 * parameters, and StartPoll starts ticking. Each tick sends one request packet per parameter,
 * built by PacketBuilder and not awaited, then reads the full device status and compares it with
 * the last value stored for each index. The first 24 ticks come 5 s apart (plus request time) and
 * later ticks 10 s apart, and ForcePollAsync restarts that fast phase. The _pause flag and the
 * timer's Enabled state are shared between the tick handler and the pause, resume and stop calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationModels.Models;
using System.Timers;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Models.Device;
using ApplicationInterfaces.Services;

namespace Services.Helper
{
    public class DevicePollManager
    {
        private readonly IDeviceService _deviceService;
        private Timer _timer;
        /// <summary>
        /// Parameters sent as requests on every tick, in insertion order; AddPoint keeps duplicates
        /// out.
        /// </summary>
        private readonly List<XlinkParameter> _requestDataPoints;
        /// <summary>
        /// Last reported value per data-point index. A null value marks an index that is registered
        /// but not yet reported, so the first status value for that index always reaches the
        /// callback.
        /// </summary>
        private readonly Dictionary<int, DeviceDataPoint> _responseDataPoints;
        private EventHandler<DataPointEventArgs> _callBack;
        /// <summary>
        /// -1 means no device is bound yet; CheckDeviceId binds the first id it sees.
        /// </summary>
        private int _deviceId = -1;
        /// <summary>
        /// Ticks since start or since the last forced poll; AdjustTimer switches to the slow
        /// interval once this reaches _fastPollEnd.
        /// </summary>
        private int _timerElapasedCount;
        /// <summary>
        /// Index whose next status value is reported even if its ReportTime is unchanged; -1 while
        /// no forced poll is in progress.
        /// </summary>
        private int _forcedDataPointIndex = -1;
        private bool _pause; // dont like it but there is not other easy way to bereak a for each because a return value


        private const int _fastPollInterval = 5000;
        private const int _fastPollEnd = 24;
        private const int _slowPollIntervall = 10000;


        public DevicePollManager(IDeviceService deviceService)
        {
            _deviceService = deviceService;
            _requestDataPoints = new List<XlinkParameter>();
            _responseDataPoints = new Dictionary<int, DeviceDataPoint>();
        }



        /// <summary>
        /// Must run before StartPoll, which starts _timer without a null check. It is needed again
        /// after StopPoll, because StopPoll disposes and clears the timer.
        /// </summary>
        public void Init(int deviceId,EventHandler<DataPointEventArgs> callBack)
        {
           _deviceId = deviceId;
            _callBack = callBack;
            _timer = new Timer(_fastPollInterval);
            _timer.Elapsed += TimerOnElapsed;
        }

        public bool AddPoint(int deviceId, XlinkParameter dataPoint)
        {
            // The parameter joins the request list before the device and duplicate checks, so it
            // is polled even when this method returns false.
            if(_requestDataPoints.All(x=>x != dataPoint)) _requestDataPoints.Add(dataPoint);

            var dataPointIndex = ParameterIndexMap.GetIndexForParameter(dataPoint);

            if (!CheckDeviceId(deviceId)) return false;

            // A second parameter that maps to an already tracked index gives false. The null entry
            // added below is filled by the first status read that contains this index.
            if (_responseDataPoints.ContainsKey(dataPointIndex)) return false;

            _responseDataPoints.Add(dataPointIndex, null);

            return true;
        }

        /// <returns>True while other datapoints are still polled</returns>
        public bool RemovePoint(int dataPointIndex)
        {
            // Removes every requested parameter that maps to this index, since several parameters
            // could share one index.
            _requestDataPoints.RemoveAll(x => ParameterIndexMap.GetIndexForParameter(x) == dataPointIndex);
            _responseDataPoints.Remove(dataPointIndex);
            return _requestDataPoints.Any();
        }

        private bool CheckDeviceId(int id)
        {
            if (_deviceId == -1)
            {
                _deviceId = id;
                return true;
            }
            return _deviceId == id;
        }


        public async void ForcePollAsync(XlinkParameter dataPoint)
        {
            // With this index set, HandleResponseAsync reports the point even when its ReportTime
            // has not changed.
            _forcedDataPointIndex = ParameterIndexMap.GetIndexForParameter(dataPoint);
            
            if (RequestDataPoint(dataPoint))
            {
                await HandleResponseAsync();
                // With the count back at 0, the interval set after the next tick is the fast 5 s
                // one again.
                _timerElapasedCount = 0;
            }
            _forcedDataPointIndex = -1;
        }


        /// <summary>
        /// Returns true when the timer ends up stopped, and false when Init has not run or StopPoll
        /// has cleared the timer. Setting _pause also makes a tick in progress skip its remaining
        /// parameters and keeps it from turning the timer back on.
        /// </summary>
        public bool PausePoll()
        {
            if (_timer == null) return false;
            _timer.Enabled = false;
            _pause = true;
            _timer.Stop();
            return !_timer.Enabled;
        }

        public bool ResumePoll()
        {
            if (_timer == null) return false;
            // _pause is cleared before enabling, so the finally block of later ticks re-enables
            // the timer as usual.
            _pause = false;
            _timer.Enabled = true;
            _timer.Start();
            return _timer.Enabled;
        }

        public void StartPoll()
        {
            _timerElapasedCount = 0;  // => start with fast poll
            _pause = false;
            _timer.Start();
        }

        private async void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer stays off while requests and status reads run, so ticks never overlap
                // even when a pass takes longer than the interval; the finally block turns it back
                // on.
                _timer.Enabled = false;

                foreach (var dataPoint in _requestDataPoints)
                {
                    // A pause set during a pass skips the remaining parameters, but the tick is
                    // still counted and the interval still adjusted.
                    if(_pause)
                    {
                        break;
                    }
                    if (RequestDataPoint(dataPoint))
                    {
                        await HandleResponseAsync();
                    }
                }

                _timerElapasedCount++;
                AdjustTimer();
            }
            catch (Exception)
            {

            }
            finally
            {
                // The timer is not re-enabled while paused or after StopPoll has nulled it. Any
                // exception swallowed above still reaches this point.
                if(!_pause && _timer != null) _timer.Enabled = true;
            }

        }

        private void AdjustTimer()
        {
            // Example: after the 23rd tick the count is 23 and the interval stays 5000 ms; after
            // the 24th tick it is 24 and becomes 10000 ms.
            if (_timerElapasedCount < _fastPollEnd) _timer.Interval = _fastPollInterval;
            else _timer.Interval = _slowPollIntervall;
        }


        private async Task HandleResponseAsync()
        {
            // While paused no status is read, so stored values stay as they are and no callbacks
            // fire.
            if (_pause) return;
            var response = await _deviceService.GetDeviceStatus(_deviceId);

            if (response.Type == ResultType.Ok)
            {
                // The keys are copied first, so that writing entries inside the loop does not
                // alter the collection being enumerated.
                var tempKeys = _responseDataPoints.Keys.ToList();

                foreach (var dpKey in tempKeys)
                {
                    // Status entries are keyed by the index as a decimal string, so index 7 is
                    // looked up as "7". Indexes missing from the status keep their stored value.
                    if (response.Data.Datapoints.TryGetValue(dpKey.ToString(), out var newData))
                    {
                        var oldData = _responseDataPoints[dpKey];
                        if (oldData != null)
                        {
                            // A forced index is reported and stored whatever its ReportTime, and
                            // the forced marker is then cleared.
                            if (_forcedDataPointIndex == dpKey)
                            {
                                _responseDataPoints[dpKey] = newData;
                                MakeCallback(dpKey,newData);
                                _forcedDataPointIndex = -1;
                            }

                            // Otherwise a value is reported only when its ReportTime differs from
                            // the stored one.
                            if (newData.ReportTime != oldData.ReportTime)
                            {
                                _responseDataPoints[dpKey] = newData;
                                MakeCallback(dpKey, newData);
                            }
                        }
                        else
                        {

                            _responseDataPoints[dpKey] = newData;
                            MakeCallback(dpKey, newData);
                        }
                    }
                }
            }
        }


        private bool RequestDataPoint(XlinkParameter dataPoint)
        {
            // Blocked parameters are not sent, but true is still returned so the caller reads
            // status anyway; every path here returns true.
            if (!BlockedParametersForRequest.CanRequestParameter(dataPoint)) return true;

            var builder = new PacketBuilder();
            // No extra arguments are passed, so the packet holds only the parameter id and a zero
            // data length.
            var package = builder.BuildPackage(dataPoint);


      
            _deviceService.SendCommandRawAsync(_deviceId, package);      //Fire and Forget

            return true;
        }



        private void MakeCallback(int dpIndex, DeviceDataPoint dp)
        {
            // The raw Value is passed on and ReportTime is converted with Convert.ToDateTime. The
            // timer has no SynchronizingObject, so the callback runs on a thread-pool thread.
            var arg = new DataPointEventArgs {DataPointIndex = dpIndex, DeviceId = _deviceId, JsonValue = dp.Value, LastUpdatedValue = Convert.ToDateTime(dp.ReportTime)};
            _callBack?.Invoke(this, arg);
        }


        /// <summary>
        /// The points, device id and callback are kept; only the timer and the tick count are
        /// reset.
        /// </summary>
        public void StopPoll()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
            _timerElapasedCount = 0;
        }


    }

}
