/*
 * Checks that Bit's settings read back what was written, and that starting and aborting BIT change
 * status words 0 and 23, with Bit and BitStatus reading the same bytes.
 */
using Xunit;

namespace GALTARIA.Tests
{
	public class BitTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test starts from a Bit with ID 0.
		/// </summary>
		ApacheSDK.Bit bit = new ApacheSDK.Bit();

		public BitTests()
		{
			bit.ID = 0;
		}

		[Fact]
		public void Settings()
		{
			bit.Ping();
			bit.HotLinkBIST = ApacheSDK.Bit.HotlinkBistType.On;
			Assert.Equal(ApacheSDK.Bit.HotlinkBistType.On, bit.HotLinkBIST);
			bit.HotLinkInternExternMode = ApacheSDK.Bit.HotlinkInternExternType.External;
			Assert.Equal(ApacheSDK.Bit.HotlinkInternExternType.External, bit.HotLinkInternExternMode);
			bit.Index = 7;
			Assert.Equal(7, bit.Index);
		}

		[Fact]
		public void StartAndAbortShowInTheStatus()
		{
			uint[] words = new uint[24];
			byte[] bytes = new byte[96], statusBytes = new byte[96];

			bit.StartBit();
			bit.GetStatus(ref words);
			Assert.Equal(1u, words[0]);
			Assert.Equal(1u, words[23]);
			bit.GetStatus(ref bytes);
			bit.BitStatus.GetStatus(ref statusBytes);
			Assert.Equal(bytes, statusBytes);

			bit.AbortBit();
			bit.GetStatus(ref words);
			Assert.Equal(2u, words[0]);
			Assert.Equal(0u, words[23]);
			bit.BitStatus.GetStatus(ref statusBytes);
			Assert.Equal(2, statusBytes[0]);
		}
	}
}
