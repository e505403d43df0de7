using System;
using System.Configuration;
using System.Data;
using System.IO;

using cz.belletix.db;
using MailServiceServer;
using Xunit;

namespace NORSATIX.Isor.SendMail.WinService.Tests
{
	/// <summary>
	/// The database and the mail service stand-in that App.config names.
	/// </summary>
	[CollectionDefinition("MailQueue")]
	public class MailQueueCollection : ICollectionFixture<MailQueue>
	{
	}

	public class MailQueue : IDisposable
	{
		public DBLib Db;
		public MailServer Server;
		public string Url = ConfigurationManager.AppSettings["MailService_Url"];
		public string Username = ConfigurationManager.AppSettings["MailService_Username"];
		public string Password = ConfigurationManager.AppSettings["MailService_Password"];
		/// <summary>
		/// A new folder named by a Guid, so files left by an earlier run are not in it.
		/// </summary>
		public string Outbox = Path.Combine(Path.GetTempPath(), "outbox-" + Guid.NewGuid());

		public MailQueue()
		{
			ConnectionStringSettings conn = ConfigurationManager.ConnectionStrings["ConnString_ESSRCB"];
			Db = DBLib.CreateDBLib(conn.ProviderName, String.Empty, conn.ConnectionString);
			// Field initializers run before this body, so Url and the credentials are already read
			// here.
			Server = new MailServer(Url, Username, Password, Outbox);
		}

		public void Clear()
		{
			// The tables that hold a mail's ID_MAIL are emptied before MAIL_MAIL itself.
			foreach (string table in new[] { "MAIL_SENDATTEMPT", "MAIL_MAILTO", "MAIL_MAIL" })
			{
				Db.ExecuteNonQuery("DELETE FROM " + table, new ParameterCollection(Db));
			}
		}

		/// <summary>
		/// Subject and message are derived from the id, so mail 201 gets "Subject 201" and "Message
		/// 201", which the tests compare against. With no aMailTo, only the MAIL_MAIL row is
		/// written.
		/// </summary>
		public void AddMail(long aId, DateTime aCreated, params string[] aMailTo)
		{
			ParameterCollection pc = new ParameterCollection(Db);
			pc.AddLong("ID", aId);
			pc.AddString("SU", "Subject " + aId);
			pc.AddString("ME", "Message " + aId);
			pc.AddDateTime("CD", aCreated);
			Db.ExecuteNonQuery("INSERT INTO MAIL_MAIL (ID_MAIL, MAIL_SUBJECT, MAIL_MESSAGE, CREATEDAT) VALUES (@ID, @SU, @ME, @CD)", pc);

			foreach (string mailTo in aMailTo)
			{
				pc = new ParameterCollection(Db);
				pc.AddLong("ID", aId);
				pc.AddString("MT", mailTo);
				Db.ExecuteNonQuery("INSERT INTO MAIL_MAILTO (ID_MAIL, MAILTO) VALUES (@ID, @MT)", pc);
			}
		}

		/// <summary>
		/// Sets the attempt count, time and status directly on the mail row, without adding any
		/// MAIL_SENDATTEMPT rows.
		/// </summary>
		public void SetTried(long aId, int aAttempts, DateTime aLastAttempt, string aStatus)
		{
			ParameterCollection pc = new ParameterCollection(Db);
			pc.AddLong("ID", aId);
			pc.AddInt("CNT", aAttempts);
			pc.AddDateTime("LA", aLastAttempt);
			pc.AddString("ST", aStatus);
			Db.ExecuteNonQuery("UPDATE MAIL_MAIL SET SENDATTEMPT_CNT = @CNT, LAST_SENDATTEMPT = @LA, LAST_STATUS = @ST WHERE ID_MAIL = @ID", pc);
		}

		public DataTable Select(string aSql, long aId)
		{
			DataTable table = new DataTable();
			ParameterCollection pc = new ParameterCollection(Db);
			pc.AddLong("ID", aId);
			Db.FillDataTable(table, aSql, pc);
			return table;
		}

		public DataRow Mail(long aId)
		{
			// A missing id makes Rows[0] throw rather than return null.
			return Select("SELECT * FROM MAIL_MAIL WHERE ID_MAIL = @ID", aId).Rows[0];
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}
}
