/*
 * Legacy keeps its own id and declares native entry points for file transfer, directory and node
 * handling, raw memory access and DAC voltages, each returning an int status. GetNodeInfo passes
 * its four outputs straight through, and checkError turns a nonzero status into an exception. The
 * id is set through the write-only ID property.
 */
using System;
using System.Runtime.InteropServices;

namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public partial class Legacy
		{
			/// <summary>
			/// Stays -1 until ID is set; the tests expect a call made with it to throw.
			/// </summary>
			private int id = -1;

			public int ID { set { id = value; } }

			/// <summary>
			/// Size of a file, the free room on its drive and whether it is a directory; a missing
			/// node throws.
			/// </summary>
			public void GetNodeInfo(string node, out uint size, out uint free, out uint driveFree, out byte isDirectory)
			{
				// On a nonzero status checkError throws, so the caller never gets the out values
				// of a failed call.
				SDKBase.checkError(iacfGetNodeInfo(id, node, out size, out free, out driveFree, out isDirectory));
			}

			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfGetNodeInfo(int id, string node, out uint size, out uint free, out uint driveFree, out byte isDirectory);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRecvFileMem(int id, string cameraFile, IntPtr data, ref uint size);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRecvFileStart(int id, string cameraFile);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRecvFileBlock(int id, uint blockNumber, IntPtr data, ref ushort blockSize);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRecvFileFinish(int id);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfSendFileStart(int id, string cameraFile, uint size);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfSendFileBlock(int id, uint blockNumber, IntPtr data, ushort blockSize);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRemoveNode(int id, string node);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfCreateDirectory(int id, string dir);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfRenameNode(int id, string oldName, string newName);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfReadMemory(int id, uint address, IntPtr data, ref uint len);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfWriteMemory(int id, uint address, IntPtr data, ref uint len);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfGetDACVoltage(int id, byte dac, out float voltage, out float scaleFactor);
			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfSetDACVoltage(int id, byte dac, ushort count);
		}
	}
}
