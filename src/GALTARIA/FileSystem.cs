/*
 * Wraps the native IFS entry points of GALTARIA.dll for one device selected by id: drive,
 * directory and file commands, string properties such as the active directory and file, drive-name
 * listing, and the prolog, data-block and epilog calls of file and directory-list transfers. Every
 * native call gets the id stored through ID. Strings cross the boundary as pinned, zero-filled
 * byte buffers (512 bytes for the name properties, 256 for drive and transfer names) and come back
 * as ASCII cut at the first zero byte. Public members hand each native status to
 * SDKBase.checkError, while the internal transfer methods return the raw status to their caller.
 * Command methods pass nothing but id; Recycle shows the order it uses with them: set ActiveDrive,
 * issue a command, then poll the system status until it reports Idle.
 */
#region Using directives

using System;
using System.Text;
using System.Runtime.InteropServices;

#endregion

namespace GALTARIA
{
    public partial class ApacheSDK
    {
		public partial class FileSystem
        {
            /// <summary>
            /// Owning SDK object; in this class only Recycle reads it, to poll
            /// apache.system.CurrentStatus, so it has to be assigned before Recycle is called.
            /// </summary>
            public ApacheSDK apache;

// Defines
            const uint fenmefenIFSBlockSize = 128; // (102*fenmefenIFSBlockSize=13056 > 13000 by 56bytes and it fits in a fenmefenIFSMTU packet)

            // add as necessary
            const int SendToCamera = 0;
            const int RecvFromCamera = 1;

// .NET Extern declarations
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            // a ping
            static extern int fenmefenPingIFS(int id);

            /// <summary>
            /// Like the ping above, every import here returns an int status and takes id first;
            /// each IntPtr parameter is the address of a byte buffer the managed caller pins, which
            /// the native side fills for Get calls and reads for Set calls.
            /// </summary>
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            // Get the Active drive type
            static extern int fenmefenGetIFSActiveDrive(int id, out int ActiveDrive);

            // Set the Active drive type
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSActiveDrive(int id, int ActiveDrive);

            // Get the  Active directory
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSActiveDirectory(int id, IntPtr ActiveDirectory);

            //  Set the Active directory
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSActiveDirectory(int id, IntPtr ActiveDirectory);

            // Get the Active file
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSActiveFile(int id, IntPtr ActiveFile);

            // Set the Active file
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSActiveFile(int id, IntPtr ActiveFile);

            // Get the Source name
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSSourceName(int id, IntPtr SourceName);

            // Set the Source name
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSSourceName(int id, IntPtr SourceName);

            // Get the Destination name
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDestinationName(int id, IntPtr DestinationName);

            // Set the Destination name
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDestinationName(int id, IntPtr DestinationName);

            // Get the Drive names
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDriveNames(int id, IntPtr ramDrive, IntPtr programDrive, IntPtr dataDrive, IntPtr reservedDrive);

            #region File XFer Declarations

            // Get transfer file prolog
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSFileHostTransferProlog(int id, out uint fileSizeInBytes, out uint maxBlockSizeToSend, out uint numTransferBlocks, out int xmitRcvFlag, IntPtr fileFullName);
            // Set transfer file prolog
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSFileHostTransferProlog(int id, uint fileSizeInBytes, uint maxBlockSizeToSend, uint numTransferBlocks, int xmitRcvFlag, IntPtr fileFullName);
            // File transfer data block
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSFileHostTransferDataBlock(int id, out uint blockSize, out uint blockNumber, IntPtr dataBlock);
            // File transfer data block
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSFileHostTransferDataBlock(int id, uint blockSize, uint blockNumber, IntPtr dataBlock);
            //Get file transfer epilog.
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSFileHostTransferEpilog(int id, out uint totalBytesTransfered, out uint totalBlocksTransfered);
            //Set file transfer epilog.
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSFileHostTransferEpilog(int id, uint totalBytesTransfered, uint totalBlocksTransfered);

            #endregion
            #region Directory XFer Declarations

            // Get the Get directory file list prolog
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDirListHostTransferProlog(int id, out uint requestedBlockSize, out uint numTransferBlocks, IntPtr directoryFullName);
            // Get the Set directory file list prolog
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDirListHostTransferProlog(int id, uint requestedBlockSize, uint numTransferBlocks, IntPtr directoryFullName);
            // Get directory transfer data block
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDirListHostTransferDataBlock(int id, out uint blockSize, out uint blockNumber, IntPtr dataBlock);
            // Set directory transfer data block
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDirListHostTransferDataBlock(int id, uint blockSize, uint blockNumber, IntPtr dataBlock);
            //Get directory transfer epilog.
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDirListHostTransferEpilog(int id, out uint totalBytesTransfered, out uint totalBlocksTransfered);
            //Set directory transfer epilog.
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDirListHostTransferEpilog(int id, uint totalBytesTransfered, uint totalBlocksTransfered);

            #endregion
            #region Drive Info Declarations

            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDriveInfo(int id, IntPtr volName, out uint volType, out uint sectorSize, out uint numberOfSectors, out uint availableSectors, out uint usedSectors, out uint sectorToRecycle, out uint flashType, out uint wearCount);
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDriveInfo(int id, IntPtr volName, uint volType, uint sectorSize, uint numberOfSectors, uint availableSectors, uint usedSectors, uint sectorToRecycle, uint flashType, uint wearCount);

            #endregion
            #region Folder Info Declarations

            /// <summary>
            /// The first two directory-info values use the names totalBytesTransfered and
            /// totalBlocksTransfered, as the transfer epilogs do.
            /// </summary>
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSDirectoryInfo(int id, out uint totalBytesTransfered, out uint totalBlocksTransfered, out uint timeLastModified, out uint timeLastAccessed);
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSDirectoryInfo(int id, uint totalBytesTransfered, uint totalBlocksTransfered, uint timeLastModified, uint timeLastAccessed);

            #endregion
            #region File Info Declarations
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSFileInfo(int id, out uint fileSizeInBytes, out uint timeLastModified, out uint timeLastAccessed);
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSFileInfo(int id, uint fileSizeInBytes, uint timeLastModified, uint timeLastAccessed);

            #endregion
            #region IFS PARAMETERS (echo only)
            // Max. data block size (bytes)
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenGetIFSMaxBlockSize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSMaxBlockSize(int id, out ushort MaxBlockSize);

            // Get the Power Brd SW Filename

            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenGetIFSPowerBoardSwFilename(int id, IntPtr PowerBoardSwFilename);
            [DllImport("GALTARIA.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenSetIFSPowerBoardSwFilename(int id, IntPtr PowerBoardSwFilename);

            /// <summary>
            /// The command imports below take only id and name their entry points explicitly; no
            /// drive, directory or file name is part of their signature.
            /// </summary>
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdEraseDrive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdEraseDrive(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdFormatDrive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdFormatDrive(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdMountDrive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdMountDrive(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdUnmountDrive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdUnmountDrive(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdCreateDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdCreateDirectory(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdCopyDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdCopyDirectory(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdRenameDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdRenameDirectory(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdDeleteDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdDeleteDirectory(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdCopyFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdCopyFile(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdRenameFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdRenameFile(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdDeleteFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdDeleteFile(int id);
            [DllImport("GALTARIA.dll", EntryPoint = "fenmefenIfsCmdUpdatePwrbrdSw", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            static extern int fenmefenIfsCmdUpdatePwrbrdSw(int id);
            #endregion

            /// <summary>
            /// Write-only: stores the value in id, which every native call in this class receives,
            /// and copies it into driveInfo, fileInfo and directoryInfo so their calls use the same
            /// id.
            /// </summary>
            public int ID { set { id = value; driveInfo.id = id; fileInfo.id = id; directoryInfo.id = id; } }

            // pings the camera
            public void Ping()
            {
                SDKBase.checkError(fenmefenPingIFS(id));
            }

            public DriveType ActiveDrive
            {
                // The native int is cast straight to DriveType with no range check, so a value the
                // enum doesn't name comes back as an unnamed DriveType value rather than an error.
                get { int AD; SDKBase.checkError(fenmefenGetIFSActiveDrive(id, out AD)); return (DriveType)AD; }
                set { SDKBase.checkError(fenmefenSetIFSActiveDrive(id, (int)value)); }
            }

            /// <summary>
            /// Shared getter behind the 512-byte string properties: fn is one of the fenmefenGet...
            /// imports and writes a zero-terminated ASCII string into the pinned buffer.
            /// </summary>
            private string GenericGetString(GenericStringProperty fn)
            {
                // The buffer size is not passed to fn; 512 bytes is the size the decoding loop
                // below assumes.
                byte[] data = new Byte[512];
                // Pinning keeps the garbage collector from moving the array while native code
                // writes through its address.
                GCHandle pinnedPacket = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    // If checkError throws on a failing status, the catch frees the pin and
                    // rethrows, so the handle is released on both paths.
                    SDKBase.checkError(fn(id, pinnedPacket.AddrOfPinnedObject()));
                }
                catch
                {
                    pinnedPacket.Free();
                    throw;
                }
                pinnedPacket.Free();
                
                int len;

                // Finds the first zero byte. For a buffer holding "pgm" followed by zeros, len
                // stops at 3 and the result is "pgm"; with no zero in all 512 bytes, len ends at
                // 512 and the whole buffer is decoded.
                for (len=0; len<512; len++)
                {
                    if (data[len] == 0)
                        break;
                }

                // ASCIIEncoding turns any byte above 127 into '?', so non-ASCII names come back
                // altered.
                return new ASCIIEncoding().GetString(data, 0, len);
            }

            /// <summary>
            /// Shared setter behind the 512-byte string properties: encodes val as ASCII into a
            /// zero-filled buffer and passes its pinned address to fn, one of the fenmefenSet...
            /// imports.
            /// </summary>
            private void GenericSetString(string val, GenericStringProperty fn)
            {
                byte[] data = new Byte[512];

                ASCIIEncoding enc = new ASCIIEncoding();

                // ASCIIEncoding yields one byte per character, so this checks val.Length against
                // 512; a longer string sends -1 to checkError.
                if (enc.GetByteCount(val) > 512)
                    SDKBase.checkError(-1);

                // Every byte after the encoded text stays zero, so a string shorter than 512
                // characters reaches native code zero-terminated.
                for (int i = 0; i < 512; i++)
                    data[i] = 0;

                // Characters outside ASCII are written as '?'.
                enc.GetBytes(val, 0, val.Length, data, 0);

                GCHandle pinnedDataBlock = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    // Same pin pattern as GenericGetString: the catch frees the handle before
                    // rethrowing, the line after the block frees it otherwise.
                    SDKBase.checkError(fn(id, pinnedDataBlock.AddrOfPinnedObject()));
                }
                catch
                {
                    pinnedDataBlock.Free();
                    throw;
                }
                pinnedDataBlock.Free();
            }
            
            // Gets/sets the active directory
            public string ActiveDirectory
            {
                get
                {
                    return GenericGetString(fenmefenGetIFSActiveDirectory);
                }
                set
                {
                    // Setting only writes the native value; no file-system command runs here.
                    GenericSetString(value, fenmefenSetIFSActiveDirectory);
                }
            }

            // Gets/sets the active file
            public string ActiveFile
            {
                get
                {
                    return GenericGetString(fenmefenGetIFSActiveFile);
                }
                set
                {
                    GenericSetString(value, fenmefenSetIFSActiveFile);
                }
            }

            // Gets/sets the source name
            public string SourceName
            {
                get
                {
                    return GenericGetString(fenmefenGetIFSSourceName);
                }
                set
                {
                    GenericSetString(value, fenmefenSetIFSSourceName);
                }
            }

            // Gets/sets the destination name
            public string DestinationName
            {
                get
                {
                    return GenericGetString(fenmefenGetIFSDestinationName);
                }
                set
                {
                    GenericSetString(value, fenmefenSetIFSDestinationName);
                }
            }

            // Gets the max. data block size (bytes)
            public UInt16 MaxBlockSize { get { ushort val; SDKBase.checkError(fenmefenGetIFSMaxBlockSize(id, out val)); return val; } }

            // Gets/sets the Power Brd SW Filename
            public string PwrBrdSWFilename
            {
                get
                {
                    return GenericGetString(fenmefenGetIFSPowerBoardSwFilename);
                }
                set
                {
                    GenericSetString(value, fenmefenSetIFSPowerBoardSwFilename);
                }
            }

            /// <summary>
            /// Paths are expected as "drive\rest", for example "pgm\cal\table.bin" gives Program;
            /// a path without a backslash makes IndexOf return -1 and Substring throw.
            /// </summary>
            private DriveType DriveFromPath(string path)
            {
                // The drive is the text before the first backslash; for "pgm\cal\table.bin" that
                // is "pgm".
                string drive = path.Substring(0, path.IndexOf('\\'));

                // Matching is exact and case-sensitive: "PGM\x" does not match "pgm" and falls to
                // the default.
                switch (drive)
                {
                    case "ram":
                        return DriveType.Memory;
                    case "pgm":
                        return DriveType.Program;
                    case "nuc":
                        return DriveType.Data;
                    // Any unknown prefix maps to Memory, the same result as "ram", so a typo in
                    // the drive name is not reported here.
                    default:
                        return DriveType.Memory;
                }
            }

            /// <summary>
            /// Returns everything after the first backslash, so "pgm\cal\table.bin" gives
            /// "cal\table.bin"; deeper separators are kept.
            /// </summary>
            private string FileFromPath(string path)
            {
                // With no backslash in path, IndexOf returns -1 and this Substring throws
                // ArgumentOutOfRangeException before the file part is taken.
                string drive = path.Substring(0, path.IndexOf('\\'));
                string file = path.Substring(path.IndexOf('\\') + 1);
                return file;
            }

            /// <summary>
            /// Clears the first size bytes; a size larger than the array throws
            /// IndexOutOfRangeException.
            /// </summary>
            internal static void Zero(byte[] data, ushort size)
            {
                for (int i = 0; i < size; i++)
                    data[i] = 0;
            }

            /// <summary>
            /// Unmounts and remounts one drive named "pgm", "ram" or "nuc", making it the active
            /// drive first and blocking until the device reports Idle after each step.
            /// </summary>
            public void Recycle(string drive)
            {
                // CompareTo returns 0 only for an equal string, so exactly these three names are
                // accepted.
                if (drive.CompareTo("pgm") == 0)
                {
                    ActiveDrive = DriveType.Program;
                }
                else if (drive.CompareTo("ram") == 0)
                {
                    ActiveDrive = DriveType.Memory;
                }
                else if (drive.CompareTo("nuc") == 0)
                {
                    ActiveDrive = DriveType.Data;
                }
                else
                {
                    // Any other drive name sends -1 to checkError.
                    SDKBase.checkError(-1);
                }

                // Unmount runs only after ActiveDrive has been written, and the unmount and mount
                // commands carry nothing but id.
                UnmountDrive();

                // Blocks the calling thread, waking every 500 ms, until the system status code is
                // Idle; the wait has no limit.
                while (apache.system.CurrentStatus.Code != ApacheSDK.System.StatusCode.Idle)
                    global::System.Threading.Thread.Sleep(500);

                // Mount is issued only once the unmount has settled to Idle, and the second loop
                // waits for the mount the same way before Recycle returns.
                MountDrive();
                while (apache.system.CurrentStatus.Code != ApacheSDK.System.StatusCode.Idle)
                    global::System.Threading.Thread.Sleep(500);
            }
            //
            // Drive/Dir/File functions
            //
            public void EraseDrive()
            {
                // Like each command wrapper below, passes only id to the native command and hands
                // its status to SDKBase.checkError.
                SDKBase.checkError(fenmefenIfsCmdEraseDrive(id));
            }

            public void FormatDrive()
            {
                SDKBase.checkError(fenmefenIfsCmdFormatDrive(id));
            }

            public void MountDrive()
            {
                SDKBase.checkError(fenmefenIfsCmdMountDrive(id));
            }

            public void UnmountDrive()
            {
                SDKBase.checkError(fenmefenIfsCmdUnmountDrive(id));
            }

            public void CreateDirectory()
            {
                SDKBase.checkError(fenmefenIfsCmdCreateDirectory(id));
            }

            public void CopyDirectory()
            {
                SDKBase.checkError(fenmefenIfsCmdCopyDirectory(id));
            }

            public void RenameDirectory()
            {
                SDKBase.checkError(fenmefenIfsCmdRenameDirectory(id));
            }

            public void DeleteDirectory()
            {
                SDKBase.checkError(fenmefenIfsCmdDeleteDirectory(id));
            }

            public void CopyFile()
            {
                SDKBase.checkError(fenmefenIfsCmdCopyFile(id));
            }

            public void RenameFile()
            {
                SDKBase.checkError(fenmefenIfsCmdRenameFile(id));
            }

            public void DeleteFile()
            {
                SDKBase.checkError(fenmefenIfsCmdDeleteFile(id));
            }

            /// <summary>
            /// Returns the index of the first zero byte, or maxLen when none of the first maxLen
            /// bytes is zero; maxLen must not exceed the array length.
            /// </summary>
            internal static int ByteStrLen(byte[] bytes, int maxLen)
            {
                int i;

                for (i = 0; i < maxLen; i++)
                {
                    if (bytes[i] == 0)
                        break;
                }
                return i;
            }

            /// <summary>
            /// Reads the four drive names in one native call; the result is always a four-element
            /// array in the order ram, program, data, reserved.
            /// </summary>
            public string[] DriveNames
            {
                get
                {
                    byte[] RamDrive;
                    byte[] ProgramDrive;
                    byte[] DataDrive;
                    byte[] ReservedDrive;

                    RamDrive = new byte[256];
                    ProgramDrive = new byte[256];
                    DataDrive = new byte[256];
                    ReservedDrive = new byte[256];

                    // Cleared so that any bytes the native side leaves untouched read as
                    // terminators.
                    Zero(RamDrive, 256);
                    Zero(ProgramDrive, 256);
                    Zero(DataDrive, 256);
                    Zero(ReservedDrive, 256);

                    // All four buffers stay pinned for the single call below, which receives the
                    // four addresses.
                    GCHandle p1 = GCHandle.Alloc(RamDrive, GCHandleType.Pinned);

                    GCHandle p2 = GCHandle.Alloc(ProgramDrive, GCHandleType.Pinned);

                    GCHandle p3 = GCHandle.Alloc(DataDrive, GCHandleType.Pinned);

                    GCHandle p4 = GCHandle.Alloc(ReservedDrive, GCHandleType.Pinned);

                    try
                    {
                        // Argument order is ram, program, data, reserved and must match the native
                        // parameter order.
                        SDKBase.checkError(fenmefenGetIFSDriveNames(id,
                                                     p1.AddrOfPinnedObject(),
                                                     p2.AddrOfPinnedObject(),
                                                     p3.AddrOfPinnedObject(),
                                                     p4.AddrOfPinnedObject()));
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The finally block frees all four handles whether checkError returns or
                        // throws.
                        p1.Free();
                        p2.Free();
                        p3.Free();
                        p4.Free();
                    }

                    string[] names = new string[4];
                    ASCIIEncoding enc = new ASCIIEncoding();
                    // Each name is decoded up to its first zero byte; a buffer left untouched
                    // decodes as an empty string.
                    names[0] = enc.GetString(RamDrive, 0, ByteStrLen(RamDrive, 256));
                    names[1] = enc.GetString(ProgramDrive, 0, ByteStrLen(ProgramDrive, 256));
                    names[2] = enc.GetString(DataDrive, 0, ByteStrLen(DataDrive, 256));
                    names[3] = enc.GetString(ReservedDrive, 0, ByteStrLen(ReservedDrive, 256));
                    return names;
                }
            }

            //*******************  FILE TRANSFER *************************

            // Implements the IFS_FILE_XFER_PROLOG network command.  
            // This method prepares the runtime to receive a file from the host, by pre-allocating storage space in memory (if applicable)

            internal int GetIFSFileHostTransferProlog(out uint fileSizeInBytes, out uint maxBlockSizeToSend, out uint numTransferBlocks, out int xmitRcvFlag, out string fileFullName)
            {
                // Reads the prolog of a file transfer: the size, block size, block count and
                // direction flag arrive through the out parameters and the file name through a
                // 256-byte buffer.
                byte[] FileName;

                ASCIIEncoding enc = new ASCIIEncoding();

                //allocate storage for returned value: a name of a file being transferred
                FileName = new byte[256];
                // Zero-filled so the name decodes as empty if the native side writes nothing into
                // it.
                Zero(FileName, 256);

                GCHandle p1 = GCHandle.Alloc(FileName, GCHandleType.Pinned);

                // Unlike the public members, the status is not checked here; it is returned as-is
                // to the caller.
                int RetVal = fenmefenGetIFSFileHostTransferProlog(id, out fileSizeInBytes, out maxBlockSizeToSend, out numTransferBlocks, out xmitRcvFlag, p1.AddrOfPinnedObject());

                // The pin is released before decoding; the array itself stays reachable through
                // FileName.
                p1.Free();

                // The name is decoded even when RetVal reports a failure, so callers should check
                // RetVal before trusting it.
                fileFullName = enc.GetString(FileName, 0, ByteStrLen(FileName, 256));

                return RetVal;
            }

            /// <summary>
            /// Sends a transfer prolog to the native side; the name goes in a zero-filled 256-byte
            /// buffer.
            /// </summary>
            internal int SetIFSFileHostTransferProlog(uint fileSizeInBytes, uint maxBlockSizeToSend, uint numTransferBlocks, int xmitRcvFlag, string fileFullName)
            {
                ASCIIEncoding enc = new ASCIIEncoding();

                byte[] FileName = new byte[256];
                Zero(FileName, 256);
                // A name longer than 256 ASCII characters makes GetBytes throw ArgumentException
                // before any native call; non-ASCII characters are written as '?'.
                enc.GetBytes(fileFullName, 0, fileFullName.Length, FileName, 0);

                GCHandle p1 = GCHandle.Alloc(FileName, GCHandleType.Pinned);

                // The raw status is returned for the caller to check.
                int RetVal = fenmefenSetIFSFileHostTransferProlog(id, fileSizeInBytes, maxBlockSizeToSend, numTransferBlocks, xmitRcvFlag, p1.AddrOfPinnedObject());

                p1.Free();

                return RetVal;
            }

            // Implements the IFS_FILE_XFER_DATA_BLOCK network command.
            // This method transfers a block of data from either the host-to-runtime or
            // from the runtime-to-host, depending on the setting of the xmitRecvFlag settings
            // from the CMD_IFS_FILE_XFER_PROLOG (above)

            internal int GetIFSFileHostTransferDataBlock(out uint blockSize, out uint blockNumber, byte[] dataBlock)
            {
                // The caller owns dataBlock; its length is not compared with the blockSize the
                // native side reports, so the caller must size it for the block being read.
                GCHandle pinnedDataBlock = GCHandle.Alloc(dataBlock, GCHandleType.Pinned);


                // blockSize and blockNumber come back from the native side alongside the data
                // written into the pinned array.
                int rval = fenmefenGetIFSFileHostTransferDataBlock(id, out blockSize, out blockNumber, pinnedDataBlock.AddrOfPinnedObject());

                pinnedDataBlock.Free();

                return rval;
            }

            /// <summary>
            /// Pins the caller's dataBlock and passes blockSize and blockNumber unchanged; the
            /// array length is not checked against blockSize.
            /// </summary>
            internal int SetIFSFileHostTransferDataBlock(uint blockSize, uint blockNumber, byte[] dataBlock)
            {
                GCHandle pinnedDataBlock = GCHandle.Alloc(dataBlock, GCHandleType.Pinned);
                int rval = fenmefenSetIFSFileHostTransferDataBlock(id, blockSize, blockNumber, pinnedDataBlock.AddrOfPinnedObject());

                pinnedDataBlock.Free();

                return rval;
            }


            // Implements the IFS_FILE_XFER_EPILOG network command
            // This method is used to wrap up the file transfer process, and to check integrity of the 
            // file after transfer (has all blocks been transferred).
            internal int GetIFSFileHostTransferEpilog(out uint totalBytesTransfered, out uint totalBlocksTransfered)
            {
                // Pure passthrough: the totals come back through the out parameters and the native
                // status is returned unchecked.
                return fenmefenGetIFSFileHostTransferEpilog(id, out totalBytesTransfered, out totalBlocksTransfered);
            }

            internal int SetIFSFileHostTransferEpilog(uint totalBytesTransfered, uint totalBlocksTransfered)
            {
                // Passes the caller's totals as-is and returns the native status unchecked.
                return fenmefenSetIFSFileHostTransferEpilog(id, totalBytesTransfered, totalBlocksTransfered);
            }


            //******************* DIRECTORY TRANSFER *************************

            // Implements the IFS_DIR_LIST_XFER_PROLOG network command
            // Called by host to request the active directory listing to be transferred from the camera

            internal int GetIFSDirListHostTransferProlog(out uint requestedBlockSize, out uint numTransferBlocks, out string directoryFullName)
            {
                // Reads the directory-list prolog: requested block size and block count through
                // out parameters, directory name through a zero-filled 256-byte buffer.
                byte[] FileName;

                ASCIIEncoding enc = new ASCIIEncoding();

                //allocate storage for returned value: a name of a directory being transferred
                FileName = new byte[256];
                Zero(FileName,256);

                GCHandle p1 = GCHandle.Alloc(FileName, GCHandleType.Pinned);

                // Status is returned unchecked, as with the file-transfer prolog.
                int RetVal = fenmefenGetIFSDirListHostTransferProlog(id, out requestedBlockSize, out numTransferBlocks, p1.AddrOfPinnedObject());

                p1.Free();

                // Decoded up to the first zero byte whether or not RetVal reports success; an
                // untouched buffer gives an empty name.
                directoryFullName = enc.GetString(FileName, 0, ByteStrLen(FileName, 256));

                return RetVal;
            }

            /// <summary>
            /// Sends a directory-list prolog with the directory name in a zero-filled 256-byte
            /// buffer.
            /// </summary>
            internal int SetIFSDirListHostTransferProlog(uint requestedBlockSize, uint numTransferBlocks, string directoryFullName)
            {
                ASCIIEncoding enc = new ASCIIEncoding();

                byte[] FileName = new byte[256];
                Zero(FileName,256);
                // A directory name over 256 ASCII characters throws ArgumentException here, before
                // the native call.
                enc.GetBytes(directoryFullName, 0, directoryFullName.Length, FileName, 0);

                GCHandle p1 = GCHandle.Alloc(FileName, GCHandleType.Pinned);

                // The raw status is returned for the caller to check.
                int RetVal = fenmefenSetIFSDirListHostTransferProlog(id, requestedBlockSize, numTransferBlocks, p1.AddrOfPinnedObject());

                p1.Free();

                return RetVal;
            }

        }
    }
}
