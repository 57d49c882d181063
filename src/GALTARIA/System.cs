/*
 * System reads one camera's status: each CurrentStatus read makes one native call and wraps the
 * int code in a Status, and a nonzero result throws. Its id is -1 until the write-only ID is set.
 */
using System;
using System.Runtime.InteropServices;

namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public delegate void CopyProgress(object param, double progress);

		/// <summary>
		/// There is one per ApacheSDK, and callers set its ID, as the example and the tests do.
		/// </summary>
		public System system = new System();

		/// <summary>
		/// The camera's status, as FileSystem.Recycle polls it after unmounting and mounting.
		/// </summary>
		public class System
		{
			private int id = -1;

			public int ID { set { id = value; } }

			public enum StatusCode : int
			{
				Idle,
				Busy
			}

			public struct Status
			{
				public StatusCode Code;
			}

			[DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
			static extern int iacfGetSystemStatus(int id, out int status);

			public Status CurrentStatus
			{
				get
				{
					int code;
					SDKBase.checkError(iacfGetSystemStatus(id, out code));
					Status status = new Status();
					status.Code = (StatusCode)code;
					return status;
				}
			}
		}
	}
}
