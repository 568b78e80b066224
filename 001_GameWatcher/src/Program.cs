/*
 * The entry point reads an optional Delay:seconds argument, builds fixed Windows paths for the
 * game folder and the restore script, and runs the watchdog form until it exits.
 */
using System;
using System.Windows.Forms;

namespace GameWatcher
{
	internal static class Program  
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			// Read the parameters
			string [] sArguments = Environment.GetCommandLineArgs();
			int iDelay = 120;	// This is a default value but it is overwriden if a delay is specified in the parameters.
			foreach(string sArgument in sArguments)
			{
				// Delay:45 gives 45. Delay:abc gives 120 again because a failed TryParse sets
				// iDelay to 0. The last matching argument wins.
				if (sArgument.StartsWith("Delay"))
				{
					string[] aSwitch = sArgument.Split(':');
					if (aSwitch.Length >= 2)
					{
						if (!int.TryParse(aSwitch[1], out iDelay))
						{
							iDelay = 120;
						}
					}
				}
			}
			
			string sGame, sProjectName, sRun, sPath, sRoot, sSep, sGameWatcherPath;

			sGame = "Game";
			sProjectName = "Rampage";

			sRun = "";
			sPath = "";
			sSep = "";
			sRoot = "";
			   
			sSep = @"\";
			sRun = @".bat"; 

			sRoot = "C:";
			sGameWatcherPath = sRoot + sSep + "GameWatcher";

			// This builds C:\GameWatcher\GameRestore.bat.
			sRun = sGameWatcherPath + sSep + "GameRestore" + sRun;
			
			sPath = sRoot + sSep + sProjectName;			
			
			Application.Run(new AA(sRoot, sRun, sGame, sProjectName, sPath, sGameWatcherPath, false, iDelay));
		}
	}
}
