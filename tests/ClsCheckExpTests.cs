/*
 * Tests the trial check in ClsCheckExp, which keeps its expiry in three registry values under
 * three keys, with every test starting from an empty set of values. The first check to run stores
 * the expiry, which later checks keep even when given other trial days; RemoveExpDate deletes all
 * three values. When the stored numbers differ, the smallest one decides the date and is written
 * back to all three values. Dates are compared and returned as dd/MM/yyyy text.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share one registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace APConsole.Tests
{
	public class ClsCheckExpTests
	{
		static readonly string[] Keys = { @"Software\Microsoft\Windows\CurrentVersion\Setup", @"Software\Microsoft\DirectX", @"Software\Microsoft\Windows\CurrentVersion\Explorer" };
		static readonly string[] Names = { "UninstallShield", "NewDirectX", "ShowIconic" };

		/// <summary>
		/// Pointing MONO_REGISTRY_PATH at a new temp folder gives each run an empty registry on
		/// Mono. Creating the keys makes the OpenSubKey call in Key return a key, not null.
		/// </summary>
		static ClsCheckExpTests()
		{
			// Mono's registry lives in this folder; the three keys exist on every Windows.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
			foreach (string key in Keys)
			{
				Registry.LocalMachine.CreateSubKey(key).Close();
			}
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with no stored values.
		/// </summary>
		public ClsCheckExpTests()
		{
			Clear();
		}

		static void Clear()
		{
			for (int i = 0; i < 3; i++)
			{
				// Passing false means a value that is already absent raises no error.
				Key(i).DeleteValue(Names[i], false);
			}
		}

		static RegistryKey Key(int i)
		{
			return Registry.LocalMachine.OpenSubKey(Keys[i], true);
		}

		static string InDays(int days)
		{
			// The invariant culture keeps '/' as the separator. For example, on 30/12/2026,
			// InDays(3) gives "02/01/2027".
			return DateTime.Today.AddDays(days).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		}

		[Fact]
		public void ComparesDates()
		{
			Assert.True(ClsCheckExp.IsDateBiggerDDMMYYYY("01/01/2027", "31/12/2026"));
			Assert.True(ClsCheckExp.IsDateBiggerDDMMYYYY("01/02/2026", "31/01/2026"));
			Assert.True(ClsCheckExp.IsDateBiggerDDMMYYYY("02/01/2026", "01/01/2026"));
			Assert.False(ClsCheckExp.IsDateBiggerDDMMYYYY("01/01/2026", "01/01/2026"));
			Assert.False(ClsCheckExp.IsDateBiggerDDMMYYYY("31/12/2025", "01/01/2026"));
			Assert.ThrowsAny<Exception>(() => ClsCheckExp.IsDateBiggerDDMMYYYY("2026-01-01", "01/01/2026"));
			Assert.ThrowsAny<Exception>(() => ClsCheckExp.IsDateBiggerDDMMYYYY("01/01/2026", "a/b/c"));
		}

		[Fact]
		public void StartsTrial()
		{
			ClsCheckExp check = new ClsCheckExp { SetTrialDays = 30 };
			Assert.False(check.IsExpired());
			Assert.Equal(InDays(30), check.GetExpDate());
		}

		[Fact]
		public void StaysExpired()
		{
			Assert.True(new ClsCheckExp { SetTrialDays = 0 }.IsExpired());
			// The date stored by the first check stays in force, so thirty new trial days do not
			// restart the trial.
			Assert.True(new ClsCheckExp { SetTrialDays = 30 }.IsExpired());
		}

		[Fact]
		public void RemovesDate()
		{
			Assert.True(new ClsCheckExp { SetTrialDays = 0 }.IsExpired());
			new ClsCheckExp().RemoveExpDate();
			for (int i = 0; i < 3; i++)
			{
				Assert.Null(Key(i).GetValue(Names[i]));
			}
			ClsCheckExp check = new ClsCheckExp { SetTrialDays = 30 };
			Assert.False(check.IsExpired());
			Assert.Equal(InDays(30), check.GetExpDate());
		}

		[Fact]
		public void SmallestValueWinsAndIsRestored()
		{
			new ClsCheckExp { SetTrialDays = 10 }.GetExpDate();
			string stored = (string)Key(1).GetValue(Names[1]);
			// Key 0 now holds a number 30 higher and key 2 holds nothing. A 50-day check must
			// still give the 10-day date and restore the stored number in all three values.
			Key(0).SetValue(Names[0], (Convert.ToUInt32(stored) + 30).ToString());
			Key(2).DeleteValue(Names[2]);
			Assert.Equal(InDays(10), new ClsCheckExp { SetTrialDays = 50 }.GetExpDate());
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(stored, Key(i).GetValue(Names[i]));
			}
		}

		[Fact]
		public void GivesDateAtYearEndAndLeapDay()
		{
			DateTime today = DateTime.Today;
			int leap = today.Year;
			// This finds the first leap year whose 29 February is still to come.
			while (!DateTime.IsLeapYear(leap) || new DateTime(leap, 2, 29) < today)
			{
				leap++;
			}
			foreach (DateTime day in new[] { new DateTime(today.Year, 12, 31), new DateTime(today.Year + 1, 1, 1), new DateTime(leap, 2, 29), new DateTime(leap, 3, 1) })
			{
				// Clearing first keeps the date stored by the previous pass from deciding this
				// one.
				Clear();
				int days = (day - today).Days;
				Assert.Equal(InDays(days), new ClsCheckExp { SetTrialDays = (uint)days }.GetExpDate());
			}
		}
	}
}
