/*
 * Tracks a trial period as a day count stored in three registry values under HKLM
 * (UninstallShield, NewDirectX, ShowIconic), which all hold the same number. GetExpDateInNum reads
 * the three, takes the smallest nonzero one, and writes it back to all three. When none is set, it
 * seeds them with today plus TrialDays. IsExpired and GetExpDate build on that read, so TrialDays
 * must be set before the first read seeds the registry. Dates convert to and from a day number
 * counted from year 0, where every fourth year is a leap year.
 */
using System;
using Microsoft.Win32;

namespace APConsole
{
	public class ClsCheckExp
	{
		/// <summary>
		/// Splits both strings on '/' and compares year, then month, then day. It returns true only
		/// when strNow is strictly later, so equal dates give false. For example, "05/03/2024"
		/// against "04/03/2024" gives true.
		/// </summary>
		public static bool IsDateBiggerDDMMYYYY(string strNow, string strCompare)
		{
			int[] now = new int[3];
			int[] compare = new int[3];
			string[] nowParts = strNow.Split(new char[]{'/'});
			string[] compareParts = strCompare.Split(new char[]{'/'});
			now[0] = Convert.ToInt32(nowParts[0]);
			now[1] = Convert.ToInt32(nowParts[1]);
			now[2] = Convert.ToInt32(nowParts[2]);
			compare[0] = Convert.ToInt32(compareParts[0]);
			compare[1] = Convert.ToInt32(compareParts[1]);
			compare[2] = Convert.ToInt32(compareParts[2]);
			if (now[2] > compare[2])
			{
				return true;
			}
			if (now[2] < compare[2])
			{
				return false;
			}
			if (now[1] > compare[1])
			{
				return true;
			}
			if (now[1] < compare[1])
			{
				return false;
			}
			return now[0] > compare[0];
		}

		/// <summary>
		/// With the default of 0, a first read seeds an expiry date of today, which IsExpired
		/// already treats as expired.
		/// </summary>
		public uint SetTrialDays
		{
			set
			{
				this.TrialDays = value;
			}
			get
			{
				return this.TrialDays;
			}
		}

		public bool IsExpired()
		{
			// The trial counts as expired on the stored day itself, because the comparison is <=
			// rather than <.
			bool flag = (GetExpDateInNum() <= (uint)GetNumberByDate(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day));
			if (flag)
			{
				RegistryKey registryKey = Registry.LocalMachine;
				RegistryKey registryKey2 = Registry.LocalMachine;
				RegistryKey registryKey3 = Registry.LocalMachine;
				registryKey = registryKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Setup", true);
				registryKey2 = registryKey2.OpenSubKey(@"Software\Microsoft\DirectX", true);
				registryKey3 = registryKey3.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer", true);
				// On expiry, each of the three values is overwritten with 1.
				registryKey.SetValue("UninstallShield", 1u);
				registryKey2.SetValue("NewDirectX", 1u);
				registryKey3.SetValue("ShowIconic", 1u);
			}
			return flag;
		}

		public string GetExpDate()
		{
			return GetDateByNumber((int)GetExpDateInNum());
		}

		public void RemoveExpDate()
		{
			RegistryKey registryKey = Registry.LocalMachine;
			registryKey = registryKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Setup", true);
			registryKey.DeleteValue("UninstallShield", false);
			RegistryKey registryKey2 = Registry.LocalMachine;
			registryKey2 = registryKey2.OpenSubKey(@"Software\Microsoft\DirectX", true);
			registryKey2.DeleteValue("NewDirectX", false);
			RegistryKey registryKey3 = Registry.LocalMachine;
			registryKey3 = registryKey3.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer", true);
			registryKey3.DeleteValue("ShowIconic", false);
		}

		/// <summary>
		/// Each read has its own try block, so a key or value that fails to read leaves only that
		/// number at 0.
		/// </summary>
		private uint GetExpDateInNum()
		{
			uint num = 0u;
			uint num2 = 0u;
			uint num3 = 0u;
			RegistryKey registryKey = Registry.LocalMachine;
			RegistryKey registryKey2 = Registry.LocalMachine;
			RegistryKey registryKey3 = Registry.LocalMachine;
			try
			{
				registryKey = registryKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Setup", true);
				num = Convert.ToUInt32((string)registryKey.GetValue("UninstallShield", "0"));
			}
			catch
			{
			}
			try
			{
				registryKey2 = registryKey2.OpenSubKey(@"Software\Microsoft\DirectX", true);
				num2 = Convert.ToUInt32((string)registryKey2.GetValue("NewDirectX", "0"));
			}
			catch
			{
			}
			try
			{
				registryKey3 = registryKey3.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer", true);
				num3 = Convert.ToUInt32((string)registryKey3.GetValue("ShowIconic", "0"));
			}
			catch
			{
			}
			// The first three checks take any nonzero value as a starting point, and the next
			// three lower it to the smallest nonzero one. For example, readings of 0, 740000 and
			// 739990 give 739990.
			uint num4 = 0u;
			if (num != 0u)
			{
				num4 = num;
			}
			if (num4 == 0u && num2 != 0u)
			{
				num4 = num2;
			}
			if (num4 == 0u && num3 != 0u)
			{
				num4 = num3;
			}
			if (num != 0u && num < num4)
			{
				num4 = num;
			}
			if (num2 != 0u && num2 < num4)
			{
				num4 = num2;
			}
			if (num3 != 0u && num3 < num4)
			{
				num4 = num3;
			}
			// Both branches write the chosen number to all three values, so values that disagreed
			// are brought back in line.
			if (num4 == 0u)
			{
				uint num5 = (uint)GetNumberByDate(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
				num5 += this.TrialDays;
				registryKey.SetValue("UninstallShield", num5);
				registryKey2.SetValue("NewDirectX", num5);
				registryKey3.SetValue("ShowIconic", num5);
				num4 = num5;
			}
			else
			{
				registryKey.SetValue("UninstallShield", num4);
				registryKey2.SetValue("NewDirectX", num4);
				registryKey3.SetValue("ShowIconic", num4);
			}
			registryKey.Close();
			registryKey2.Close();
			registryKey3.Close();
			return num4;
		}

		/// <summary>
		/// Reverses GetNumberByDate by subtracting whole years and then months while the remainder
		/// is larger. For example, 61 gives year 0, then 61-31=30, which is more than 29, leaving 1
		/// in March, so the result is "01/03/0". Day and month are padded to two digits, but the
		/// year is not padded.
		/// </summary>
		private string GetDateByNumber(int IntDate)
		{
			int year = 0;
			while (IntDate > ((year % 4 == 0) ? 366 : 365))
			{
				IntDate -= ((year % 4 == 0) ? 366 : 365);
				year++;
			}
			int[] daysInMonth = new int[]{31, 0, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
			daysInMonth[1] = ((year % 4 == 0) ? 29 : 28);
			int month;
			for (month = 0; month < 12; month++)
			{
				if (IntDate <= daysInMonth[month])
				{
					break;
				}
				IntDate -= daysInMonth[month];
			}
			month++;
			return this.GetAdditionalCharInFront(IntDate.ToString(), 2) + "/" + this.GetAdditionalCharInFront(month.ToString(), 2) + "/" + year;
		}

		/// <summary>
		/// Adds the lengths of years 0 through IntYear-1, then the months before IntMonth, then the
		/// day. For example, year 0, month 3, day 1 gives 31+29+1=61.
		/// </summary>
		private int GetNumberByDate(int IntYear, int IntMonth, int IntDay)
		{
			int num = 0;
			int i;
			for (i = 0; i < IntYear; i++)
			{
				num += ((i % 4 == 0) ? 366 : 365);
			}
			int[] array = new int[]{31, 0, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
			array[1] = ((IntYear % 4 == 0) ? 29 : 28);
			int[] array2 = array;
			for (i = 0; i < IntMonth - 1; i++)
			{
				num += array2[i];
			}
			return num + IntDay;
		}

		private string GetAdditionalCharInFront(string StrDay, int IntSize)
		{
			// The padding loop measures the trimmed length, so spaces do not count toward IntSize.
			// For example, "5" becomes "05".
			while (StrDay.Trim().Length < IntSize)
			{
				StrDay = "0" + StrDay;
			}
			return StrDay;
		}

		private uint TrialDays = 0u;
	}
}
