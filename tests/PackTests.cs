/*
 * Checks pack listing: both listing methods return entries in write order, and a file written with
 * another marker is rejected with the same message.
 */
using System;
using Xunit;

namespace GALTARIA.Tests
{
	public class PackTests
	{
		[Fact]
		public void PackContentsListNamesAndSizesInOrder()
		{
			// The empty middle entry checks that a zero-length entry keeps its size of 0 and does
			// not shift the entries after it.
			string pack = Camera.WritePack("PACK", ("ram\\a.bin", Camera.Bytes(300)), ("pgm\\empty.txt", new byte[0]), ("nuc\\b.bin", Camera.Bytes(5)));
			ApacheSDK.Legacy legacy = new ApacheSDK.Legacy();

			Assert.Equal(new[] { "ram\\a.bin", "pgm\\empty.txt", "nuc\\b.bin" }, legacy.PackContents(pack));
			ApacheSDK.Legacy.PackEntry[] entries = legacy.PackContentsEx(pack);
			Assert.Equal(new[] { "ram\\a.bin", "pgm\\empty.txt", "nuc\\b.bin" }, Array.ConvertAll(entries, e => e.name));
			Assert.Equal(new uint[] { 300, 0, 5 }, Array.ConvertAll(entries, e => e.size));
		}

		[Fact]
		public void AnotherMarkerIsNotAPack()
		{
			string pack = Camera.WritePack("JUNK", ("ram\\a.bin", Camera.Bytes(3)));
			ApacheSDK.Legacy legacy = new ApacheSDK.Legacy();

			Assert.Equal("Not a pack file.", Assert.Throws<ApplicationException>(() => legacy.PackContents(pack)).Message);
			Assert.Equal("Not a pack file.", Assert.Throws<ApplicationException>(() => legacy.PackContentsEx(pack)).Message);
		}
	}
}
