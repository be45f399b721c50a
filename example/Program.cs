using System;
using Microsoft.Win32;

namespace APConsole.Example
{
	public static class Program
	{
		// Usage: Example.exe <trial days>
		public static void Main(string[] args)
		{
			// The host's part: these keys exist on every Windows, and CreateSubKey leaves an existing key as it is.
			Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Setup").Close();
			Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\DirectX").Close();
			Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer").Close();

			ClsCheckExp check = new ClsCheckExp();
			check.SetTrialDays = Convert.ToUInt32(args[0]);
			if (check.IsExpired())
			{
				Console.WriteLine("The trial has expired.");
			}
			else
			{
				Console.WriteLine("The trial ends on " + check.GetExpDate() + ".");
			}
		}
	}
}
