/*
 * Appends timestamped lines to a log file, opening and closing it on every Write so no handle
 * stays open between calls. Each line is the current local time, four spaces, the message and a
 * newline.
 */
using System;
using System.IO;

namespace NORSATIX.Isor.SendMail.WinService
{
	public class Logger
	{
		private string mLogFile;

		public Logger(string aFile)
		{
			mLogFile = aFile;
		}

		public void Write(string aMsg)
		{
			FileStream fs = null;
			StreamWriter sw = null;

			try
			{
				if (!File.Exists(mLogFile))
					fs = File.Create(mLogFile);
				else
					fs = new FileStream(mLogFile, FileMode.Append, FileAccess.Write);

				sw = new StreamWriter(fs);

				sw.Write(DateTime.Now.ToString());
				sw.Write("    ");
				sw.Write(aMsg);
				sw.Write(sw.NewLine);
			}
			finally
			{  
				if (sw != null)
					sw.Close();

				if (fs != null)
					fs.Close();
			}  
		}
	}
}
