using System;
using System.Windows.Forms;

namespace Prinera.RecordingProcess
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			// Runs until ServerForm closes, which happens when the parent process exits.
			System.Windows.Forms.Application.Run(new ServerForm());
		}
	}
}
