// Stand-in for the SOAP mail service, which can't be had here. It answers SendMail as the client
// in src/MailService/Reference.cs expects, checks the WS-Security username token, refuses bad
// recipients with an ERROR status and writes each accepted mail as one file to an outbox folder.
// Start: mono MailServiceServer.exe URL USERNAME PASSWORD OUTBOX
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MailServiceServer
{
	public class MailServer
	{
		protected static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		protected static readonly XNamespace Mail = "http://schema.rb.cz/MailService";
		protected static readonly XNamespace FileStore = "http://schema.rb.cz/FileStore";
		protected static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

		protected HttpListener mListener;
		protected string mUsername;
		protected string mPassword;
		protected string mOutbox;

		public static void Main(string[] aArgs)
		{
			new MailServer(aArgs[0], aArgs[1], aArgs[2], aArgs[3]);
			Console.WriteLine("Mail service stand-in on " + aArgs[0] + ", outbox " + Path.GetFullPath(aArgs[3]));
			Thread.Sleep(Timeout.Infinite);
		}

		public MailServer(string aUrl, string aUsername, string aPassword, string aOutbox)
		{
			mUsername = aUsername;
			mPassword = aPassword;
			mOutbox = aOutbox;
			Directory.CreateDirectory(aOutbox);

			mListener = new HttpListener();
			mListener.Prefixes.Add(new Uri(aUrl).GetLeftPart(UriPartial.Authority) + "/");
			mListener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			mListener.Close();
		}

		protected void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = mListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				XElement body;
				try
				{
					body = SendMail(XDocument.Load(ctx.Request.InputStream));
				}
				catch (Exception ex)
				{
					ctx.Response.StatusCode = 500;
					body = new XElement(Soap + "Fault",
						new XElement("faultcode", "soap:Client"),
						new XElement("faultstring", ex.Message));
				}

				XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
				byte[] answer = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.ContentLength64 = answer.Length;
				ctx.Response.OutputStream.Write(answer, 0, answer.Length);
				ctx.Response.Close();
			}
		}

		protected XElement SendMail(XDocument aRequest)
		{
			XElement token = aRequest.Descendants(Wsse + "UsernameToken").FirstOrDefault();
			if ((token == null) || ((string)token.Element(Wsse + "Username") != mUsername) || ((string)token.Element(Wsse + "Password") != mPassword))
			{
				throw new Exception("The security token could not be authenticated.");
			}

			XElement mail = aRequest.Descendants(Mail + "SendMail").First();
			List<string> recipients = mail.Elements(Mail + "Recipient").Select(r => r.Value).ToList();

			List<string> errors = new List<string>();
			if (recipients.Count == 0)
			{
				errors.Add("No recipient given.");
			}
			foreach (string recipient in recipients)
			{
				if (!IsMailAddress(recipient))
				{
					errors.Add("Recipient '" + recipient + "' is not a mail address.");
				}
			}

			int mailId = 0;
			if (errors.Count == 0)
			{
				lock (this)
				{
					mailId = Directory.GetFiles(mOutbox).Length + 1;
					while (File.Exists(Path.Combine(mOutbox, mailId + ".eml")))
					{
						mailId++;
					}
					File.WriteAllText(Path.Combine(mOutbox, mailId + ".eml"),
						"From: " + (string)mail.Element(Mail + "Sender") + "\r\n" +
						"To: " + String.Join(", ", recipients) + "\r\n" +
						"Subject: " + (string)mail.Element(Mail + "Subject") + "\r\n\r\n" +
						(string)mail.Element(Mail + "Body"));
				}
			}

			return new XElement(Mail + "SendMailResponse",
				new XElement(Mail + "Status", new XAttribute("Code", (errors.Count == 0) ? "OK" : "ERROR"),
					errors.Select(e => new XElement(FileStore + "Message", new XAttribute("Severity", "Error"), e))),
				new XElement(Mail + "MailId", mailId));
		}

		protected static bool IsMailAddress(string aAddress)
		{
			try
			{
				return new MailAddress(aAddress).Address == aAddress;
			}
			catch (FormatException)
			{
				return false;
			}
		}
	}
}
