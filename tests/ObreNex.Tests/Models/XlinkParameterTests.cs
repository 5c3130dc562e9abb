/*
 * Checks the parameter enum against its table of datapoint indexes and against the set of
 * parameters that may not be requested.
 */
using ApplicationModels.Enums;
using Xunit;

namespace ObreNex.Tests.Models
{
    public class XlinkParameterTests
    {
        // the services' names stand for the mower's parameters and so find their answer's datapoint
        [Theory]
        [InlineData(XlinkParameter.BackendApi1, 32)]
        [InlineData(XlinkParameter.GetStartPointEnableMowTime3, 88)]
        [InlineData(XlinkParameter.SetFactoryReset, -1)]
        public void Parameter_GivesTheDatapointIndexOfItsAnswer(XlinkParameter parameter, int index)
        {
            Assert.Equal(index, ParameterIndexMap.GetIndexForParameter(parameter));
        }

        [Theory]
        [InlineData(XlinkParameter.GpsPosition, false)]
        [InlineData(XlinkParameter.GetSecurityLevel, true)]
        public void OnlyParametersTheMowerPushes_AreBlockedFromRequests(XlinkParameter parameter, bool canRequest)
        {
            // The GPS position cannot be requested, while the security level can.
            Assert.Equal(canRequest, BlockedParametersForRequest.CanRequestParameter(parameter));
        }
    }
}
