/*
 * Builds a client for the SOAP mail service at the given URL. When neither the username nor the
 * password is "x", it attaches a plain-text username token together with a policy that requires it
 * over the transport.
 */
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;

using Microsoft.Web.Services3.Security.Tokens;
using Microsoft.Web.Services3.Design;

using NORSATIX.Isor.SendMail.WinService.MailService;

namespace NORSATIX.Isor.SendMail.WinService
{
	public class Services
	{
		public static MailService.MailService GetMailService(string aUrl, string aUsername, string aPassword)
		{
			MailService.MailService svc = new MailService.MailService();
			svc.Url = aUrl;

			UsernameToken token = new UsernameToken(aUsername, aPassword, PasswordOption.SendPlainText);

			// If either value is "x", the client goes out with no credential or policy, although
			// the token above is still created.
			if ((aUsername != "x") && (aPassword != "x"))
			{
				svc.SetClientCredential<UsernameToken>(token);

				Policy policy = new Policy();
				policy.Assertions.Add(new UsernameOverTransportAssertion());
				svc.SetPolicy(policy);
			}

			return svc;
		}
	}
}
