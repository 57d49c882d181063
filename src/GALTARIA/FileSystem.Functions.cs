/*
 * Exposes a camera's internal file system as .NET calls: directory listings, file upload and
 * download, pack files that bundle several files, and info objects for files, directories and
 * drives. Every transfer runs in the same order. A prolog is set and read back, then numbered data
 * blocks move one at a time with a few retries each, and then an epilog closes the transfer. The
 * epilog also runs on the failure path before the exception is rethrown. Many operations pick
 * their target from a property set just before, such as ActiveFile, ActiveDirectory or SourceName,
 * so call order matters. Forward slashes in camera paths are turned into backslashes first.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Text;

namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public partial class FileSystem
		{
			/// <summary>
			/// Passed as the first argument to the native calls made from this class; it starts at
			/// -1.
			/// </summary>
			private int id = -1;

			/// <summary>
			/// Pins dataBlock so the native call can fill it through a raw pointer, and unpins it
			/// once the call returns. The native return code is handed back unchecked, so callers
			/// decide whether to retry.
			/// </summary>
			internal int GetIFSDirListHostTransferDataBlock(out uint blockSize,
				out uint blockNumber,byte[]dataBlock)
			{
				GCHandle gchandle = GCHandle.Alloc(dataBlock,GCHandleType.Pinned);
				int rv = fenmefenGetIFSDirListHostTransferDataBlock(id,out blockSize,out blockNumber,gchandle.AddrOfPinnedObject());
				gchandle.Free();
				return rv;
			}

			
			/// <summary>
			/// Same pinning pattern as the getter, sending the block size and number with the
			/// buffer.
			/// </summary>
			internal int SetIFSDirListHostTransferDataBlock(uint blockSize,
				uint blockNumber,byte[]dataBlock)
			{
				GCHandle gchandle = GCHandle.Alloc(dataBlock,GCHandleType.Pinned);
				int rv = fenmefenSetIFSDirListHostTransferDataBlock(id,blockSize,blockNumber,gchandle.AddrOfPinnedObject());
				gchandle.Free();
				return rv;
			}

			/// <summary>
			/// Reads the directory transfer's totals. GetDirEntries uses the byte count to know how
			/// much of its buffer holds listing data.
			/// </summary>
			internal int GetIFSDirListHostTransferEpilog(out uint totalBytesTransfered, 
				out uint totalBlocksTransfered)
			{
				return fenmefenGetIFSDirListHostTransferEpilog(id,out totalBytesTransfered,out totalBlocksTransfered);
			}
			
			internal int SetIFSDirListHostTransferEpilog(uint totalBytesTransfered, 
				uint totalBlocksTransfered)
			{
				return fenmefenSetIFSDirListHostTransferEpilog(id,totalBytesTransfered,totalBlocksTransfered);
			}

			public enum DriveType : int {
				Memory,
				Program,
				Data,
				Reserved
			}

			public string[] GetDrives() {
				return DriveNames;
			}

			/// <summary>
			/// Lists a camera directory. The path is given a trailing backslash and stored in
			/// ActiveDirectory. Next a listing prolog is set and read back for the block size and
			/// count. Each block is then fetched into transferBuf and copied into EntryBuffer, and
			/// after the epilog the first bytes-many bytes are split at zero bytes into ASCII
			/// strings. Example: the five bytes "a\0bc\0" give {"a","bc"}; text after the last zero
			/// is not returned.
			/// </summary>
			public string[] GetDirEntries(string dir){
				uint blockSize,blocks,bytes,totalBlocks,blockNumber,xferSize,idx,sIdx;
				byte[] EntryBuffer,transferBuf;
				ArrayList array = new ArrayList();
				string[] ret;
				ASCIIEncoding e = new ASCIIEncoding();
				int rv = 0;

				dir = dir.Replace("/","\\");
				if(!dir.EndsWith("\\")){
					dir += "\\";
				}
				ActiveDirectory = dir;

				//First get a new transfer object set up.
				SDKBase.checkError(this.SetIFSDirListHostTransferProlog(fenmefenIFSBlockSize,0,dir));
				//Now...read back the info we need out of the transfer...
				SDKBase.checkError(this.GetIFSDirListHostTransferProlog(out blockSize,out blocks,out dir));
				//Allocate buffer for each chunk
				EntryBuffer = new byte[blocks*blockSize];
				// Blocks are requested with size fenmefenIFSBlockSize into a buffer of that size.
				transferBuf = new byte[fenmefenIFSBlockSize];
				for(blockNumber = 0;blockNumber < blocks;blockNumber++){
					xferSize = fenmefenIFSBlockSize;
					try{
						// Up to three attempts per block. The request is sent with Set, and the
						// reply is read with Get only if Set returned 0. Get writes blockNumber,
						// the loop counter, from the reply, so the outer loop continues from the
						// number the camera reports. If all attempts fail, checkError receives the
						// last nonzero code.
						for(int x=0;x<3;x++)
						{
							if((rv =SetIFSDirListHostTransferDataBlock(xferSize,blockNumber,transferBuf))==0)
							{
								rv = GetIFSDirListHostTransferDataBlock(out xferSize,out blockNumber,transferBuf);
							}
							if(rv == 0)
								break;
						}
						SDKBase.checkError(rv);
					}catch{
						this.GetIFSDirListHostTransferEpilog(out bytes,out totalBlocks);
						throw;
					}
					// The size returned by Get is not used here; the later split relies on the
					// epilog's byte count instead.
					transferBuf.CopyTo(EntryBuffer,blockNumber*blockSize);
				}
				SDKBase.checkError(this.GetIFSDirListHostTransferEpilog(out bytes,out totalBlocks));
			
				// sIdx is the start of the entry being scanned; each zero byte ends one entry and
				// starts the next.
				sIdx = 0;
				for(idx = 0;idx < bytes;idx++){
					if(EntryBuffer[idx] == 0){
						array.Add(e.GetString(EntryBuffer,(int)sIdx,(int)(idx-sIdx)));
						sIdx = idx+1;
					}
				}
				
				// Copies the ArrayList into a typed array; an empty listing gives an empty array.
				ret = new string[array.Count];
				for(int x = 0; x < array.Count; x++){
					ret[x] = (string)array[x];
				}
				return ret;
			}

			/// <summary>
			/// Downloads one camera file into fsDest, starting at the stream's current position. A
			/// prolog in the RecvFromCamera direction is set, then read back for the file Length,
			/// the block size and the block count. Each block is requested by number and read into
			/// rBlock, and only the returned size bytes are written. Progress is the share of
			/// Length received so far.
			/// </summary>
			public void RecvFile(string cameraFile, FileStream fsDest, 
				CopyProgress progress, object param)
			{
				uint blockTotal=0, iter=0, totalBytes, dataTotal=0, blockSize = 0,size = 0;
				uint Length=0,blockNumber=0;
				byte[] rBlock = new byte[fenmefenIFSBlockSize];
				int rv;
				string tempName;

				cameraFile = cameraFile.Replace("/","\\");
				SDKBase.checkError(this.SetIFSFileHostTransferProlog(0,
					fenmefenIFSBlockSize,
					0, 
					RecvFromCamera, 
					cameraFile));

				SDKBase.checkError(this.GetIFSFileHostTransferProlog(out Length,
					out blockSize,
					out blockTotal,
					out rv,
					out tempName));

				// The block size the camera proposes is capped at fenmefenIFSBlockSize so a block
				// always fits rBlock.
				if(blockSize > fenmefenIFSBlockSize) 
					blockSize = fenmefenIFSBlockSize;

				for(iter = 0;iter < blockTotal; iter++)
				{
					try { 
						// Up to four attempts per block. An attempt fails when either call returns
						// nonzero or the block number read back differs from iter; in that case rv
						// is overwritten with a fixed nonzero code so checkError throws.
						for(int x = 0; x < 4; x++) {

							if((rv = this.SetIFSFileHostTransferDataBlock(
								blockSize,
								iter,
								rBlock)) == 0) {
								rv = this.GetIFSFileHostTransferDataBlock(out size,out blockNumber,rBlock);
							}
							if(blockNumber != iter)
								rv = 262;

							if(rv == 0)
								break;
							// Only after the fourth failed attempt does the loop pause 500 ms
							// before checkError is reached.
							if(x==3)
								global::System.Threading.Thread.Sleep(500);
						}
						SDKBase.checkError(rv);



						fsDest.Write(rBlock,0,(int)size);

					}catch{
						this.GetIFSFileHostTransferEpilog(out totalBytes,out dataTotal);
						throw;
					}

					// Example: with Length 1000 and blocks of 512 and 488 bytes, progress reports
					// 51.2 and then 100.
					dataTotal+=size;
					if(progress != null)
						progress(param,(double)dataTotal/Length*100);

				}

				SDKBase.checkError(this.GetIFSFileHostTransferEpilog(out totalBytes,out dataTotal));

			}

			/// <summary>
			/// File.Create makes or truncates localFile. The stream is closed in finally even when
			/// the download throws, which leaves whatever was written so far on disk.
			/// </summary>
			public void RecvFile(string cameraFile, string localFile,
				CopyProgress progress, object param){

				FileStream fs = File.Create(localFile);
				try{
					this.RecvFile(cameraFile,fs,progress,param);
				}catch{
					throw;
				}finally {
					fs.Close();
				}
			}

			/// <summary>
			/// Uploads size bytes from fsSrc's current position. The block count rounds up: with a
			/// block size of 512, 1000 bytes give two blocks, the second carrying 488 bytes.
			/// </summary>
			public void SendFile(FileStream fsSrc, uint size, string cameraFile,
				CopyProgress progress, object param ){
				uint blocks,blockNumber,totalbytes,totalblks;
				ushort copylen;
				byte[] sBlock = new byte[fenmefenIFSBlockSize];
				int rv=0;

				cameraFile = cameraFile.Replace("/","\\");

				blocks = size/fenmefenIFSBlockSize;
				if((size%fenmefenIFSBlockSize)!=0)
					blocks++;

				// Only a prolog failure closes fsSrc here; failures inside the block loop leave
				// the stream to the caller.
				try {
					SDKBase.checkError(this.SetIFSFileHostTransferProlog(size,fenmefenIFSBlockSize,blocks,SendToCamera,cameraFile));
				} catch {
					fsSrc.Close();
					throw;
				}
			
				for(blockNumber = 0;blockNumber < blocks;blockNumber++)
				{
					// The last block carries only the remainder. copylen is never more than
					// fenmefenIFSBlockSize.
					copylen = (ushort)Math.Min( fenmefenIFSBlockSize,size-blockNumber*fenmefenIFSBlockSize);
					try {
						fsSrc.Read(sBlock,0,copylen);
						// Up to three send attempts per block. Unlike the downloads, nothing is
						// read back per block.
						for(int x = 0; x < 3; x++) {
							rv = this.SetIFSFileHostTransferDataBlock(copylen,blockNumber,sBlock);
							if(rv == 0)
								break;
						}
						SDKBase.checkError(rv);
					} catch {
						this.GetIFSFileHostTransferEpilog(out totalbytes,out totalblks);
						throw;
					}
					// Progress uses the block index before it is incremented. With 4 blocks it
					// reports 0, 25, 50 and 75.
					if(progress != null)
						progress(param,(double)blockNumber/blocks*100);
				}
			
				SDKBase.checkError(this.GetIFSFileHostTransferEpilog(out totalbytes,out totalblks));

				
			}

			/// <summary>
			/// Sends the whole local file and closes the stream in finally, whether the upload
			/// succeeds or throws.
			/// </summary>
			public void SendFile(string localFile, string cameraFile,
			CopyProgress progress, object param){
				uint length;
				
				FileStream fs = File.OpenRead(localFile);
				length = (uint)fs.Length;
				try{
					this.SendFile(fs,length,cameraFile,progress,param);
				} catch {
					throw;
				} finally {
					fs.Close();
				}
			}


			/// <summary>
			/// Writes text as ASCII to a temporary file and uploads it. Characters outside ASCII
			/// are replaced with '?' by ASCIIEncoding. The temporary file is deleted even if the
			/// upload fails.
			/// </summary>
			public void SendFileText(string cameraFile, string text)
			{
				string tempFile = Path.GetTempFileName();
				FileStream fs = File.OpenWrite(tempFile);
				ASCIIEncoding ascii = new ASCIIEncoding();
				byte[] fileStuff = ascii.GetBytes(text);
				fs.Write(fileStuff,0,fileStuff.Length);
				fs.Close();
				try {
					SendFile(tempFile, cameraFile,null,null);
				} finally{
					File.Delete(tempFile);
				}
			}

			/// <summary>
			/// Downloads into a temporary file and returns its bytes decoded as ASCII. Any download
			/// failure is swallowed: the temporary file is deleted and null is returned.
			/// </summary>
			public string RecvFileText(string cameraFile)
			{
				string tempFile = Path.GetTempFileName();

				try {
                    RecvFile(cameraFile, tempFile, null, null);
				} catch {
					File.Delete(tempFile);
					return null;
				}
				
				FileStream fs = File.OpenRead(tempFile);
				ASCIIEncoding ascii = new ASCIIEncoding();
				byte[] fileStuff = new byte[fs.Length];
				fs.Read(fileStuff,0,fileStuff.Length);
				string ret = ascii.GetString(fileStuff,0,fileStuff.Length);
				fs.Close();
				File.Delete(tempFile);
					
				return ret;
			}			

			/// <summary>
			/// Passed as the object parameter of CopyProgress so that one file's percentage can be
			/// mapped into a whole pack's percentage.
			/// </summary>
			private struct packProgressStruct{
				public Object param;
				public double weight;
				public double offset;
				public CopyProgress innerProgress;
			}

			/// <summary>
			/// Reports offset + weight * progress. Example: offset 10 and weight 0.5 turn an inner
			/// 40 into 30.
			/// </summary>
			private void packProgress(object param, double progress){
				packProgressStruct prog = (packProgressStruct)param;

				if(prog.innerProgress != null)
					prog.innerProgress( prog.param, prog.offset + prog.weight*progress);

			}
			
			/// <summary>
			/// Uploads every entry of a pack file. Each entry is a length byte, that many ASCII
			/// name bytes, a four-byte size read with BitConverter, and then the data. SendFile
			/// reads that data straight from the same stream, which leaves the position at the next
			/// entry.
			/// </summary>
			public void UploadPack(string packFile, CopyProgress progress, object param)
			{
				uint size;
				FileStream fs;
				byte[] buf = new byte[128];
				string rcvFile;
				ASCIIEncoding strConv = new ASCIIEncoding();
				packProgressStruct packProg;
				packProg = new packProgressStruct();
				packProg.param = param;
				packProg.innerProgress = progress;

				fs = File.OpenRead(packFile);

				fs.Read(buf,0,4);

				// Rejects the file unless its first four bytes equal the expected marker value;
				// the stream is closed before throwing.
				if(BitConverter.ToUInt32(buf,0) != 0x4B434150)
				{
					fs.Close();
					throw new ApplicationException("Not a pack file.");
				}

				while(fs.Position < fs.Length) {
					try{
						fs.Read(buf,0,1);
						// The name is read after the length byte into the 128-byte buffer, so a name
						// can be at most 127 bytes; a longer one throws.
						fs.Read(buf,1,buf[0]);
						rcvFile = strConv.GetString(buf,1,buf[0]);
						fs.Read(buf,0,4);
						size = BitConverter.ToUInt32(buf,0);

						// offset is how far into the pack the entry's data starts, in percent.
						// weight is the entry's share of the pack length, so an inner 0 to 100
						// covers that share.
						packProg.offset = (double)fs.Position * 100 / (double)fs.Length;
						packProg.weight = (double)size / (double)fs.Length;

						SendFile(fs, size, rcvFile, new CopyProgress(packProgress),packProg);
					} catch {
						fs.Close();
						throw;
					}
				}
				fs.Close();
			}

			/// <summary>
			/// Builds a pack in the format UploadPack reads. The first pass sums the file sizes;
			/// the second writes each name length, name and size, then lets RecvFile append the
			/// data to the same stream. The caller's cameraFiles array is changed in place by the
			/// slash conversion.
			/// </summary>
			public void DownloadPack(string packFile, string[] cameraFiles, 
				CopyProgress progress, object param )
			{
				uint totalSize=0, fileSize;
				FileStream fs;
				ASCIIEncoding strConv = new ASCIIEncoding();
				byte[] buf = new byte[128];
				packProgressStruct packProg;
				packProg = new packProgressStruct();

				packProg.param = param;
				packProg.innerProgress = progress;

				for(int i = 0; i < cameraFiles.Length; i++)
				{
					cameraFiles[i] = cameraFiles[i].Replace("/","\\");
				}
			
				foreach(string cameraFile in cameraFiles)
				{
					this.ActiveFile = cameraFile;
					// Each size is read right after ActiveFile is set to that file; unless the
					// file info is cached, FileInfo.Size re-queries.
					totalSize += this.FileInfo.Size;
				}
			
				fs = File.Create(packFile);

				fs.Write(BitConverter.GetBytes(0x4B434150),0,4);
			
				foreach(string cameraFile in cameraFiles)
				{
					this.ActiveFile = cameraFile;
					fileSize = this.FileInfo.Size;

					try{
						// The name length is stored in a single byte; a longer name throws.
						buf[0] = checked((byte)strConv.GetByteCount(cameraFile));
						strConv.GetBytes(cameraFile,0,buf[0],buf,1);
						fs.Write(buf,0,buf[0]+1);
						fs.Write(BitConverter.GetBytes(fileSize),0,4);
					
						// The offset divides the current pack position, which includes the header
						// and names, by totalSize, which counts data bytes only.
						packProg.offset = (double)fs.Position*100/(double)totalSize;
						packProg.weight = (double)fileSize/(double)totalSize;
						RecvFile(cameraFile, fs, new CopyProgress(packProgress), packProg);
					} catch {
						fs.Close();
						throw;
					}
				}
				fs.Close();
			}

			/// <summary>
			/// Both SourceName and DestinationName are set before RenameFile, which takes no
			/// arguments.
			/// </summary>
			public void RenameNode(string oldName, string newName)
			{
				oldName = oldName.Replace("/","\\");
				newName = newName.Replace("/","\\");
				this.SourceName = oldName;
				this.DestinationName = newName;
				this.RenameFile();
			}
			
			public void RemoveNode(string node)
			{
				node = node.Replace("/","\\");
				this.ActiveFile = node;
				this.DeleteFile();
			}

			/// <summary>
			/// Gives the path a trailing backslash, as GetDirEntries does, and stores it in
			/// ActiveDirectory for the parameterless overload.
			/// </summary>
			public void CreateDirectory(string dir)
			{
				dir = dir.Replace("/","\\");
				if(!dir.EndsWith("\\")){
					dir += "\\";
				}
				ActiveDirectory = dir;
				CreateDirectory();
			}

			/// <summary>
			/// Each property re-reads all values from the native call unless CacheRead has run.
			/// CacheRead takes one snapshot, which is served until CacheClear or CacheWrite. Write
			/// does nothing, so CacheWrite only drops the cache.
			/// </summary>
			public class DirectoryInfoData{

				private uint numFiles;
				private uint numBytes;
				private uint modTime;
				private uint accessTime;
				
				public int id = -1;
				private bool cache;

				private void Read(){
					SDKBase.checkError(fenmefenGetIFSDirectoryInfo(id,out numFiles,out numBytes,
						out modTime,out accessTime));
				}

				private void Write(){}

				public void CacheRead(){
					this.Read();
					cache = true;
				}
				public void CacheWrite(){
					cache = false;
					this.Write();
				}
				public void CacheClear(){
					cache = false;
				}

				public uint NumFiles {
					get  {
						if(!cache){
							this.Read();
						}
						return numFiles;
					}
				}

				public uint NumBytes {
					get {
						if(!cache){
							this.Read();
						}
						return numBytes;
					}
				}

				public DateTime ModifyTime {
					get {
						if(!cache){
							this.Read();
						}
						return Utility.DateTimeFromTime_t(modTime);
					}
				}
				public DateTime AccessTime {
					get {
						if(!cache){
							this.Read();
						}
						return Utility.DateTimeFromTime_t(accessTime);
					}
				}
			}
			
			private DirectoryInfoData directoryInfo = new DirectoryInfoData();

			public DirectoryInfoData DirectoryInfo {
				get {
					return this.directoryInfo;
				}
			}


			/// <summary>
			/// Same caching pattern as DirectoryInfoData, for one file's size and times.
			/// </summary>
			public class FileInfoData{

				private uint size;
				private uint modTime;
				private uint accessTime;
				public int id = -1;
				private bool cache;

				private void Read(){
					SDKBase.checkError(fenmefenGetIFSFileInfo(id,out size,out modTime,out accessTime));
				}

				private void Write(){}

				public void CacheRead(){
					this.Read();
					cache = true;
				}
				public void CacheWrite(){
					cache = false;
					this.Write();
				}
				public void CacheClear(){
					cache = false;
				}

				public uint Size {
					get  {
						if(!cache){
							this.Read();
						}
						return size;
					}
				}

				public DateTime ModifyTime {
					get {
						if(!cache){
							this.Read();
						}
						return Utility.DateTimeFromTime_t(modTime);
					}
				}
				public DateTime AccessTime {
					get {
						if(!cache){
							this.Read();
						}
						return Utility.DateTimeFromTime_t(accessTime);
					}
				}
			}
			private FileInfoData fileInfo = new FileInfoData();

			public FileInfoData FileInfo {
				get {
					return this.fileInfo;
				}
			}

			/// <summary>
			/// Same caching pattern, for drive values. The drive name comes back through a pinned
			/// 256-byte buffer.
			/// </summary>
			public class DriveInfoData{
				private string name;

				private uint size;
				private uint volType;
				private uint sectorSize,numSectors;
				private uint availableSectors,numUsedSectors;
				private uint recycleSectors;
				private uint flashType;
				private uint wearCount;
				private uint freeSpace;
				public int id = -1;
				private bool cache;

				private void Read(){
					byte[] tempName = new byte[256];
					GCHandle gch;
					ASCIIEncoding e = new ASCIIEncoding();
					
					// The buffer is zeroed before the call and the handle is freed in finally. The
					// name is decoded afterwards up to the length ByteStrLen returns.
					Zero(tempName,256);
					gch = GCHandle.Alloc(tempName,GCHandleType.Pinned);

					try {
						SDKBase.checkError(fenmefenGetIFSDriveInfo(id,gch.AddrOfPinnedObject(), out volType,
							out sectorSize,out numSectors,out availableSectors,out numUsedSectors,
							out recycleSectors,out flashType,out wearCount));

						// Derived values. Example: sectorSize 512 and numSectors 2000 give a size
						// of 1,024,000.
						size = sectorSize*numSectors;
						freeSpace = sectorSize*availableSectors;

					}catch {
						throw;
					}finally{
						gch.Free();
					}
					name = e.GetString(tempName,0,ByteStrLen(tempName,256));
				}

				private void Write(){}

				public void CacheRead(){
					this.Read();
					cache = true;
				}
				public void CacheWrite(){
					cache = false;
					this.Write();
				}
				public void CacheClear(){
					cache = false;
				}

				public string Name {
					get {
						if(!cache){
							this.Read();
						}
						return name;
					}
				}
			
				public uint VolumeType {
					get {
						if(!cache)
							this.Read();
						return volType;
					}
				}
			
				public uint SectorSize {
					get {
						if(!cache)
							this.Read();
						return sectorSize;
					}
				}

				public uint NumSectors {
					get {
						if(!cache)
							this.Read();
						return numSectors;
					}
				}

				public uint AvailableSectors {
					get {
						if(!cache)
							this.Read();
						return availableSectors;
					}
				}

				public uint RecycleSectors {
					get {
						if(!cache)
							this.Read();
						return recycleSectors;
					}
				}

				public uint FlashType {
					get {
						if(!cache)
							this.Read();
						return flashType;
					}
				}

				public uint WearCount {
					get {
						if(!cache)
							this.Read();
						return wearCount;
					}
				}

				public uint Size {
					get {
						if(!cache)
							this.Read();
						return size;
					}
				}

				public uint FreeSpace {
					get {
						if(!cache)
							this.Read();
						return freeSpace;
					}
				}
				

			}
			
			private DriveInfoData driveInfo = new DriveInfoData();

			public DriveInfoData DriveInfo {
				get {
					return this.driveInfo;
				}
			}

			/// <summary>
			/// Judges existence by whether reading FileInfo.Size throws. Any exception gives false,
			/// whatever its cause.
			/// </summary>
			public bool FileExists(string path){
				this.ActiveFile = path;
				try{
					Object o = FileInfo.Size;
					return true;
				} catch{
					return false;
				}	
			}

			private delegate int GenericStringProperty(int id, IntPtr sz);

			/// <summary>
			/// Passes id to the native update call; the result goes through checkError like the
			/// other calls.
			/// </summary>
			public void UpdatePowerBrdSoftware(){

				SDKBase.checkError(ApacheSDK.FileSystem.fenmefenIfsCmdUpdatePwrbrdSw(id));

			}

		}
    }
}
