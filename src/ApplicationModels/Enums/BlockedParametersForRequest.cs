/*
 * Keeps a fixed list of parameters, filled once in the static constructor, that
 * CanRequestParameter refuses; every other parameter is allowed.
 */
using System.Collections.Generic;
using System.Linq;

namespace ApplicationModels.Enums
{
    public static class BlockedParametersForRequest
    {
        private static readonly List<XlinkParameter> BlockedParameters;

        static BlockedParametersForRequest()
        {
            BlockedParameters = new List<XlinkParameter>();

            BlockedParameters.Add(XlinkParameter.MowerErrorBackend);
            BlockedParameters.Add(XlinkParameter.MowerPositionBackend);
            BlockedParameters.Add(XlinkParameter.MowerStatusBackend);
            BlockedParameters.Add(XlinkParameter.GetNewSoftwareAvailableBackend);
        }

        /// <summary>
        /// Scans the list and returns true only when no entry matches, e.g. MowerStatusBackend
        /// gives false.
        /// </summary>
        public static bool CanRequestParameter(XlinkParameter parameter)
        {
            return BlockedParameters.All(x => x != parameter);
        }
    }
}
