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
		EmptyResponse,
		FailedReachEndPoint,
		UnsupportedCommand,
		CommandTooLong,
		FailedChannel7
	}
}
