/*
 * Entry point that runs MainForm on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;
using ValroLix.QPDatabaseSqlRunner.Dialogs;

namespace ValroLix.QPDatabaseSqlRunner
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
