/*
 * Runs the built SendMailWinService.exe as a real service under mono-service and checks its effect
 * on the queue and on its log, including a failed start when a setting cannot be parsed. The last
 * two tests use ProjectInstaller and Logger directly in the test process. Each test instance gets
 * its own temp folder in mDir, so the copies and logs of different tests do not mix.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

using Xunit;

namespace NORSATIX.Isor.SendMail.WinService.Tests
{
	[Collection("MailQueue")]
	public class ServiceTests
	{
		private MailQueue mQueue;
		private string mDir = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid());

		public ServiceTests(MailQueue aQueue)
		{
			mQueue = aQueue;
			mQueue.Clear();
		}

		/// <summary>
		/// Starts the built service under mono-service in a folder of its own, with a copy of its
		/// config in which aSetting, where given, has aValue.
		/// </summary>
		private Process StartService(string aSetting, string aValue)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(mDir);
			// The pattern SendMailWinService.exe* also picks up the exe's .config, which the copy
			// needs and which may be edited below.
			foreach (string file in Directory.GetFiles(bin, "*.dll").Concat(Directory.GetFiles(bin, "SendMailWinService.exe*")))
			{
				File.Copy(file, Path.Combine(mDir, Path.GetFileName(file)));
			}

			if (aSetting != null)
			{
				// Opens the copied config, so the change leaves the test's own config untouched.
				// aSetting must already exist there; otherwise the indexer gives null and the
				// assignment throws.
				Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(mDir, "SendMailWinService.exe"));
				config.AppSettings.Settings[aSetting].Value = aValue;
				config.Save();
			}

			// --no-daemon keeps mono-service in the foreground, so the returned process is the
			// running service. The lock file in mDir keeps this run's lock apart from any other
			// run's.
			ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(mDir, "service.lock") + " SendMailWinService.exe");
			start.WorkingDirectory = mDir;
			start.UseShellExecute = false;
			return Process.Start(start);
		}

		[Fact]
		public void Service_SendsQueuedMailBetweenStartAndStop()
		{
			mQueue.AddMail(1, DateTime.Now, "a@example.com");

			Process service = StartService(null, null);
			// Polls once a second for up to 60 seconds. "as string" turns a NULL status into null
			// instead of throwing.
			for (int i = 0; (i < 60) && (mQueue.Mail(1)["LAST_STATUS"] as string != "OK"); i++)
			{
				Thread.Sleep(1000);
			}
			// SIGTERM makes mono-service stop the service, which should write the stop line
			// checked below.
			Process.Start("kill", "-TERM " + service.Id).WaitForExit();

			Assert.True(service.WaitForExit(30000));
			Assert.Equal("OK", mQueue.Mail(1)["LAST_STATUS"]);
			string[] log = File.ReadAllLines(Path.Combine(mDir, "SendMailWinService.log"));
			Assert.EndsWith("    *** Start of Service ***", log.First());
			Assert.EndsWith("    --- Stop of Sevice ---", log.Last());
		}

		[Fact]
		public void Service_FailsToStartOnSettingThatIsNoNumber()
		{
			Process service = StartService("MaxMailsToSend", "ten");

			Assert.True(service.WaitForExit(60000));
			Assert.NotEqual(0, service.ExitCode);
			string log = File.ReadAllText(Path.Combine(mDir, "SendMailWinService.log"));
			// The expected text has a bare line feed between the log message and the exception.
			Assert.Contains("ERROR: faze nacteni konfigurace\nSystem.Exception: MaxMailsToSend must be integer number value.", log);
		}

		[Fact]
		public void ProjectInstaller_NamesServiceFromServiceInstanceName()
		{
			// Single also fails the test if there is not exactly one ServiceInstaller.
			ServiceInstaller installer = new ProjectInstaller().Installers.OfType<ServiceInstaller>().Single();

			Assert.Equal(ConfigurationManager.AppSettings["ServiceInstanceName"], installer.ServiceName);
			Assert.Equal(ConfigurationManager.AppSettings["ServiceInstanceName"], installer.DisplayName);
		}

		[Fact]
		public void Logger_AppendsOneTimestampedLinePerCall()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
			Logger log = new Logger(file);

			log.Write("first");
			log.Write("second");

			string[] lines = File.ReadAllLines(file);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("    second", lines[1]);
			DateTime stamp;
			// Removing the message from the first line must leave a time stamp that
			// DateTime.TryParse accepts.
			Assert.True(DateTime.TryParse(lines[0].Replace("    first", ""), out stamp));
		}
	}
}
