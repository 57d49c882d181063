/*
 * Moves files between a camera and the local disk through native iacf calls, including a "pack"
 * archive format, and also exposes raw camera memory and DAC voltage access. Each native status
 * code goes through SDKBase.checkError, and any managed buffer handed to native code is pinned
 * with GCHandle while the call runs. DownloadPack writes a pack as a four-byte signature followed,
 * for each camera file, by a one-byte name length, the ASCII name, a four-byte size and the file's
 * bytes. UploadPack, PackContents and PackContentsEx read that same layout back. DownloadPack runs
 * start, numbered blocks, finish for each file, UploadPack runs start then numbered blocks, and
 * the uint-array memory overloads convert to and from the byte-array ones.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Collections;

namespace GALTARIA
{
    public partial class ApacheSDK
    {
        public partial class Legacy
        {
            /// <summary>
            /// Block size in bytes for pack transfers. It sizes the pinned buffer in DownloadPack
            /// and UploadPack and divides file sizes into block counts, so it must be nonzero. The
            /// pack layout itself stores no block size.
            /// </summary>
            public ushort iacfBlockSize = 0x80;

            #region Public functions


            /// <summary>
            /// Copies one camera file into a new local file in a single memory transfer. The buffer
            /// is sized from the node size reported by GetNodeInfo, and the size passed by ref
            /// comes back as the count actually received, which is the count written. File.Create
            /// overwrites an existing local file.
            /// </summary>
            public void RecvFile(string cameraFile, string localFile)
            {
                cameraFile = cameraFile.Replace("/", "\\");
                uint size, d, f;
                byte b;
                GetNodeInfo(cameraFile, out size, out d, out f, out b);

                byte[] data = new byte[size];
                // Pinned so the native receive can write straight into the managed array; the
                // finally frees it even when checkError throws.
                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    SDKBase.checkError(iacfRecvFileMem(id, cameraFile, handle.AddrOfPinnedObject(), ref size));
                }
                finally
                {
                    handle.Free();
                }

                FileStream fs = File.Create(localFile);
                try
                {
                    fs.Write(data, 0, (int)size);
                }
                finally
                {
                    fs.Close();
                }
            }


            /// <summary>
            /// Downloads a PackFile from the camera.
            /// </summary>
            /// <param name="packFile">localFile</param>
            /// <param name="cameraFiles">file[]</param>
            /// <param name="progress">ApacheSDK.CopyProgress</param>
            /// <param name="param">object param</param>
            public void DownloadPack(string packFile, string[] cameraFiles, ApacheSDK.CopyProgress progress, object param)
            {
                uint blockCount = 0;
                uint i = 0;
                uint totalSize = 0;
                uint progressValue = 0;
                ushort bytesToWrite;
                uint size, free, driveFree;
                byte IsDirectory;

                // Rewrites the caller's array in place, so afterwards both the caller's names and
                // the names stored in the pack use backslashes.
                for (int j = 0; j < cameraFiles.Length; j++) cameraFiles[j] = cameraFiles[j].Replace("/", "\\");
                // First pass sums all file sizes so progress can be a percentage of the whole pack
                // rather than of each file.
                foreach (string s in cameraFiles)
                {
                    SDKBase.checkError(iacfGetNodeInfo(id, s, out size, out free, out driveFree, out IsDirectory));
                    totalSize += size;
                }

                FileStream pack = File.Create(packFile);

                // Pack signature; UploadPack, PackContents and PackContentsEx reject files that do
                // not start with it.
                pack.Write(BitConverter.GetBytes(0x4B434150), 0, 4);
                // One pinned buffer serves both for each name header and for every received block.
                byte[] data = new byte[iacfBlockSize];
                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);

                foreach (string f in cameraFiles)
                {

                    try
                    {
                        SDKBase.checkError(iacfGetNodeInfo(id, f, out size, out free, out driveFree, out IsDirectory));
                        SDKBase.checkError(iacfRecvFileStart(id, f));

                        // Add file name to PackFile; its length is stored in a single byte
                        data[0] = checked((byte)(new ASCIIEncoding()).GetByteCount(f));
                        (new ASCIIEncoding()).GetBytes(f, 0, data[0], data, 1);
                        // Writes the length byte plus the name. Because the buffer holds
                        // iacfBlockSize bytes, which is 128 by default, a name can be at most 127
                        // ASCII bytes there, and a longer one fails in GetBytes before its header
                        // is written.
                        pack.Write(data, 0, data[0] + 1);
                        // The size comes from the second GetNodeInfo call just above and is
                        // written in BitConverter's platform byte order, which the readers decode
                        // the same way.
                        pack.Write(BitConverter.GetBytes(size), 0, 4);
                    }
                    catch
                    {
                        // Every failure path releases the pinned handle and closes the pack before
                        // rethrowing; the partly written pack file remains on disk.
                        handle.Free();
                        pack.Close();
                        throw;
                    }

                    blockCount = 0;
                    i = 0;
                    // Loops on bytes received, not on a block count, and advances by the count the
                    // device actually returned. For example, a 300-byte file with 128-byte blocks
                    // takes blocks 0, 1 and 2, yielding 128, 128 and 44 bytes.
                    while (i < size)
                    {
                        bytesToWrite = this.iacfBlockSize;
                        try
                        {
                            SDKBase.checkError(iacfRecvFileBlock(id, blockCount, handle.AddrOfPinnedObject(), ref bytesToWrite));
                            pack.Write(data, 0, bytesToWrite);
                        }
                        catch
                        {
                            handle.Free();
                            pack.Close();
                            throw;
                        }
                        i += bytesToWrite;
                        progressValue += bytesToWrite;
                        // For example, 256 bytes done of a 1024-byte total reports 25.0. If every
                        // file is empty the loop never runs, so totalSize of zero is never divided
                        // by.
                        progress(param, (((double)progressValue / (double)totalSize) * 100.0));
                        blockCount++;
                    }

                    try
                    {
                        // Closes this file's transfer before the next file's start call.
                        SDKBase.checkError(iacfRecvFileFinish(id));
                    }
                    catch
                    {
                        handle.Free();
                        pack.Close();
                        throw;
                    }
                }
                handle.Free();
                pack.Close();
            }

            /// <summary>
            /// Removes a node (file or directory) from the camera.
            /// </summary>
            public void RemoveNode(string node)
            {
                // Separators are turned into backslashes before each native call, as in the other
                // methods here.
                node = node.Replace("/", "\\");
                SDKBase.checkError(iacfRemoveNode(id, node));
            }

            /// <summary>
            /// Creates a directory on the camera.
            /// </summary>
            public void CreateDirectory(string dir)
            {
                dir = dir.Replace("/", "\\");
                SDKBase.checkError(iacfCreateDirectory(id, dir));
            }

            /// <summary>
            /// Renames a node
            /// </summary>
            public void RenameNode(string oldName, string newName)
            {
                oldName = oldName.Replace("/", "\\");
                newName = newName.Replace("/", "\\");
                SDKBase.checkError(iacfRenameNode(id, oldName, newName));
            }

            /// <summary>
            /// Reads memory from the camera
            /// </summary>
            public void ReadMemory(uint address, ref byte[] data, ref uint len)
            {
                // Pins the caller's array so native code reads into it directly. On entry len is
                // the byte count requested, and on return it holds the value the native call sets.
                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    SDKBase.checkError(iacfReadMemory(id, address, handle.AddrOfPinnedObject(), ref len));
                }
                catch
                {
                    handle.Free();
                    throw;
                }
                handle.Free();
            }

            /// <summary>
            /// Writes memory to the camera
            /// </summary>
            public void WriteMemory(uint address, ref byte[] data, ref uint len)
            {
                // Same pinning pattern as ReadMemory; len is passed by ref so the native call can
                // update it.
                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    SDKBase.checkError(iacfWriteMemory(id, address, handle.AddrOfPinnedObject(), ref len));
                }
                catch
                {
                    handle.Free();
                    throw;
                }
                handle.Free();
            }

            /// <summary>
            /// Uploads a PackFile to the camera.
            /// </summary>
            /// <param name="packFile">path to PackFile</param>
            /// <param name="progress">progress event handler</param>
            /// <param name="param">object</param>
            public void UploadPack(string packFile, ApacheSDK.CopyProgress progress, object param)
            {
                uint blockCount, size;
                uint numBlocks;
                ushort bytesToWrite;
                FileStream pack;
                GCHandle handle;
                byte[] data = new byte[this.iacfBlockSize];
                string filename;
                ASCIIEncoding encoding = new ASCIIEncoding();

                // The buffer is pinned before the signature check, which is why the mismatch
                // branch also frees it.
                handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                pack = File.OpenRead(packFile);
                pack.Read(data, 0, 4);
                if (BitConverter.ToUInt32(data, 0) != 0x4B434150)
                {
                    handle.Free();
                    pack.Close();
                    throw new ApplicationException("Not a pack file.");
                }

                // Each pass consumes one entry header and its data, so the reads must leave the
                // position exactly at the next header.
                while (pack.Position < pack.Length)
                {
                    try
                    {
                        // Read file name; one longer than the buffer throws
                        pack.Read(data, 0, 1);
                        pack.Read(data, 1, data[0]);
                        filename = encoding.GetString(data, 1, data[0]);

                        // Read file size
                        pack.Read(data, 0, 4);

                        filename = filename.Replace("/", "\\");
                        size = BitConverter.ToUInt32(data, 0);
                        // Rounds up to whole blocks. For example, size 300 with 128-byte blocks
                        // gives 2 full blocks plus a remainder, so numBlocks is 3.
                        numBlocks = size / this.iacfBlockSize;
                        if ((size % this.iacfBlockSize) != 0) numBlocks++;
                    
                        // Initilize file transfer
                        SDKBase.checkError(iacfSendFileStart(id, filename, size));
                    }
                    catch
                    {
                        handle.Free();
                        pack.Close();
                        throw;
                    }

                    // Transfer data
                    for (blockCount = 0; blockCount < numBlocks; blockCount++)
                    {
                        // The last block carries the remainder: for size 300 the third block is
                        // min(128, 300 - 256) = 44. The subtraction cannot go below zero because
                        // blockCount stays below numBlocks.
                        bytesToWrite = (ushort)Math.Min(this.iacfBlockSize, size - blockCount * this.iacfBlockSize);
                        try
                        {
                            pack.Read(data, 0, bytesToWrite);
                            SDKBase.checkError(iacfSendFileBlock(id, blockCount, handle.AddrOfPinnedObject(), bytesToWrite));
                        }
                        catch
                        {
                            handle.Free();
                            pack.Close();
                            throw;
                        }
                        // Progress is measured by position in the pack file, so headers count as
                        // well, and the value reaches 100 only after the last entry.
                        progress(param, ((double)pack.Position / (double)pack.Length) * 100.0);
                    }
                }
                handle.Free();
                pack.Close();
            }

            /// <summary>
            /// Lists the contents of a PackFile.
            /// </summary>
            /// <param name="packFile">path to PackFile</param>
            public string[] PackContents(string packFile) //where files list is retured
            {
                uint size;
                FileStream pack;
                // 256 bytes hold the largest name a one-byte length allows plus the length byte,
                // unlike the block-sized buffer in UploadPack.
                byte[] data = new byte[256];
                string filename = null;
                ASCIIEncoding encoding = new ASCIIEncoding();
                ArrayList list = new ArrayList();

                pack = File.OpenRead(packFile);
                pack.Read(data, 0, 4);
                if (BitConverter.ToUInt32(data, 0) != 0x4B434150)
                {
                    pack.Close();
                    throw new ApplicationException("Not a pack file.");
                }

                // Seeking past the end leaves Position above Length, which also ends the loop.
                while (pack.Position < pack.Length)
                {
                    // Read file name
                    pack.Read(data, 0, 1);
                    pack.Read(data, 1, data[0]);
                    filename = encoding.GetString(data, 1, data[0]);

                    // Read file size and skip file data
                    pack.Read(data, 0, 4);
                    size = BitConverter.ToUInt32(data, 0);
                    // Skips the file data without reading it, so listing costs only the headers.
                    pack.Seek(size, SeekOrigin.Current);
                    list.Add(filename);
                }
                pack.Close();

                // Copies the untyped ArrayList into a typed string array in the order the entries
                // appear in the pack.
                string[] returns = new string[list.Count];
                for (int i = 0; i < list.Count; i++) returns[i] = (string)list[i];

                list.Clear();
                list = null;
                return returns;
            }

            /// <summary>
            /// Lists the contents and there sizes of a packFile.
            /// </summary>
            /// <param name="packFile">path to PackFile</param>
            public PackEntry[] PackContentsEx(string packFile) //where files list is retured
            {
                uint size;
                FileStream pack;
                byte[] data = new byte[256];
                string filename = null;
                ASCIIEncoding encoding = new ASCIIEncoding();
                ArrayList list = new ArrayList();

                pack = File.OpenRead(packFile);
                pack.Read(data, 0, 4);
                if (BitConverter.ToUInt32(data, 0) != 0x4B434150)
                {
                    pack.Close();
                    throw new ApplicationException("Not a pack file.");
                }

                while (pack.Position < pack.Length)
                {
                    // Read file name
                    pack.Read(data, 0, 1);
                    pack.Read(data, 1, data[0]);
                    filename = encoding.GetString(data, 1, data[0]);

                    // Read file size and skip file data
                    pack.Read(data, 0, 4);
                    size = BitConverter.ToUInt32(data, 0);
                    pack.Seek(size, SeekOrigin.Current);
                    // Same parsing as PackContents, but each entry keeps its size from the header.
                    list.Add(new PackEntry(filename, size));
                }
                pack.Close();

                PackEntry[] returns = new PackEntry[list.Count];
                for (int i = 0; i < list.Count; i++) returns[i] = (PackEntry)list[i];

                list.Clear();
                list = null;
                return returns;

            }

            /// <summary>
            /// Name and size of one entry as stored in its pack header.
            /// </summary>
            public struct PackEntry
            {
                public string name;
                public uint size;

                public PackEntry(string _name, uint _size)
                {
                    name = _name;
                    size = _size;
                }
            }

            #endregion

            #region IIRAD3 Specialized functions
            public enum DetectorType
            {
                InSb = 0,
                InGaAsSUI = 1,
                InGaAsISC = 2
            }

            /// <summary>
            /// Reads and writes DAC channel 4 through the voltage helpers below.
            /// </summary>
            public float DetCom
            {
                get { return GetDACVoltage(4); }
                set { SetDACVoltage(4, value); }
            }

            /// <summary>
            /// Reads and writes DAC channel 7 through the same helpers.
            /// </summary>
            public float SkimVoltage
            {
                get { return GetDACVoltage(7); }
                set { SetDACVoltage(7, value); }
            }

            /// <summary>
            /// Returns only the voltage; the scale factor the native call also reports is discarded
            /// here.
            /// </summary>
            private float GetDACVoltage(byte dac)
            {
                float voltage, scaleFactor;
                SDKBase.checkError(iacfGetDACVoltage(id, dac, out voltage, out scaleFactor));
                return voltage;
            }
            /// <summary>
            /// Reads the channel's scale factor first, then sends val / scaleFactor truncated to a
            /// ushort; for example, 2.5 with a scale factor of 0.001 sends 2500. It tries up to
            /// three times, and only the third attempt's status reaches checkError, so two failures
            /// in a row pass silently.
            /// </summary>
            private void SetDACVoltage(byte dac, float val)
            {
                float voltage, scaleFactor;

                SDKBase.checkError(iacfGetDACVoltage(id, dac, out voltage, out scaleFactor));
                if (iacfSetDACVoltage(id, dac, (ushort)(val / scaleFactor)) != 0)
                {
                    if (iacfSetDACVoltage(id, dac, (ushort)(val / scaleFactor)) != 0)
                    {
                        SDKBase.checkError(iacfSetDACVoltage(id, dac, (ushort)(val / scaleFactor)));
                    }
                }
            }

            /// <summary>
            /// Here len counts uint elements, not bytes. For example, len 4 requests 16 bytes, and
            /// if 10 come back len becomes 2, so the trailing partial word is dropped. Only the
            /// first len elements of the caller's array are overwritten.
            /// </summary>
            public void ReadMemory(uint address, ref uint[] data, ref uint len)
            {
                uint i;
                byte[] byteData = new byte[len * sizeof(uint)];
                len = len * sizeof(uint);
                ReadMemory(address, ref byteData, ref len);
                len = len / sizeof(uint);
                for (i = 0; i < len; i++) data[i] = BitConverter.ToUInt32(byteData, (int)i * sizeof(uint));
            }

            /// <summary>
            /// Packs each word with BitConverter.GetBytes, in platform byte order, into a
            /// contiguous byte array; for example, len 3 sends 12 bytes. len is converted to bytes
            /// for the call and back to whole words afterwards.
            /// </summary>
            public void WriteMemory(uint address, ref uint[] data, ref uint len)
            {
                uint k;
                byte[] byteData = new byte[len * sizeof(uint)];
                {
                    byte[] temp;
                    for (k = 0; k < len; k++)
                    {
                        temp = BitConverter.GetBytes(data[k]);
                        for (uint l = 0; l < sizeof(uint); l++) { byteData[k * sizeof(uint) + l] = temp[l]; }
                    }
                }
                len = len * sizeof(uint);
                WriteMemory(address, ref byteData, ref len);
                len = len / sizeof(uint);
            }

            #endregion
        }
    }
}
