namespace ApplicationModels.DataResult
{
    public enum ResultType
	{
		/// <summary>
		/// ResultType.ok.
		/// </summary>
		Ok,

		/// <summary>
		/// An error occured because arguments were incorrect
		/// ResultType.badRequest.
		/// </summary>
		BadRequest,

		/// <summary>
		/// Operation has failed
		/// ResultType.failed.
		/// </summary>
		Failed,

		/// <summary>
		/// Operation has failed but can be retried
		/// ResultType.failedButContinue.
		/// </summary>
		FailedButContinue,

		/// <summary>
		/// 401 Unauthorized
		/// ResultType.unauthorized.
		/// </summary>
		Unauthorized,

		/// <summary>
		/// 403 Forbidden
		/// ResultType.forbidden.
		/// </summary>
		Forbidden,

		/// <summary>
		/// Validation of field has failed
		/// ResultType.invalid.
		/// </summary>
		Invalid,
		/// <summary>
		/// Members from here on number upward from Invalid = 6, so EmptyResponse is 7; inserting
		/// one shifts all later values.
		/// </summary>
		EmptyResponse,
		FailedReachEndPoint,
		UnsupportedCommand,
		CommandTooLong,
		FailedChannel7,
		Error,
		GeneralFail,
		TimeOut,
		TokenExpired,
		ServerError,
		ExceptionError,
		NotFound,
		Cmd_NAK_SecurityLock,
		Cmd_NAK_InvalidParameter,
		ValidationError,
		ValidationProblems,
		CredentialsNotValid,
		ConnectionError,
		ConnectionTimeout,
		ConnectionProblem,
		NoData,
		Unauthentificated,
		ApiError,
		Unknown,
		ParsingError,
		NotHandled,
		PairingWhenChannel7,
		OverPairLimit,
		PairCodeFail,
		PairCallException,
		GetTokenFailed,
		PairedWithAnotherUser,
		MissingPin,
		PinInWrongFormat,
		/// <summary>
		/// Aliases reuse earlier values: Warning equals NotFound and WrongPinCode equals Forbidden,
		/// so checks and switches cannot tell them apart.
		/// </summary>
		Success = Ok,
		Successful = Ok,
		OK = Ok,
		Warning = NotFound,
		InvalidArgument = ValidationError,
		AlreadyExists = Error,
		WrongPinCode = Forbidden,
		/// <summary>
		/// A member appended after this line would take Cmd_NAK_InvalidParameter + 1 = 21, already
		/// ValidationError.
		/// </summary>
		SerialPortCommunicationFailed = Cmd_NAK_InvalidParameter
	}
}
