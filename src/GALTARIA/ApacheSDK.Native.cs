/*
 * Declares the GALTARIA.dll entry points for the power board and for built-in test, all StdCall
 * with ANSI strings. Each takes the part's id first and returns an int status, which the Power,
 * DacVoltageData and Bit wrappers pass to SDKBase.checkError so that any nonzero code throws. Get
 * calls hand values back through out parameters, and Set calls take them by value.
 */
using System;
using System.Runtime.InteropServices;

namespace GALTARIA
{
	/// <summary>
	/// The power board and built-in test calls, shared by Power, its DAC record and Bit.
	/// </summary>
	public partial class ApacheSDK
	{
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfPingPWR(int id);
		/// <summary>
		/// powerMode is 0 or 1 here; Power.VoltageSwitch casts it to and from PowerModeType.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetPWRFpaPowerSwitch(int id, out int powerMode);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetPWRFpaPowerSwitch(int id, int powerMode);
		/// <summary>
		/// Backs Power.TotalDACs; the count is read and written unchanged.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetPWRMaxVoltageDacs(int id, out uint dacs);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetPWRMaxVoltageDacs(int id, uint dacs);
		/// <summary>
		/// Backs Power.AvailableDacsMap, a uint that is read and written as given.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetPWRAvailPwrMap(int id, out uint dacsMap);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetPWRAvailPwrMap(int id, uint dacsMap);
		// dacIndex carries the wanted DAC in and the answered DAC out.
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetPWRDac(int id, out ushort dacIndex, IntPtr voltageId, out int maxLimit, out int minLimit, out int readBackVoltage, out int actualVoltage, out int gainSF, out int offsetSF, out int biasOffset, out ushort numBits, out byte powerOnSeq, out byte powerOffSeq, out uint biasDelay, out int readBackSF);
		/// <summary>
		/// voltageId points to a 32-byte ASCII buffer that the caller keeps pinned for the call;
		/// the other fields go by value in the order iacfGetPWRDac returns them.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetPWRDac(int id, ushort dacIndex, IntPtr voltageId, int maxLimit, int minLimit, int readBackVoltage, int actualVoltage, int gainSF, int offsetSF, int biasOffset, ushort numBits, byte powerOnSeq, byte powerOffSeq, uint biasDelay, int readBackSF);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetPWRConfigDac(int id, out uint dacIndex);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetPWRConfigDac(int id, ushort dacIndex);

		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfPingBIT(int id);
		/// <summary>
		/// The hotlink settings travel as ints and are cast to and from Bit's enums.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetBITHotLinkBist(int id, out int hotLinkBist);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetBITHotLinkBist(int id, int hotLinkBist);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetBITHotLinkMode(int id, out int hotLinkMode);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetBITHotLinkMode(int id, int hotLinkMode);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetBITIndex(int id, out byte index);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfSetBITIndex(int id, byte index);
		/// <summary>
		/// status must point to a pinned buffer that the native side fills; Bit's uint[] overload
		/// passes 96 bytes.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfGetBITStatus(int id, IntPtr status);
		/// <summary>
		/// Initiate and abort take only the id; their effect shows in the words that
		/// iacfGetBITStatus returns.
		/// </summary>
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfBitCmdInitiate(int id);
		[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
		static extern int iacfBitCmdAbort(int id);
	}
}
