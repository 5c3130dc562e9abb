namespace ApplicationModels.Enums
{
	public enum ReturnCode
	{
		/// <summary>
		/// No Error.
		/// ReturnCode.OK.
		/// </summary>
		OK = 0,

		/// <summary>
		/// Command data error.
		/// ReturnCode.ErrorInvalidData.
		/// </summary>
		ErrorInvalidData = 1,

		/// <summary>
		/// Generic data error.
		/// ReturnCode.ErrorUnknown.
		/// </summary>
		ErrorUnknown = 2,

		/// <summary>
		/// Command not possible.
		/// ReturnCode.ErrorNotAvailable.
		/// </summary>
		ErrorNotAvailable = 3,

		/// <summary>
		/// PIN code needed.
		/// ReturnCode.ErrorPinCodeNeeded.
		/// </summary>
		ErrorPinCodeNeeded = 4,
		/// <summary>
		/// These aliases share the numeric value of the code they name, so one switch cannot list
		/// both an alias and its target. ToString() on such a value may return either name.
		/// </summary>
		Ok = OK,
		Success = OK,
		Error = ErrorUnknown,
		SetSettingPinCodeError = ErrorPinCodeNeeded,
		WrongPin = ErrorPinCodeNeeded,
		UserAccessControlError = ErrorPinCodeNeeded,

		// HTTP-like values, as a CommandResponse.Status cast to ReturnCode gives them
		ActionFailed = 400,
		NotFound = 404,
		ServerError = 500
	}
}
