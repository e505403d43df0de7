/*
 * Registers the mail service with Windows: it runs as LocalSystem, starts automatically, and takes
 * its name from the ServiceInstanceName setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Reflection;
using System.Configuration;

namespace NORSATIX.Isor.SendMail.WinService
{
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components;
		private System.ServiceProcess.ServiceProcessInstaller SendMailWinServiceProcessInstaller;
		private System.ServiceProcess.ServiceInstaller SendMailWinServiceInstaller;

		/// <summary>
		/// Opens the config file that belongs to this assembly's own executable, not the one of the
		/// installing process. A missing key throws, and the installer then fails to construct.
		/// </summary>
		private string GetConfigurationValue(string key)
		{
			Assembly configAssy = Assembly.GetAssembly(typeof(ProjectInstaller));
			Configuration config = ConfigurationManager.OpenExeConfiguration(configAssy.Location);

			if (config.AppSettings.Settings[key] != null)
				return config.AppSettings.Settings[key].Value;
			else
				throw new IndexOutOfRangeException("Settings collection does not contain the requested key: " + key);
		}

		public ProjectInstaller()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Display name and service name come from the same key, so they always match.
		/// </summary>
		private void InitializeComponent()
		{
			this.SendMailWinServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.SendMailWinServiceInstaller = new System.ServiceProcess.ServiceInstaller();
			this.SendMailWinServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.SendMailWinServiceProcessInstaller.Password = null;
			this.SendMailWinServiceProcessInstaller.Username = null;
			this.SendMailWinServiceInstaller.DisplayName = GetConfigurationValue("ServiceInstanceName");
			this.SendMailWinServiceInstaller.ServiceName = GetConfigurationValue("ServiceInstanceName");
			this.SendMailWinServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			this.Installers.AddRange(
			new System.Configuration.Install.Installer[] {
            this.SendMailWinServiceProcessInstaller,
            this.SendMailWinServiceInstaller});
		}
	}
}
