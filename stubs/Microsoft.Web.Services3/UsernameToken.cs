// Part of the stand-in for WSE 3.0 (Microsoft.Web.Services3), which no registry serves: the
// username token that rides on each request in a WS-Security header.
namespace Microsoft.Web.Services3.Security.Tokens
{
	public enum PasswordOption
	{
		SendPlainText
	}

	public class UsernameToken
	{
		public string Username { get; private set; }
		public string Password { get; private set; }
		public PasswordOption PasswordOption { get; private set; }

		public UsernameToken(string aUsername, string aPassword, PasswordOption aPasswordOption)
		{
			Username = aUsername;
			Password = aPassword;
			PasswordOption = aPasswordOption;
		}
	}
}
