/*
 * Reads the mail queue from the database and records how each send ended. GetMails picks a batch
 * of unsent mails and marks each one READ with the current time. It then loads each mail's
 * recipients and hands the batch to MailSender, which passes every result back to SaveMailSend. A
 * mail comes back only while its status is not OK, its attempt count is under the limit and its
 * last attempt is older than the retry delay.
 */
using System;
using System.Collections.Generic;
using System.Data;

using cz.belletix.db;

namespace NORSATIX.Isor.SendMail.WinService
{
	public class Db
	{
		/// <summary>
		/// aMaxCnt caps the batch size. aSendAttemptsCnt is an exclusive upper bound on attempts
		/// made. aSendAttemptDelay is the retry spacing in seconds.
		/// </summary>
		public static List<Mail>  GetMails(DBLib DB_ESSRCB, int aMaxCnt, int aSendAttemptsCnt, int aSendAttemptDelay)
		{
			List<Mail> mails = new List<Mail>();
			
			// ROWNUM is assigned in the outer query, after the inner ORDER BY, so the cap keeps
			// the mails with the fewest attempts, oldest first.
			string s = @"SELECT ID_MAIL, MAIL_SUBJECT, MAIL_MESSAGE
							FROM (SELECT ROWNUM R, M.*
										FROM (SELECT ID_MAIL, MAIL_SUBJECT, MAIL_MESSAGE, SENDATTEMPT_CNT, CREATEDAT
													FROM MAIL_MAIL
													WHERE (LAST_STATUS IS NULL OR LAST_STATUS NOT IN ('OK'))
													AND SENDATTEMPT_CNT < @ACNT
													AND (LAST_SENDATTEMPT IS NULL OR LAST_SENDATTEMPT < @ADAT)
													ORDER BY SENDATTEMPT_CNT, CREATEDAT) M)
							WHERE R <= @MCNT";

			ParameterCollection PC = new ParameterCollection(DB_ESSRCB);
			DataTable DTMails = new DataTable();
			// Example: with a delay of 300 the bound is now minus five minutes, so a mail last
			// tried two minutes ago is skipped.
			DateTime sendDataDelayBound = DateTime.Now.AddSeconds(aSendAttemptDelay * -1);

			PC.AddInt("ACNT", aSendAttemptsCnt);
			PC.AddDateTime("ADAT", sendDataDelayBound);
			PC.AddInt("MCNT", aMaxCnt);
			DB_ESSRCB.FillDataTable(DTMails, s, PC);

			s = @"SELECT MAILTO FROM MAIL_MAILTO WHERE ID_MAIL = @ID";

			string u = @"UPDATE MAIL_MAIL SET LAST_SENDATTEMPT = @SD, LAST_STATUS = @SS WHERE ID_MAIL = @ID";

			foreach (DataRow dr in DTMails.Rows)
			{
				long idMail = Convert.ToInt64(dr["ID_MAIL"]);

				// zapis ke zpracovani

				PC = new ParameterCollection(DB_ESSRCB);
				// Stamping LAST_SENDATTEMPT here, without raising the count, keeps the mail out of
				// polls until the delay passes, even if no result is ever saved.
				PC.AddLong("ID", idMail);
				PC.AddDateTime("SD", DateTime.Now);
				PC.AddString("SS", "READ");
				DB_ESSRCB.ExecuteNonQuery(u, PC);

				DataTable DTMailTo = new DataTable();
				PC = new ParameterCollection(DB_ESSRCB);
				PC.AddLong("ID", idMail);
				DB_ESSRCB.FillDataTable(DTMailTo, s, PC);
				
				// A mail with no MAILTO rows is not sent; it is recorded as a failed attempt, so its
				// attempt count grows and it stops coming back once the limit is reached.
				if (DTMailTo.Rows.Count > 0)
				{
					// vytvori email

					Mail mail = new Mail();
					mail.IdMail = idMail;

					mail.Subject = dr["MAIL_SUBJECT"].ToString();
					mail.Message = dr["MAIL_MESSAGE"].ToString();

					List<string> mailTos = new List<string>();
					foreach (DataRow drMT in DTMailTo.Rows)
					{
						mailTos.Add(drMT["MAILTO"].ToString());
					}

					mail.MailTo = mailTos.ToArray();
					
					mails.Add(mail);
				}
				else
				{
					Mail mail = new Mail();
					mail.IdMail = idMail;
					mail.SendDate = DateTime.Now;
					mail.Exception = "Mail has no recipients (MAIL_MAILTO).";
					mail.Status = "ERROR";
					SaveMailSend(DB_ESSRCB, mail);
				}
			}

			return mails;
		}

		/// <summary>
		/// Only this path raises SENDATTEMPT_CNT, so every recorded outcome uses up one attempt.
		/// </summary>
		public static void SaveMailSend(DBLib DB_ESSRCB, Mail aMail)
		{
			string s = @"INSERT INTO MAIL_SENDATTEMPT (ID_SENDATTEMPT, ID_MAIL, SEND_DATE, SEND_STATUS, SEND_EXCEPTION)
										VALUES (MAIL_SENDATTEMPT_SEQ.NEXTVAL, @ID, @SD, @SS, @SE)";

			ParameterCollection PC = new ParameterCollection(DB_ESSRCB);
			PC.AddLong("ID", aMail.IdMail);
			PC.AddDateTime("SD", aMail.SendDate);
			PC.AddString("SS", aMail.Status);
			PC.AddString("SE", aMail.Exception);
			DB_ESSRCB.ExecuteNonQuery(s, PC);

			s = @"UPDATE MAIL_MAIL SET SENDATTEMPT_CNT = SENDATTEMPT_CNT + 1, LAST_SENDATTEMPT = @SD, LAST_STATUS = @SS, SERVICE_IDMAIL = @SI WHERE ID_MAIL = @ID";

			PC = new ParameterCollection(DB_ESSRCB);
			PC.AddLong("ID", aMail.IdMail);
			PC.AddDateTime("SD", aMail.SendDate);
			PC.AddString("SS", aMail.Status);
			PC.AddString("SI", aMail.IdMail_Service);
			DB_ESSRCB.ExecuteNonQuery(s, PC);
		}
	}
}
