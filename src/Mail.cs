/*
 * Carries one queued mail from Db to MailSender, and the outcome of its send back to Db.
 */
using System;

namespace NORSATIX.Isor.SendMail.WinService
{
	public struct Mail
	{
		public Int64 IdMail;
		public string Subject;
		public string Message;
		public string[] MailTo;

		public string IdMail_Service;
		public DateTime SendDate;
		public string Status;
		public string Exception;
	}
}
