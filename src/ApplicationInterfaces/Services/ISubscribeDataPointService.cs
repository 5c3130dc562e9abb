namespace ApplicationInterfaces.Services
{
    using System;
    using System.Collections.Generic;

    using ApplicationModels.Enums;
    using ApplicationModels.Models;

    /// <summary>
    /// Manages datapoint subscriptions per mower and delivers changes through the supplied
    /// EventHandler. Subscribing takes XlinkParameter values, but unsubscribing takes int indexes,
    /// so callers convert between the two. StartReadOut begins readout; PauseReadOut and
    /// ResumeReadOut stop and restart it for the given mower. ForceReadDataPoints may answer from
    /// cache, so the value can predate the call.
    /// </summary>
    public interface ISubscribeDataPointService
    {
        /// <summary>
        /// To receive updates from subscriotons to datapoints.
        /// </summary>
        /// <param name="deviceId">The device to subscribe to.</param>
        /// <param name="datapointIndexes">A list of datapoints to subscribe. If 0 then all will be subscribed.</param>
        /// <param name="callBack">The Eventhandler that will receive updates to datapoints.</param>
        bool SubscribeDataPoints(int deviceId, List<XlinkParameter> datapointIndexes, EventHandler<DataPointEventArgs> callBack);

        /// <summary>
        /// Unsubscribe a certain list of datapoints for a mower.
        /// </summary>
        /// <param name="deviceId">The device to unsubscribe from.</param>
        /// <param name="datapointIndexes">A list of datapoints to unsubscribe. If 0 then all will be unsubscribed.</param>
        /// <returns>True if unsubscribed successfully, otherwise False.</returns>
        bool UnSubscribeDataPoints(int deviceId, List<int> datapointIndexes);

        /// <summary>
        /// Unsubscribe a all the datapoints belonging to a certain mower.
        /// </summary>
        /// <param name="deviceId">The mower to unsubscribe datapoints for.</param>
        /// <returns>True if successfully unsubscribed, otherwise False.</returns>
        bool UnSubscribeAllDataPointsForDevice(int deviceId);

        /// <summary>
        /// Force read a certain datapoint from either mower or cache if already existent.
        /// </summary>
        /// <param name="deviceId">The id of the mower the datapoint shall be read from.</param>
        /// <param name="parameter">The parameter to force read.</param>
        void ForceReadDataPoints(int deviceId, XlinkParameter parameter);

        /// <summary>
        /// Start read out (subscribe), from username/password, of subscribed datapoints in given mower.
        /// </summary>
        /// <param name="deviceId">Mower to start readout for</param>
        void StartReadOut(int deviceId);

        /// <summary>
        /// Pause (unsubscribe) read out, from username/password, of subscribed datapoints in given mower.
        /// </summary>
        /// <param name="deviceId">Mower to pause readout for</param>
        void PauseReadOut(int deviceId);

        /// <summary>
        /// Resume (subscribe), from username/password, read out af subscribed datapoints in given mower.
        /// </summary>
        /// <param name="deviceId">Mower to resume readout for</param>
        void ResumeReadOut(int deviceId);
    }
}
