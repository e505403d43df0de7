/*
 * Checks the queue queries Db.GetMails and Db.SaveMailSend against the database that the shared
 * MailQueue fixture opens. Each test seeds rows with the fixture's helpers and reads them back.
 * xUnit builds a new instance for each test, so the constructor's Clear gives every test empty
 * tables. The collection attribute keeps these tests from running alongside the other classes that
 * use the same tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Xunit;

namespace NORSATIX.Isor.SendMail.WinService.Tests
{
	[Collection("MailQueue")]
	public class DbTests
	{
		private MailQueue mQueue;

		public DbTests(MailQueue aQueue)
		{
			mQueue = aQueue;
			mQueue.Clear();
		}

		[Fact]
		public void GetMails_PicksDueMailsFewestAttemptsThenOldestFirst()
		{
			// All times come from one reading of the clock. Mail 104 already has as many attempts
			// as the 3 passed below, 105 ended OK, and 106 was tried a minute ago rather than an
			// hour ago, so neither call is expected to return any of these three.
			DateTime now = DateTime.Now;
			mQueue.AddMail(101, now.AddMinutes(-10), "a@example.com");
			mQueue.AddMail(102, now.AddMinutes(-30), "b@example.com");
			mQueue.SetTried(102, 1, now.AddHours(-1), "ERROR");
			mQueue.AddMail(103, now.AddMinutes(-5), "c@example.com");
			mQueue.AddMail(104, now.AddMinutes(-40), "d@example.com");
			mQueue.SetTried(104, 3, now.AddHours(-1), "ERROR");
			mQueue.AddMail(105, now.AddMinutes(-40), "e@example.com");
			mQueue.SetTried(105, 1, now.AddHours(-1), "OK");
			mQueue.AddMail(106, now.AddMinutes(-40), "f@example.com");
			mQueue.SetTried(106, 1, now.AddMinutes(-1), "ERROR");

			// The first call is limited to two mails. 101 and 103 have no attempts, so they come
			// ahead of 102, which has one, and 101 (created ten minutes ago) comes ahead of 103
			// (created five minutes ago). The second call has room for ten but finds only 102,
			// because the first call has already stamped 101 and 103 as read, as the next test
			// checks.
			List<Mail> first = Db.GetMails(mQueue.Db, 2, 3, 300);
			List<Mail> second = Db.GetMails(mQueue.Db, 10, 3, 300);

			Assert.Equal(new long[] { 101, 103 }, first.Select(m => m.IdMail));
			Assert.Equal(new long[] { 102 }, second.Select(m => m.IdMail));
		}

		[Fact]
		public void GetMails_StampsEachPickedMailReadAndRecordsMailsWithoutRecipientsAsFailed()
		{
			mQueue.AddMail(201, DateTime.Now.AddMinutes(-2), "a@example.com", "b@example.com");
			// Mail 202 gets no recipient row.
			mQueue.AddMail(202, DateTime.Now.AddMinutes(-1));

			List<Mail> mails = Db.GetMails(mQueue.Db, 10, 3, 300);

			Assert.Single(mails);
			Assert.Equal("Subject 201", mails[0].Subject);
			Assert.Equal("Message 201", mails[0].Message);
			// The order of recipients is not part of the expectation, so they are sorted before
			// comparing.
			Assert.Equal(new[] { "a@example.com", "b@example.com" }, mails[0].MailTo.OrderBy(t => t));
			DataRow mail = mQueue.Mail(201);
			Assert.Equal("READ", mail["LAST_STATUS"]);
			// Counts are compared as decimal, so the column must come back as a decimal value; a
			// boxed int or long zero would not be equal.
			Assert.Equal(0m, mail["SENDATTEMPT_CNT"]);
			Assert.True((DateTime)mail["LAST_SENDATTEMPT"] > DateTime.Now.AddMinutes(-1));
			mail = mQueue.Mail(202);
			Assert.Equal("ERROR", mail["LAST_STATUS"]);
			Assert.Equal(1m, mail["SENDATTEMPT_CNT"]);
			Assert.Equal("ERROR", mQueue.Select("SELECT SEND_STATUS FROM MAIL_SENDATTEMPT WHERE ID_MAIL = @ID", 202).Rows[0][0]);
		}

		[Fact]
		public void SaveMailSend_AddsAttemptAndRaisesCount()
		{
			mQueue.AddMail(301, DateTime.Now, "a@example.com");
			// A fixed time with no fraction of a second, so nothing is lost in a column that drops
			// fractions and it reads back equal.
			DateTime sent = new DateTime(2026, 1, 2, 3, 4, 5);
			Mail mail = new Mail { IdMail = 301, SendDate = sent, Status = "ERROR", Exception = "down", IdMail_Service = null };

			Db.SaveMailSend(mQueue.Db, mail);
			mail.Status = "OK";
			mail.Exception = "";
			mail.IdMail_Service = "77";
			// The same Mail object is saved twice with a new status. Each call must add its own
			// attempt row, while the mail row keeps only the last status, time and service id.
			Db.SaveMailSend(mQueue.Db, mail);

			DataRow row = mQueue.Mail(301);
			Assert.Equal(2m, row["SENDATTEMPT_CNT"]);
			Assert.Equal("OK", row["LAST_STATUS"]);
			Assert.Equal(sent, row["LAST_SENDATTEMPT"]);
			Assert.Equal("77", row["SERVICE_IDMAIL"]);
			DataTable attempts = mQueue.Select("SELECT SEND_STATUS, SEND_EXCEPTION, SEND_DATE FROM MAIL_SENDATTEMPT WHERE ID_MAIL = @ID ORDER BY ID_SENDATTEMPT", 301);
			Assert.Equal(new object[] { "ERROR", "down", sent }, attempts.Rows[0].ItemArray);
			Assert.Equal(new object[] { "OK", "", sent }, attempts.Rows[1].ItemArray);
		}
	}
}
