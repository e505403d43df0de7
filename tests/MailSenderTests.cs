using System;
using System.Data;
using System.IO;

using Xunit;

namespace NORSATIX.Isor.SendMail.WinService.Tests
{
	[Collection("MailQueue")]
	public class MailSenderTests
	{
		private MailQueue mQueue;

		public MailSenderTests(MailQueue aQueue)
		{
			mQueue = aQueue;
			mQueue.Clear();
		}

		/// <summary>
		/// Builds a client for the fixture's URL with the given credentials, so a test can pass
		/// wrong ones, then runs one Execute.
		/// </summary>
		private void Execute(string aUsername, string aPassword)
		{
			MailService.MailService service = Services.GetMailService(mQueue.Url, aUsername, aPassword);
			new MailSender(mQueue.Db, 3, 300, 10, "sender@example.com", service).Execute();
		}

		[Fact]
		public void Execute_SendsMailAndRecordsServiceMailId()
		{
			mQueue.AddMail(1, DateTime.Now, "a@example.com", "b@example.com");

			Execute(mQueue.Username, mQueue.Password);

			DataRow mail = mQueue.Mail(1);
			Assert.Equal("OK", mail["LAST_STATUS"]);
			Assert.Equal(1m, mail["SENDATTEMPT_CNT"]);
			string sent = File.ReadAllText(Path.Combine(mQueue.Outbox, mail["SERVICE_IDMAIL"] + ".eml"));
			Assert.Equal("From: sender@example.com\r\nTo: a@example.com, b@example.com\r\nSubject: Subject 1\r\n\r\nMessage 1", sent);
		}

		[Fact]
		public void Execute_RecordsRefusedMailWithStatusCodeAndJoinedMessages()
		{
			mQueue.AddMail(2, DateTime.Now, "no address", "a@example.com", "b@");

			Execute(mQueue.Username, mQueue.Password);

			Assert.Equal("ERROR", mQueue.Mail(2)["LAST_STATUS"]);
			DataRow attempt = mQueue.Select("SELECT * FROM MAIL_SENDATTEMPT WHERE ID_MAIL = @ID", 2).Rows[0];
			Assert.Equal("ERROR", attempt["SEND_STATUS"]);
			Assert.Equal("Recipient 'no address' is not a mail address. - Recipient 'b@' is not a mail address.", attempt["SEND_EXCEPTION"]);
		}

		[Fact]
		public void Execute_RecordsErrorWhenTheServiceRefusesTheCredentials()
		{
			mQueue.AddMail(3, DateTime.Now, "a@example.com");
			Execute(mQueue.Username, "wrong");
			mQueue.AddMail(4, DateTime.Now, "a@example.com");
			Execute("x", "x");

			foreach (long id in new long[] { 3, 4 })
			{
				DataRow attempt = mQueue.Select("SELECT * FROM MAIL_SENDATTEMPT WHERE ID_MAIL = @ID", id).Rows[0];
				Assert.Equal("ERROR", attempt["SEND_STATUS"]);
				Assert.Contains("The security token could not be authenticated.", (string)attempt["SEND_EXCEPTION"]);
				Assert.True(mQueue.Mail(id)["SERVICE_IDMAIL"] is DBNull);
			}
		}
	}
}
