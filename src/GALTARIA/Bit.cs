/*
 * Holds Bit's two hotlink setting enums, whose int values go to the native calls, and the records
 * whose id Bit.ID fills.
 */
namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public partial class Bit
		{
			public enum HotlinkBistType : int
			{
				Off,
				On
			}

			public enum HotlinkInternExternType : int
			{
				Internal,
				External
			}

			public class BitObjectData
			{
				public int id = -1;
			}

			public partial class BitStatusData
			{
				public int id = -1;
			}
		}
	}
}
