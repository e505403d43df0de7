/*
 * Runs as a Windows service that polls the mail queue on a background thread. OnStart validates
 * every required setting, throwing with a message for each missing or non-integer value. It then
 * creates the database object and an unsignalled shutdown event, and starts the worker thread.
 * ServiceMain waits on that event for the polling interval and, on each timeout, sends one batch
 * with a fresh client. OnStop signals the event and waits briefly for the thread to end. The
 * worker reads the configuration fields, which are all written before the thread starts.
 */
using System;
using System.Configuration;
using System.Threading;
using System.ServiceProcess;

using cz.belletix.db;

using NORSATIX.Isor.SendMail.WinService.Properties;

namespace NORSATIX.Isor.SendMail.WinService
{
	public class SendMailWinService : ServiceBase
	{
		protected Thread mThread;
		protected ManualResetEvent mShutDownEvent;

		protected TimeSpan mDelay;

		protected int mWinServiceDelay;
		protected int mSendAttemptsCnt;
		protected int mSendAttemptDelay;
		
		protected int mMaxMailsToSend;
		protected string mMessageSender;
		
		protected string mMailService_Url;
		protected string mMailService_Username;
		protected string mMailService_Password;
		
		protected DBLib mDb;

		private Boolean mLogging;
		/// <summary>
		/// mLog is created only when logging is on, so every use is guarded by mLogging.
		/// </summary>
		private Logger mLog;

		private System.ComponentModel.IContainer components;

		private Boolean mDeleteTemps = true;
		
		public SendMailWinService()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] aArgs)
		{
			// OnStart does not return for 10 seconds, so the service reports as started only after
			// this delay.
			Thread.Sleep(10000);

			// Only the exact string "1" turns logging on; a missing key reads as null and leaves
			// it off.
			mLogging = (ConfigurationManager.AppSettings["Logging"] == "1");
			mDeleteTemps = (ConfigurationManager.AppSettings["DeleteTemps"] == "1");

			if (mLogging)
			{
				string logFile = ConfigurationManager.AppSettings["LogFilePath"];
				mLog = new Logger(logFile);
				mLog.Write("*** Start of Service ***");
			}

			// s holds the current phase label, which goes into the error log so a failure shows
			// which step broke.
			string s = "";

			try
			{
				s = "nacteni konfigurace";

				ConnectionStringSettings connSettings_ESSRCB = ConfigurationManager.ConnectionStrings["ConnString_ESSRCB"];
				if (connSettings_ESSRCB == null)
				{
					throw new Exception("Connection string (ConnString_ESSRCB) must be specified in configuration file.");
				}
				
				string winServiceDelay = ConfigurationManager.AppSettings["WinServiceDelay"];
				// The same pattern repeats for each setting: an empty or missing value throws. A
				// value Convert.ToInt32 cannot parse, such as "30s", throws the integer message
				// instead.
				if (winServiceDelay == String.Empty || winServiceDelay == null)
				{
					throw new Exception("WinService Delay (WinServiceDelay) must be specified in configuration file.");
				}
				else 
				{
					try
					{
						mWinServiceDelay = Convert.ToInt32(winServiceDelay);
					}
					catch (Exception)
					{
						throw new Exception("WinService Delay must be integer number value.");
					}
				}
				// The interval is in seconds. Example: WinServiceDelay 60 gives 00:01:00 between
				// batches.
				mDelay = new TimeSpan(0, 0, 0, mWinServiceDelay, 0);

				string sendAttemptsCnt = ConfigurationManager.AppSettings["SendAttemptsCnt"];
				if (sendAttemptsCnt == String.Empty || sendAttemptsCnt == null)
				{
					throw new Exception("SendMail attempts count (SendAttemptsCnt) must be specified in configuration file.");
				}
				else
				{
					try
					{
						mSendAttemptsCnt = Convert.ToInt32(sendAttemptsCnt);
					}
					catch (Exception)
					{
						throw new Exception("SendMail attempts count must be integer number value.");
					}
				}

				string sendAttemptDelay = ConfigurationManager.AppSettings["SendAttemptDelay"];
				if (sendAttemptDelay == String.Empty || sendAttemptDelay == null)
				{
					throw new Exception("SendMail attempts delay (SendAttemptDelay) must be specified in configuration file.");
				}
				else
				{
					try
					{
						// The retry spacing, in seconds, goes to Db.GetMails for the last-attempt
						// bound.
						mSendAttemptDelay = Convert.ToInt32(sendAttemptDelay);
					}
					catch (Exception)
					{
						throw new Exception("SendMail attempt delay must be integer number value.");
					}
				}

				string maxMailsToSend = ConfigurationManager.AppSettings["MaxMailsToSend"];
				if (maxMailsToSend == String.Empty || maxMailsToSend == null)
				{
					throw new Exception("Max count of mails sended in one attempt (MaxMailsToSend) must be specified in configuration file.");
				}
				else
				{
					try
					{
						// Passed to Db.GetMails as the ROWNUM cap for each batch.
						mMaxMailsToSend = Convert.ToInt32(maxMailsToSend);
					}
					catch (Exception)
					{
						throw new Exception("MaxMailsToSend must be integer number value.");
					}
				}

				string messageSender = ConfigurationManager.AppSettings["MailSenderAddress"];
				if (messageSender == String.Empty || messageSender == null)
				{
					throw new Exception("MailSenderAddress must be specified in configuration file.");
				}
				else {
					mMessageSender = messageSender;
				}

				string mailService_Url = ConfigurationManager.AppSettings["MailService_Url"];
				if (mailService_Url == String.Empty || mailService_Url == null)
				{
					throw new Exception("MailService_Url must be specified in configuration file.");
				}
				else {
					mMailService_Url = mailService_Url;
				}

				string mailService_Username = ConfigurationManager.AppSettings["MailService_Username"];
				// Both credentials are required here. Services.GetMailService sends no credential
				// at all when either value is "x".
				if (mailService_Username == String.Empty || mailService_Username == null)
				{
					throw new Exception("MailService_Username must be specified in configuration file.");
				}
				else {
					mMailService_Username = mailService_Username;
				}

				string mailService_Password = ConfigurationManager.AppSettings["MailService_Password"];
				if (mailService_Password == String.Empty || mailService_Password == null)
				{
					throw new Exception("MailService_Password must be specified in configuration file.");
				}
				else {
					mMailService_Password = mailService_Password;
				}

				s = "Ziskani objektu připojení k DB";
				mDb = DBLib.CreateDBLib(connSettings_ESSRCB.ProviderName, String.Empty, connSettings_ESSRCB.ConnectionString);

				s = "vytvoreni nove udalosti potrebne k ukonceni vlakna pri ukonceni sluzby a jeji nastaveni na nenastaveno";
				// The event is created unsignalled before the thread starts, so the first WaitOne
				// blocks for the full interval.
				mShutDownEvent = new ManualResetEvent(false);

				s = "vytvoreni vlakna, ktere bude zpracovavat exporty";
				ThreadStart ts = new ThreadStart(ServiceMain);
				mThread = new Thread(ts);

				s = "spusteni vlakna";
				mThread.Start();
				
				s = "zavolani metody zakladni tridy";
				base.OnStart(aArgs);
			}
			catch (Exception ex1)
			{
				if (mLogging)
				{
					mLog.Write("ERROR: faze " + s + "\n" + ex1.ToString());
				}

				// Rethrowing after logging makes the service start fail.
				throw ex1;
			}
		}

		protected override void OnStop()
		{
			// Setting the event wakes a worker blocked in WaitOne at once. Join waits at most 10
			// seconds, so a batch still sending after that does not hold up the stop.
			mShutDownEvent.Set();
			mThread.Join(10000);

			if (mLogging)
			{
				mLog.Write("--- Stop of Sevice ---");
			}

			base.OnStop();
		}
		
		/// <summary>
		/// A manual-reset event stays set. A stop requested during the initial sleep or during a
		/// batch is therefore seen at the next WaitOne, which returns true at once.
		/// </summary>
		protected void ServiceMain()
		{
			Boolean bShutDown = false;

			Thread.Sleep(10000);

			while(true)
			{
				MailSender mailSender = null;

				try
				{
					// Returns true when signalled and false on timeout. The interval runs from the
					// end of one batch to the start of the next, not on a fixed schedule.
					bShutDown = mShutDownEvent.WaitOne(mDelay, true);

					if (bShutDown) 
					{
						break;
					}
					
					mDelay = new TimeSpan(0, 0, 0, mWinServiceDelay, 0);

					// A new client and sender are built every cycle, so the URL, credentials and
					// policy are applied fresh each time.
					MailService.MailService service = Services.GetMailService(mMailService_Url, mMailService_Username, mMailService_Password);
					mailSender = new MailSender(mDb, mSendAttemptsCnt, mSendAttemptDelay, mMaxMailsToSend, mMessageSender, service);
					
					mailSender.Execute();
				}
				catch (Exception ex1)
				{
					if (mLogging)
					{
						// Only the message is logged, and the loop goes on. A failing database or
						// service is retried every interval until the service stops.
						mLog.Write(ex1.Message);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.ServiceName = ConfigurationManager.AppSettings.Get("ServiceInstanceName");
		}
	}
}
