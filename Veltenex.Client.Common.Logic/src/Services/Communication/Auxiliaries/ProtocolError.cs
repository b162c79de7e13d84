namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
	/// <summary>
	/// Server API error 
	/// </summary>
	public enum ProtocolError
	{
		/// <summary>
		/// Unknown method
		/// </summary>
		UnknownMethod,

		/// <summary>
		/// Unknown error
		/// </summary>
		UnknownError,

		/// <summary>
		/// Access denied
		/// </summary>
		AccessDenied,

		/// <summary>
		/// Application update required
		/// </summary>
		UpdateRequired,

		/// <summary>
		/// Unknown application ID
		/// </summary>
		UnknownApplicationId,

		/// <summary>
		/// Unknown version of the protocol
		/// </summary>
		UnknownProtocolVersion,

		/// <summary>
		/// A request error
		/// </summary>
		SyntaxError,

		/// <summary>
		/// Запрос не ответает формату
		/// </summary>
		ProtocolViolation
	}
}
