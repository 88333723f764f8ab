namespace XTCore.Access
{
	/// <summary>
	/// Results of a login below zero; a successful login returns the employee id instead.
	/// </summary>
	public enum Login_Status
	{
		LoginFailed = -1,
		LoginArchived = -2
	}
}
