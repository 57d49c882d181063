/*
 * Copies the file named on the command line to the camera's ram drive, lists that drive, and reads
 * the copy back into a temporary file to print its size. It then prints DAC 0's record, starts BIT
 * and prints its 24 status words, and lists the video interfaces and the cameras of the first one.
 */
using System;
using System.IO;
using GALTARIA;
using PrinoTec;

// Joins ApacheSDK's parts to camera 0, as a caller of the library does.
if (args.Length < 1)
{
	Console.WriteLine("usage: dotnet run --project example -- <local file>");
	return;
}

ApacheSDK apache = new ApacheSDK();
apache.system.ID = 0;
ApacheSDK.FileSystem fs = new ApacheSDK.FileSystem();
fs.apache = apache;
fs.ID = 0;
ApacheSDK.Power power = new ApacheSDK.Power();
power.ID = 0;
ApacheSDK.Bit bit = new ApacheSDK.Bit();
bit.ID = 0;

string cameraFile = "ram\\" + Path.GetFileName(args[0]);
fs.SendFile(args[0], cameraFile, null, null);
Console.WriteLine("ram: " + string.Join(", ", fs.GetDirEntries("ram")));
string back = Path.GetTempFileName();
fs.RecvFile(cameraFile, back, null, null);
Console.WriteLine(cameraFile + " read back: " + new FileInfo(back).Length + " bytes");
File.Delete(back);

ApacheSDK.Power.DacVoltageData dac = power.DacVoltage;
// One read fills the whole record, so the getters on the next line return cached fields without
// native calls.
dac.CacheRead(0);
Console.WriteLine("DAC 0: " + dac.VoltageID + ", " + dac.Voltage + " (limits " + dac.MinLimit + " to " + dac.MaxLimit + ")");

uint[] words = new uint[24];
bit.StartBit();
bit.GetStatus(ref words);
Console.WriteLine("BIT status: " + string.Join(" ", words));

string name = null, iname = null;
for (int i = 0; Discovery.GetVideoIF(ref name, i) == BRARETIATypes.braretia_Error.braretia_Success; i++)
{
	Console.WriteLine("video interface: " + name);
	iname = iname ?? name.Split(',')[0];
}
for (int i = 0; Discovery.GetIFDevice(iname, ref name, i) == BRARETIATypes.braretia_Error.braretia_Success; i++)
	Console.WriteLine(iname + " camera: " + name);
