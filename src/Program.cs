/*
 * Entry point: hands one SendMailWinService instance to the Windows service control manager.
 */
using System.ServiceProcess;

namespace NORSATIX.Isor.SendMail.WinService
{
	static class Program
	{
		static void Main()
		{
			ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[] 
			{ 
				new SendMailWinService() 
			};
			ServiceBase.Run(ServicesToRun);
		}
	}
}
