/*
 * Power sends one camera's power-board calls to the native layer; the switch, DAC count and DAC
 * map each take one call per read or write. DacVoltageData mirrors one DAC's whole record and
 * works in two modes. Uncached, each getter reads the record, and each setter reads it, changes
 * one field and writes all fields back. After CacheRead, accesses touch only the fields until
 * CacheWrite sends them in one call. Power.DacIndex keeps the record's index in step with the
 * board, and ID must be set first.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public class Power
		{
			public ApacheSDK apache;
			private int id = -1;

			const uint iacfIFSBlockSize = 128;
	

			/// <summary>
			/// Write-only; it also gives the DAC record the same id, which stays -1 until this
			/// runs.
			/// </summary>
			public int ID{
				set{
					this.id = value;
					this.dacvoltage.id = id;
				}
			}

			public void Ping(){
				SDKBase.checkError(iacfPingPWR(this.id));
			}

			public enum PowerModeType : int {
				PowerOff, PowerOn
			}
			
			public PowerModeType VoltageSwitch{
				get {
					int powerMode = 0;
					SDKBase.checkError(ApacheSDK.iacfGetPWRFpaPowerSwitch(id,out powerMode));
					return (PowerModeType)powerMode;
				}
				set {
					int powerMode;
					// Only PowerOff maps to 0; PowerOn and any other cast value, say 5, send 1.
					if(value == PowerModeType.PowerOff)
					{
						powerMode = 0;
					} else {
						powerMode = 1;
					}
					
					SDKBase.checkError(ApacheSDK.iacfSetPWRFpaPowerSwitch(id,powerMode));
				}
			}

			public UInt32 TotalDACs{
				get {
					uint DACs = 0;
					SDKBase.checkError(ApacheSDK.iacfGetPWRMaxVoltageDacs(id,out DACs));
					return DACs;
				}
				set {
					SDKBase.checkError(ApacheSDK.iacfSetPWRMaxVoltageDacs(id,value));
				}
			}

			public uint AvailableDacsMap {
				get {
					uint dacsMap = 0;
					SDKBase.checkError(ApacheSDK.iacfGetPWRAvailPwrMap(id,out dacsMap));
					return dacsMap;
				}
				set {
					SDKBase.checkError(ApacheSDK.iacfSetPWRAvailPwrMap(id,value));
				}
			}

			public class DacVoltageData{
				public int id = -1;
				private string voltageId;
				ushort dacIndex;
				int maxLimit;
				int minLimit;
				int readBackVoltage;
				int actualVoltage;
				int gainSF;
				int offsetSF;
				int biasOffset;
				int readBackSF;
				uint biasDelay;
				ushort numBits;
				byte powerOnSeq;
				byte powerOffSeq;
				/// <summary>
				/// Holds names from Read, indexed by DAC; with 10 slots, a DAC index above 9 makes
				/// Read throw IndexOutOfRangeException after the native call.
				/// </summary>
				private string[] dacIds = new string[10];
				/// <summary>
				/// True between CacheRead and CacheWrite or CacheClear; while it is true, property
				/// accesses make no native calls.
				/// </summary>
				private bool cache;

				/// <summary>
				/// Fills every field in one native call. The name is the 32-byte buffer up to its
				/// first zero byte, or all 32 bytes if none is zero.
				/// </summary>
				private void Read(ushort dacId){
					byte[] vId = new byte[32];
					GCHandle gch;
					int len = 0;
					
					gch = GCHandle.Alloc(vId,GCHandleType.Pinned);
					dacIndex = dacId;
					
					try {
						SDKBase.checkError(iacfGetPWRDac(id,out dacIndex,gch.AddrOfPinnedObject(),
							out maxLimit,out minLimit,out readBackVoltage,out actualVoltage,
							out gainSF,out offsetSF,out biasOffset,out numBits,out powerOnSeq,
							out powerOffSeq,out biasDelay,out readBackSF));
					} finally {
						gch.Free();
					}
					for(len = 0; len < 32; len++) {
						if(vId[len] == 0)
							break;
					}
					voltageId = new global::System.Text.ASCIIEncoding().GetString(vId,0,len);
					dacIds[dacIndex] = voltageId;
				}

				private void Write(ushort dacId){
					byte[] vId = new byte[32];
					GCHandle gch;
					ASCIIEncoding e = new global::System.Text.ASCIIEncoding();

					// voltageId must be non-null, so a Read or a VoltageID set must come first. A
					// name of more than 32 ASCII bytes throws ApplicationException with code -1
					// before anything is pinned.
					if(e.GetByteCount(voltageId) > 32)
					{
						SDKBase.checkError(-1);
					}

					for(int x=0;x<32;x++)
					{
						vId[x] = 0;
					}

					// ASCIIEncoding writes '?' for each non-ASCII character, so the byte count
					// checked above equals the character count.
					e.GetBytes(voltageId,0,voltageId.Length,vId,0);

					gch = GCHandle.Alloc(vId,GCHandleType.Pinned);
					dacIndex = dacId;
				
					try {
						int rv;
						// A result of 258 gets one retry after 100 ms. The retry's result, or any
						// other first result, goes through checkError.
						if((rv = iacfSetPWRDac(id,dacIndex,gch.AddrOfPinnedObject(),
							maxLimit,minLimit,readBackVoltage,actualVoltage,
							gainSF,offsetSF,biasOffset,numBits,powerOnSeq,
							powerOffSeq,biasDelay,readBackSF))==258)
						{
							global::System.Threading.Thread.Sleep(100);

                            SDKBase.checkError(
								iacfSetPWRDac(id,dacIndex,gch.AddrOfPinnedObject(),
								maxLimit,minLimit,readBackVoltage,actualVoltage,
								gainSF,offsetSF,biasOffset,numBits,powerOnSeq,
								powerOffSeq,biasDelay,readBackSF)); 
						}
						else
							SDKBase.checkError(rv);
					} catch {
						gch.Free();
						throw;
					}	
				
					gch.Free();
				
				}
				
				public void CacheRead(ushort dacId) {
					// Read runs before the flag is set, so a failed read leaves the record
					// uncached.
					this.Read(dacId);
					this.cache = true;
				}
				public void CacheWrite(ushort dacId) {
					// The flag drops before the write, so if Write throws, later accesses go back
					// to the board.
					this.cache = false;
					this.Write(dacId);
				}
				public void CacheClear() {
					// Pending field edits are not written; the next access re-reads the record
					// over them.
					this.cache = false;
				}
				
				/// <summary>
				/// Makes no native call and picks the DAC that uncached accesses read and write. A
				/// Read replaces it with the index the native call answers.
				/// </summary>
				public ushort DacIndex {
					get {
						return this.dacIndex;
					}
					set {
						this.dacIndex = value;
					}
				}
				
				public string VoltageID {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.voltageId;
					}
					// Uncached, reading first keeps every other field at its board value: setting
					// VoltageID reads the record, replaces the name and writes all fields back.
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.voltageId = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}
				
				/// <summary>
				/// Gives the name that the last Read of that index stored, or null if that index
				/// was never read.
				/// </summary>
				public  string GetDacDescription(int dacIndex)
				{
					return this.dacIds[dacIndex];
				}

				public int MaxLimit {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.maxLimit;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.maxLimit = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int MinLimit {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.minLimit;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.minLimit = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int ReadbackVoltage {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.readBackVoltage;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.readBackVoltage = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int Voltage {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.actualVoltage;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.actualVoltage = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int GainScaleFactor {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.gainSF;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.gainSF = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int OffsetScaleFactor {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.offsetSF;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.offsetSF = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}

				public int BiasOffset {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.biasOffset;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.biasOffset = value;
						if(!this.cache){
							this.Write(this.dacIndex);
						}
					}
				}
				
				public ushort NumBits {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.numBits;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.numBits = value;
						if(!this.cache)
							this.Write(this.dacIndex);
					}
				}
				
				public byte PowerOnSequence {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.powerOnSeq;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.powerOnSeq = value;
						if(!this.cache)
							this.Write(this.dacIndex);
					}
				}
				
				public byte PowerOffSequence {
					get {
						if(!this.cache)
							this.Read(this.dacIndex);
						return this.powerOffSeq;
					}
					set {
						if(!this.cache)
							this.Read(this.dacIndex);
						this.powerOffSeq = value;
						if(!this.cache)
							this.Write(this.dacIndex);
					}
				}
				

			}

			private DacVoltageData dacvoltage = new DacVoltageData();


			/// <summary>
			/// Reads the board's configured DAC and casts it to ushort, so 65537 would give 1. It
			/// then makes that value the record's index, so the next uncached DacVoltage access
			/// uses that DAC.
			/// </summary>
			public ushort DacIndex {
				get {
					uint dacIndex=0;
					SDKBase.checkError(iacfGetPWRConfigDac(id,out dacIndex));
					DacVoltage.DacIndex = (ushort)dacIndex;
					return DacVoltage.DacIndex;
				}
				// The record's index changes before the board call, so it keeps the new value even
				// if the call throws.
				set {
					DacVoltage.DacIndex = value;
					SDKBase.checkError(iacfSetPWRConfigDac(id,DacVoltage.DacIndex));
				}
			}

			public DacVoltageData DacVoltage {
				get {
					return this.dacvoltage;
				}
			}
			
		}
	}
}
