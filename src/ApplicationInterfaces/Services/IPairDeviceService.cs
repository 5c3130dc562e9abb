namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.Device;

    /// <summary>
    /// Members without explicit values number from Ok = 0 upward, so inserting one shifts every
    /// later value.
    /// </summary>
    public enum PairResult
    {
        // Success
        Ok,

        // Success
        OkPinNeedToBeSet,

        // BadRequest
        PairFailedBadRequest,

        // unauthorized
        PairFailedUnauthorized,

        // notFound
        PairFailedNotReachedEndpoint,

        // conflict
        PairFailedWrongCode,

        // serviceUnavailable
        PairFailedMowerUnavailable,

        // 7 - Already paired
        PairFailedInChannel7,

        // possible codes outside documentation?
        PairFailedUnknownReason,

        // The device has already been subscribed
        SubscribeFailed,

        // Device was removed from channel 7
        PairFailedBlocked,

        // Device has already been subscribed - which is ok
        SubscribeAlreadyDone,

        // Returnvalues that can not be paired at all
        ValidationFailed,

        // the names PairDeviceService and the view models use
        ResidualFormerUpgrade,
        NoDevice,
        PairNotAllowed,
        PairCommFail,
        /// <summary>
        /// Aliases share a value with an earlier member: a switch cannot list both, and ToString on
        /// such a value may print either name.
        /// </summary>
        OK = Ok,
        Success = Ok,
        DeviceAlreadyBonded = ResidualFormerUpgrade,
        DeviceAlreadySubscribed = SubscribeAlreadyDone,
        InvalidSerialNumber = ValidationFailed,
        UserCodeValidationFailed = PairFailedWrongCode,
        DeviceNotReady = PairFailedMowerUnavailable,
        PairCallException = PairFailedUnknownReason,
        /// <summary>
        /// A member appended after this line would take PairFailedNotReachedEndpoint + 1 = 5, the
        /// value of PairFailedWrongCode.
        /// </summary>
        CommandResponseError = PairFailedNotReachedEndpoint
    }

    public interface IPairDeviceService
    {
        Task<PairingResult> HandlePairingAsync(string serialNumber, string pairingCode, int userId);

        Task<PairingResult> HandleConnectByPinCodeAsync(string serialNumber, string pinCode, int userId);

        Task<Result<SerialNumberResponse>> ValidateSerialNumberAsync(string serialNumber);

        Task<bool> HandleSetPinCodeAsync(int deviceId, string pinCode);

        Task<Result<SerialNumberSubscribeResponse>> SubscribeDeviceBySerialNumberAsync(int userId, string serialNumber);
    }
}
