/*
 * Translates parameters into integer indices using a table built once by the static constructor;
 * parameters absent from the table get -1.
 */
using System.Collections.Generic;

namespace ApplicationModels.Enums
{
    public static class ParameterIndexMap
    {
        private static readonly Dictionary<XlinkParameter, int> Map;

        static ParameterIndexMap()
        {
            // Dictionary.Add throws on a duplicate key, so adding a parameter twice makes the
            // static constructor fail and the type unusable on first access.
            Map = new Dictionary<XlinkParameter, int>();

            Map.Add(XlinkParameter.CustomMessage, 3);
            Map.Add(XlinkParameter.ChangePinCode, 4);
            Map.Add(XlinkParameter.SetGeofenceCenterPoint, 6);
            Map.Add(XlinkParameter.SetSecurityLevel, 7);
            Map.Add(XlinkParameter.GetSecurityLevel, 8);
            Map.Add(XlinkParameter.MowerMainApplicationSw, 25);
            Map.Add(XlinkParameter.MowerCuttingApplicationSw, 26);
            Map.Add(XlinkParameter.MowerMainBootSw, 27);
            Map.Add(XlinkParameter.MowerCuttingBootSw, 28);
            Map.Add(XlinkParameter.MowerState, 31);
            // These three Backend parameters, and the one mapped to 117, have indices but are
            // refused by BlockedParametersForRequest.
            Map.Add(XlinkParameter.MowerStatusBackend, 32);
            Map.Add(XlinkParameter.MowerErrorBackend, 33);
            Map.Add(XlinkParameter.MowerPositionBackend, 34);
            Map.Add(XlinkParameter.SetCorridorWidthBoundaryWire, 55);
            Map.Add(XlinkParameter.SetStartPos1Info, 58);
            Map.Add(XlinkParameter.SetStartPos2Info, 59);
            Map.Add(XlinkParameter.SetStartPos3Info, 60);
            Map.Add(XlinkParameter.SetStartPos4Info, 61);
            Map.Add(XlinkParameter.SetStartPos5Info, 62);
            Map.Add(XlinkParameter.GetDelayTimeBoundaryWire, 66);
            // Enable set/get pairs take consecutive indices, set odd and get even, from 79 to 88.
            Map.Add(XlinkParameter.SetEnableStartPos1, 79);
            Map.Add(XlinkParameter.GetEnableStartPos1, 80);
            Map.Add(XlinkParameter.SetEnableStartPos2, 81);
            Map.Add(XlinkParameter.GetEnableStartPos2, 82);
            Map.Add(XlinkParameter.SetEnableStartPos3, 83);
            Map.Add(XlinkParameter.GetEnableStartPos3, 84);
            Map.Add(XlinkParameter.SetEnableStartPos4, 85);
            Map.Add(XlinkParameter.GetEnableStartPos4, 86);
            Map.Add(XlinkParameter.SetEnableStartPos5, 87);
            Map.Add(XlinkParameter.GetEnableStartPos5, 88);
            Map.Add(XlinkParameter.GetFrostSensor, 92);
            Map.Add(XlinkParameter.StartMower, 96);
            Map.Add(XlinkParameter.GetCorridorWidth, 122);
            Map.Add(XlinkParameter.GetAllStartPositions, 123);
            Map.Add(XlinkParameter.GetWeekTimers, 125);
            // Listed after 125, but lookup is by key, so entry order has no effect.
            Map.Add(XlinkParameter.GetNewSoftwareAvailableBackend, 117);
        }

        /// <summary>
        /// Mapped values are all positive, so -1 cannot collide, e.g. GetFrostSensor yields 92 and
        /// an unmapped parameter yields -1.
        /// </summary>
        public static int GetIndexForParameter(XlinkParameter param)
        {
            if (Map.ContainsKey(param))
                return Map[param];

            return -1;
        }
    }
}
