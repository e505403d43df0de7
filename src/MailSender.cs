/*
 * Sends one batch of queued mails through the SOAP mail service. Execute takes the batch from
 * Db.GetMails and sends each mail in turn. Every outcome goes back to Db.SaveMailSend: a success,
 * a non-OK status from the service, or an exception.
 */
using System;
using System.Collections.Generic;

using cz.belletix.db;

using Microsoft.Web.Services3.Security.Tokens;

using NORSATIX.Isor.SendMail.WinService.MailService;

namespace NORSATIX.Isor.SendMail.WinService
{
	public class MailSender
	{
		protected int mSendAttemptsCnt;
		protected int mSendAttemptDelay;
		
		protected int mMaxMailsToSend;
		protected string mMessageSender;

		protected DBLib mDb;
		protected MailService.MailService mService;

		public MailSender(DBLib aDb, int aSendAttemptsCnt, int aSendAttemptDelay, int aMaxMailsToSend, string aMessageSender, MailService.MailService aService)
		{
			mDb = aDb;
			mSendAttemptsCnt = aSendAttemptsCnt;
			mSendAttemptDelay = aSendAttemptDelay;
			mMaxMailsToSend = aMaxMailsToSend;
			mMessageSender = aMessageSender;
			mService = aService;
		}

		public void Execute()
		{
			List<Mail> mails = Db.GetMails(mDb, mMaxMailsToSend, mSendAttemptsCnt, mSendAttemptDelay);

			if (mails.Count > 0)
			{
				foreach (Mail mail in mails)
				{
					SendEmail(mail);
				}
			}
		}
		
		protected void SendEmail(Mail aMail)
		{
			int idmail;

			Status mailStatus;

			try
			{
				// MailSender gets aMail as a copy of the struct, so the fields set below only
				// reach the database through the SaveMailSend call at the end.
				mailStatus = mService.SendMail(mMessageSender, aMail.MailTo, aMail.Subject, aMail.Message, out idmail);

				if (mailStatus.Code == StatusCode.OK)
				{
					aMail.IdMail_Service = idmail.ToString();
					aMail.SendDate = DateTime.Now;
					aMail.Exception = "";
					aMail.Status = "OK";
				}
				else
				{
					string s = "";

					// The service's messages are joined with " - ". Example: messages "a" and "b"
					// become "a - b".
					for (int i = 0; i < mailStatus.Message.Length; i++)
					{
						if (i > 0)
						{
							s += " - ";
						}

						s += mailStatus.Message[i].Value;
					}

					aMail.SendDate = DateTime.Now;
					aMail.Exception = s;
					// The status becomes the code's name, such as WARNING. The queue query picks
					// up anything other than OK, so a warning is retried.
					aMail.Status = mailStatus.Code.ToString();
				}
			}
			catch (Exception ex)
			{
				aMail.SendDate = DateTime.Now;
				aMail.Exception = ex.ToString();
				aMail.Status = "ERROR";
			}

			Db.SaveMailSend(mDb, aMail);

			return;
		}
	}
}
