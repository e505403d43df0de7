// Part of the stand-in for WSE 3.0 (Microsoft.Web.Services3), which no registry serves: the
// username token that rides on each request in a WS-Security header.
namespace Microsoft.Web.Services3.Security.Tokens
{
	public enum PasswordOption
	{
		SendPlainText
	}

	/// <summary>
	/// The password always goes as plain text (SendPlainText, the one option that is used).
	/// </summary>
	public class UsernameToken
	{
		public string Username { get; private set; }
		public string Password { get; private set; }

		public UsernameToken(string aUsername, string aPassword, PasswordOption aPasswordOption)
		{
			Username = aUsername;
			Password = aPassword;
		}
	}
}
