using System.IO;
using System.Text;
using Xunit;

// The stand-ins hold one global camera, so test classes must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALTARIA.Tests
{
	/// <summary>
	/// Joins ApacheSDK's parts to camera 0 as the library's caller does, and writes packs in the
	/// layout the pack code reads.
	/// </summary>
	static class Camera
	{
		public static ApacheSDK.FileSystem FileSystem()
		{
			ApacheSDK apache = new ApacheSDK();
			apache.system.ID = 0;
			ApacheSDK.FileSystem fs = new ApacheSDK.FileSystem();
			fs.apache = apache;
			fs.ID = 0;
			return fs;
		}

		public static string WritePack(string marker, params (string name, byte[] data)[] files)
		{
			string pack = Path.GetTempFileName();
			using (BinaryWriter w = new BinaryWriter(File.Create(pack)))
			{
				w.Write(Encoding.ASCII.GetBytes(marker));
				foreach ((string name, byte[] data) in files)
				{
					w.Write((byte)name.Length);
					w.Write(Encoding.ASCII.GetBytes(name));
					w.Write((uint)data.Length);
					w.Write(data);
				}
			}
			return pack;
		}

		public static byte[] Bytes(int count)
		{
			byte[] data = new byte[count];
			for (int i = 0; i < count; i++)
				data[i] = (byte)(i * 7 + 3);
			return data;
		}
	}
}
