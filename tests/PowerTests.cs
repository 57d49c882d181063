/*
 * Tests Power settings with ID 0 and the per-DAC voltage records. Plain setters are expected to be
 * visible at once through a second Power instance. Fields set after CacheRead reach that instance
 * only after CacheWrite. Invalid names, indexes and cache targets throw ApplicationException.
 */
using System;
using Xunit;

namespace GALTARIA.Tests
{
	public class PowerTests
	{
		ApacheSDK.Power power = new ApacheSDK.Power();

		public PowerTests()
		{
			power.ID = 0;
		}

		/// <summary>
		/// Builds a separate Power with the same ID and the given DacIndex. Its DacVoltage
		/// therefore shows what is stored for that DAC, not state held in the test's own instance.
		/// </summary>
		static ApacheSDK.Power.DacVoltageData Board(ushort dac)
		{
			ApacheSDK.Power other = new ApacheSDK.Power();
			other.ID = 0;
			other.DacVoltage.DacIndex = dac;
			return other.DacVoltage;
		}

		[Fact]
		public void Settings()
		{
			power.Ping();
			power.VoltageSwitch = ApacheSDK.Power.PowerModeType.PowerOn;
			Assert.Equal(ApacheSDK.Power.PowerModeType.PowerOn, power.VoltageSwitch);
			power.VoltageSwitch = ApacheSDK.Power.PowerModeType.PowerOff;
			Assert.Equal(ApacheSDK.Power.PowerModeType.PowerOff, power.VoltageSwitch);
			power.TotalDACs = 8;
			Assert.Equal(8u, power.TotalDACs);
			power.AvailableDacsMap = 0x55;
			Assert.Equal(0x55u, power.AvailableDacsMap);
			power.DacIndex = 3;
			Assert.Equal(3, power.DacIndex);
		}

		[Fact]
		public void DacFieldsReadBackOneAtATime()
		{
			power.DacIndex = 2;
			// Each setter below is checked through Board, so every field is expected to be sent on
			// its own.
			ApacheSDK.Power.DacVoltageData dac = power.DacVoltage;
			dac.VoltageID = "VDETCOM";
			dac.MaxLimit = 5000;
			dac.MinLimit = -100;
			dac.ReadbackVoltage = 1190;
			dac.Voltage = 1200;
			dac.GainScaleFactor = 2;
			dac.OffsetScaleFactor = 3;
			dac.BiasOffset = -4;
			dac.NumBits = 12;
			dac.PowerOnSequence = 5;
			dac.PowerOffSequence = 6;

			ApacheSDK.Power.DacVoltageData board = Board(2);
			Assert.Equal("VDETCOM", board.VoltageID);
			Assert.Equal(new[] { 5000, -100, 1190, 1200, 2, 3, -4 }, new[] { board.MaxLimit, board.MinLimit, board.ReadbackVoltage, board.Voltage, board.GainScaleFactor, board.OffsetScaleFactor, board.BiasOffset });
			Assert.Equal(12, board.NumBits);
			Assert.Equal(5, board.PowerOnSequence);
			Assert.Equal(6, board.PowerOffSequence);
			// The description for DAC 2 is expected to equal the VoltageID just stored.
			Assert.Equal("VDETCOM", board.GetDacDescription(2));
		}

		[Fact]
		public void CachedFieldsAreSentByCacheWrite()
		{
			ApacheSDK.Power.DacVoltageData dac = power.DacVoltage;
			dac.CacheRead(5);
			dac.VoltageID = "VSKIM";
			dac.MaxLimit = 3300;
			dac.Voltage = 2500;
			// Before CacheWrite, the board still reports the name DAC5, so the cached setters have
			// sent nothing yet.
			Assert.Equal("DAC5", Board(5).VoltageID);
			dac.CacheWrite(5);

			ApacheSDK.Power.DacVoltageData board = Board(5);
			Assert.Equal("VSKIM", board.VoltageID);
			Assert.Equal(3300, board.MaxLimit);
			Assert.Equal(2500, board.Voltage);
		}

		[Fact]
		public void ErrorPaths()
		{
			power.DacIndex = 1;
			// A 33-character VoltageID must be rejected.
			Assert.Throws<ApplicationException>(() => power.DacVoltage.VoltageID = new string('v', 33));
			// Index 10 is rejected by each route: setting DacIndex, reading through a new
			// instance, and CacheWrite.
			Assert.Throws<ApplicationException>(() => power.DacIndex = 10);
			Assert.Throws<ApplicationException>(() => Board(10).MaxLimit);
			power.DacVoltage.CacheRead(1);
			Assert.Throws<ApplicationException>(() => power.DacVoltage.CacheWrite(10));
		}
	}
}
