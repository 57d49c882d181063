/*
 * Runs FileSystem for camera 0 through drive handling, transfers and their progress, listings,
 * node operations, packs, parameters and error paths, checking each result against the camera's
 * answers. Each test gets its own FileSystem from Camera.FileSystem, and test classes run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GALTARIA.Tests
{
	public class FileSystemTests
	{
		/// <summary>
		/// Joined to an ApacheSDK whose system id is set, which the status checks and Recycle read.
		/// </summary>
		ApacheSDK.FileSystem fs = Camera.FileSystem();

		[Fact]
		public void Drives()
		{
			fs.Ping();
			Assert.Equal(new[] { "ram", "pgm", "nuc", "rsv" }, fs.GetDrives());
			fs.ActiveDrive = ApacheSDK.FileSystem.DriveType.Program;
			Assert.Equal(ApacheSDK.FileSystem.DriveType.Program, fs.ActiveDrive);
			fs.EraseDrive();
			uint wear = fs.DriveInfo.WearCount;
			Assert.Equal("pgm", fs.DriveInfo.Name);
			// Erasing leaves the whole drive free; the wear count is read before the format below.
			Assert.Equal(fs.DriveInfo.Size, fs.DriveInfo.FreeSpace);

			fs.SendFileText("pgm\\drive.txt", new string('x', 1000));
			// A 1000-byte file takes 1024 bytes off the free space.
			Assert.Equal(fs.DriveInfo.Size - 1024, fs.DriveInfo.FreeSpace);
			fs.FormatDrive();
			Assert.Equal(fs.DriveInfo.Size, fs.DriveInfo.FreeSpace);
			// Formatting frees the drive again and adds one to the wear count.
			Assert.Equal(wear + 1, fs.DriveInfo.WearCount);

			fs.MountDrive();
			// Mounting leaves the camera Busy for one status read; the next read is Idle.
			Assert.Equal(ApacheSDK.System.StatusCode.Busy, fs.apache.system.CurrentStatus.Code);
			Assert.Equal(ApacheSDK.System.StatusCode.Idle, fs.apache.system.CurrentStatus.Code);
			fs.UnmountDrive();
			Assert.Equal(ApacheSDK.System.StatusCode.Busy, fs.apache.system.CurrentStatus.Code);

			// Each of unmount and mount leaves the camera Busy for one poll, and each poll waits 500 ms.
			Stopwatch watch = Stopwatch.StartNew();
			fs.Recycle("ram");
			Assert.True(watch.ElapsedMilliseconds >= 900);
			// Recycle("ram") ends with the Memory drive active and the camera Idle.
			Assert.Equal(ApacheSDK.FileSystem.DriveType.Memory, fs.ActiveDrive);
			Assert.Equal(ApacheSDK.System.StatusCode.Idle, fs.apache.system.CurrentStatus.Code);
		}

		[Fact]
		public void SendAndReceiveGiveBackTheSameBytes()
		{
			byte[] data = Camera.Bytes(300);
			string local = Path.GetTempFileName(), back = Path.GetTempFileName();
			File.WriteAllBytes(local, data);
			List<double> sent = new List<double>(), received = new List<double>();

			fs.SendFile(local, "ram/transfer.bin", (p, v) => sent.Add(v), null);
			fs.RecvFile("ram/transfer.bin", back, (p, v) => received.Add(v), null);
			Assert.Equal(data, File.ReadAllBytes(back));
			// 300 bytes in 128-byte blocks are 128, 128 and 44, so each direction reports progress
			// three times and reception ends at 100 percent.
			Assert.Equal(3, sent.Count);
			Assert.Equal(3, received.Count);
			Assert.Equal(100.0, received[2], 6);

			// The stream overload with a count of 0 sends an empty file, and receiving it writes
			// nothing.
			using (FileStream empty = File.Create(local))
				fs.SendFile(empty, 0, "ram\\empty.bin", null, null);
			using (FileStream stream = File.Create(back))
			{
				fs.RecvFile("ram\\empty.bin", stream, null, null);
				Assert.Equal(0, stream.Length);
			}

			fs.SendFileText("ram\\text.txt", "hello camera");
			Assert.Equal("hello camera", fs.RecvFileText("ram\\text.txt"));
			// A missing file gives null text instead of throwing.
			Assert.Null(fs.RecvFileText("ram\\missing.txt"));
		}

		[Fact]
		public void GetDirEntriesListsFilesAndSubdirectories()
		{
			List<string> expected = new List<string>();
			fs.CreateDirectory("ram/list");
			fs.SendFileText("ram\\list\\file.txt", "x");
			expected.Add("file.txt");
			// Sixteen bytes a name: the listing spans two 128-byte blocks.
			for (int i = 10; i < 22; i++)
			{
				fs.CreateDirectory("ram\\list\\subdirectory_" + i);
				expected.Add("subdirectory_" + i);
			}
			fs.CreateDirectory("ram\\list\\subdirectory_10\\deeper");

			// The file and 12 subdirectories make 13 names, or 208 bytes; deeper sits one level
			// down and is not listed.
			string[] entries = fs.GetDirEntries("ram/list");
			// Sorted so that the check does not depend on the camera's order.
			Array.Sort(entries, StringComparer.Ordinal);
			Assert.Equal(expected, entries);
			// A trailing separator is accepted, and an empty directory gives an empty array.
			Assert.Empty(fs.GetDirEntries("ram\\list\\subdirectory_11\\"));
		}

		[Fact]
		public void Nodes()
		{
			fs.CreateDirectory("ram/nodes");
			fs.SendFileText("ram\\nodes\\a.txt", "hello");
			Assert.True(fs.FileExists("ram\\nodes\\a.txt"));
			// FileInfo is read right after FileExists and describes the file it found.
			Assert.Equal(5u, fs.FileInfo.Size);
			Assert.InRange(fs.FileInfo.ModifyTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
			Assert.InRange(fs.FileInfo.AccessTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
			// The active directory feeds DirectoryInfo here and DeleteDirectory below.
			fs.ActiveDirectory = "ram\\nodes\\";
			Assert.Equal(1u, fs.DirectoryInfo.NumFiles);
			Assert.Equal(5u, fs.DirectoryInfo.NumBytes);

			fs.RenameNode("ram/nodes/a.txt", "ram/nodes/b.txt");
			Assert.False(fs.FileExists("ram\\nodes\\a.txt"));
			// CopyFile, CopyDirectory and RenameDirectory take their paths from SourceName and
			// DestinationName, which are set beforehand.
			fs.SourceName = "ram\\nodes\\b.txt";
			fs.DestinationName = "ram\\nodes\\c.txt";
			Assert.Equal("ram\\nodes\\c.txt", fs.DestinationName);
			fs.CopyFile();
			Assert.Equal("hello", fs.RecvFileText("ram\\nodes\\c.txt"));

			fs.SourceName = "ram\\nodes";
			fs.DestinationName = "ram\\copy";
			fs.CopyDirectory();
			fs.SourceName = "ram\\copy";
			fs.DestinationName = "ram\\moved";
			fs.RenameDirectory();
			// Renaming moves the directory, so nothing stays under the old name.
			Assert.False(fs.FileExists("ram\\copy\\b.txt"));
			Assert.Equal("hello", fs.RecvFileText("ram\\moved\\c.txt"));
			fs.ActiveDirectory = "ram\\moved\\";
			fs.DeleteDirectory();
			Assert.False(fs.FileExists("ram\\moved\\c.txt"));

			fs.RemoveNode("ram/nodes/b.txt");
			Assert.False(fs.FileExists("ram\\nodes\\b.txt"));
			Assert.True(fs.FileExists("ram\\nodes\\c.txt"));
		}

		[Fact]
		public void UploadPackRestoresWhatDownloadPackSaved()
		{
			byte[] big = Camera.Bytes(300), small = Camera.Bytes(5);
			string local = Path.GetTempFileName(), pack = Path.GetTempFileName();
			fs.CreateDirectory("ram/pack");
			File.WriteAllBytes(local, big);
			fs.SendFile(local, "ram\\pack\\big.bin", null, null);
			File.WriteAllBytes(local, small);
			fs.SendFile(local, "ram\\pack\\small.bin", null, null);
			List<double> progress = new List<double>();

			// DownloadPack saves the listed camera files into one local pack; after they are
			// removed, UploadPack writes them back to the same paths.
			fs.DownloadPack(pack, new[] { "ram/pack/big.bin", "ram/pack/small.bin" }, (p, v) => progress.Add(v), null);
			Assert.NotEmpty(progress);
			fs.RemoveNode("ram\\pack\\big.bin");
			fs.RemoveNode("ram\\pack\\small.bin");
			fs.UploadPack(pack, null, null);

			fs.RecvFile("ram\\pack\\big.bin", local, null, null);
			Assert.Equal(big, File.ReadAllBytes(local));
			fs.RecvFile("ram\\pack\\small.bin", local, null, null);
			Assert.Equal(small, File.ReadAllBytes(local));
		}

		[Fact]
		public void Parameters()
		{
			// The block size matches the 128-byte blocks that the transfer counts above rely on.
			Assert.Equal(128, fs.MaxBlockSize);
			fs.PwrBrdSWFilename = "nuc\\power.bin";
			Assert.Equal("nuc\\power.bin", fs.PwrBrdSWFilename);
			// Updating throws while the named file is absent and succeeds once it exists.
			Assert.Throws<ApplicationException>(() => fs.UpdatePowerBrdSoftware());
			fs.SendFileText("nuc\\power.bin", "firmware");
			fs.UpdatePowerBrdSoftware();
		}

		[Fact]
		public void ErrorPaths()
		{
			Assert.Throws<ApplicationException>(() => fs.Recycle("usb"));
			Assert.Throws<ApplicationException>(() => fs.GetDirEntries("ram\\no_such_dir"));
			Assert.Throws<ApplicationException>(() => fs.RecvFile("ram\\no_such.bin", Path.GetTempFileName(), null, null));
			fs.CreateDirectory("ram\\errors");
			Assert.Throws<ApplicationException>(() => fs.CreateDirectory("ram\\errors"));
			Assert.Throws<ApplicationException>(() => fs.CreateDirectory("ram\\no_parent\\child"));
			fs.SourceName = "ram\\errors\\no_such.txt";
			fs.DestinationName = "ram\\errors\\copy.txt";
			Assert.Throws<ApplicationException>(() => fs.CopyFile());
			// A pack that does not start with the expected marker fails with this message.
			Assert.Equal("Not a pack file.", Assert.Throws<ApplicationException>(() => fs.UploadPack(Camera.WritePack("JUNK"), null, null)).Message);
		}

		[Fact]
		public void APartWhoseIdWasNeverSetThrows()
		{
			// Every part's id is -1 until set, and a call made with it throws.
			Assert.Throws<ApplicationException>(() => new ApacheSDK.FileSystem().Ping());
			Assert.Throws<ApplicationException>(() => new ApacheSDK.Legacy().CreateDirectory("ram\\unset"));
			Assert.Throws<ApplicationException>(() => new ApacheSDK.Power().Ping());
			Assert.Throws<ApplicationException>(() => new ApacheSDK.Bit().Ping());
			Assert.Throws<ApplicationException>(() => new ApacheSDK().system.CurrentStatus);
		}
	}
}
