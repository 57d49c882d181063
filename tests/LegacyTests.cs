/*
 * Exercises the Legacy API with ID 0: moving files to and from the device as packs and as single
 * files, renaming, inspecting and removing nodes, raw memory writes and read-backs, and read-back
 * of the two voltage properties. xUnit builds a new instance for each test, so the constructor
 * sets ID before every test.
 */
using System;
using System.IO;
using Xunit;

namespace GALTARIA.Tests
{
	public class LegacyTests
	{
		ApacheSDK.Legacy legacy = new ApacheSDK.Legacy();

		public LegacyTests()
		{
			legacy.ID = 0;
		}

		[Fact]
		public void Files()
		{
			byte[] big = Camera.Bytes(300), small = Camera.Bytes(5);
			// The pack holds backslash paths, while later calls mix forward and backward slashes,
			// so the test expects both separators to name the same node.
			string pack = Camera.WritePack("PACK", ("ram\\legacy\\big.bin", big), ("ram\\legacy\\small.bin", small));
			string local = Path.GetTempFileName(), saved = Path.GetTempFileName();
			legacy.CreateDirectory("ram/legacy");

			legacy.UploadPack(pack, (p, v) => { }, null);
			legacy.RecvFile("ram/legacy/big.bin", local);
			Assert.Equal(big, File.ReadAllBytes(local));

			// Asking for the same two names in the same order is expected to give a pack
			// byte-identical to the uploaded one.
			legacy.DownloadPack(saved, new[] { "ram/legacy/big.bin", "ram/legacy/small.bin" }, (p, v) => { }, null);
			ApacheSDK.Legacy.PackEntry[] entries = legacy.PackContentsEx(saved);
			Assert.Equal(new[] { "ram\\legacy\\big.bin", "ram\\legacy\\small.bin" }, Array.ConvertAll(entries, e => e.name));
			Assert.Equal(new uint[] { 300, 5 }, Array.ConvertAll(entries, e => e.size));
			Assert.Equal(File.ReadAllBytes(pack), File.ReadAllBytes(saved));

			uint size, free, driveFree;
			byte isDirectory;
			legacy.RenameNode("ram/legacy/small.bin", "ram/legacy/renamed.bin");
			legacy.GetNodeInfo("ram\\legacy\\renamed.bin", out size, out free, out driveFree, out isDirectory);
			Assert.Equal(5u, size);
			Assert.Equal(0, isDirectory);
			legacy.GetNodeInfo("ram\\legacy", out size, out free, out driveFree, out isDirectory);
			Assert.Equal(1, isDirectory);
			legacy.RemoveNode("ram/legacy/renamed.bin");
			// After removal, fetching the node alone or through a pack must both throw.
			Assert.Throws<ApplicationException>(() => legacy.RecvFile("ram\\legacy\\renamed.bin", local));
			Assert.Throws<ApplicationException>(() => legacy.DownloadPack(saved, new[] { "ram\\legacy\\renamed.bin" }, (p, v) => { }, null));
		}

		[Fact]
		public void Memory()
		{
			byte[] bytes = { 1, 2, 3, 250 }, readBytes = new byte[4];
			uint len = 4;
			// len passes the element count in and back out; for the uint[] overload it counts
			// words, so 2 is expected after the write.
			legacy.WriteMemory(0x100, ref bytes, ref len);
			legacy.ReadMemory(0x100, ref readBytes, ref len);
			Assert.Equal(bytes, readBytes);

			uint[] words = { 0xDEADBEEF, 7 }, readWords = new uint[2];
			len = 2;
			legacy.WriteMemory(0x200, ref words, ref len);
			Assert.Equal(2u, len);
			legacy.ReadMemory(0x200, ref readWords, ref len);
			Assert.Equal(words, readWords);

			len = 4;
			// A 4-byte access starting at 4094 is expected to throw, while the ones at 0x100 and
			// 0x200 succeed.
			Assert.Throws<ApplicationException>(() => legacy.ReadMemory(4094, ref readBytes, ref len));
			Assert.Throws<ApplicationException>(() => legacy.WriteMemory(4094, ref bytes, ref len));
		}

		[Fact]
		public void DetComAndSkimVoltageReadBack()
		{
			// The DACs count in steps of 5/4096 V.
			legacy.DetCom = 1.5f;
			legacy.SkimVoltage = 2.25f;
			// One step is 5/4096 ≈ 0.00122 V, so a tolerance of 0.0013 allows one step of
			// rounding.
			Assert.Equal(1.5, legacy.DetCom, 0.0013);
			Assert.Equal(2.25, legacy.SkimVoltage, 0.0013);
		}
	}
}
