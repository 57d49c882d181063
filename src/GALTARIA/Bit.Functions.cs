/*
 * Bit sends one camera's built-in test calls straight to the native layer, with no caching: each
 * property get or set is one call, and every nonzero status throws through checkError. The ID
 * setter copies the id into the BitObject and BitStatus records, so all three use the same camera.
 * GetStatus pins the caller's buffer while the native side writes into it, and the uint[] overload
 * reads 96 bytes and splits them into 24 words.
 */
using System;
using System.Runtime.InteropServices;

namespace GALTARIA
{
	public partial class ApacheSDK
	{
		public partial class Bit
		{
			public ApacheSDK apache;
			
			/// <summary>
			/// Write-only; until it is set, id stays -1 and every call passes -1.
			/// </summary>
			public int ID {
				set {
					this.id = value;
					bitObject.id = this.id;
					bitStatus.id = this.id;
				}
			}
			
			public void Ping(){
				SDKBase.checkError(iacfPingBIT(id));
			}
			
			public HotlinkBistType HotLinkBIST {
				get {
					int hotLinkBist = 0;
					SDKBase.checkError(ApacheSDK.iacfGetBITHotLinkBist(id,out hotLinkBist));
					return (HotlinkBistType)hotLinkBist;
				}
				set {
					SDKBase.checkError(ApacheSDK.iacfSetBITHotLinkBist(id,(int)value));
				}
			}
			
			public HotlinkInternExternType HotLinkInternExternMode {
				get {
					int hotLinkMode = 0;
					SDKBase.checkError(ApacheSDK.iacfGetBITHotLinkMode(id,out hotLinkMode));
					return (HotlinkInternExternType)hotLinkMode;
				}
				set {
					SDKBase.checkError(ApacheSDK.iacfSetBITHotLinkMode(id,(int)value));
				}
			}
			
			public byte Index {
				get {
					byte idx = 0;
					SDKBase.checkError(ApacheSDK.iacfGetBITIndex(id,out idx));
					return idx;
				}
				set {
					SDKBase.checkError(ApacheSDK.iacfSetBITIndex(id,value));
				}
			}
			
			public void GetStatus(ref byte[] data){
				// Pinning keeps the array from moving while native code writes to its address; the
				// handle is freed on both the failing and the succeeding path.
				GCHandle gch = GCHandle.Alloc(data,GCHandleType.Pinned);
				try {
                    SDKBase.checkError(
						iacfGetBITStatus(id, gch.AddrOfPinnedObject()));
				}catch{
					gch.Free();
					throw;
				}
				gch.Free();
			}

			public void GetStatus(ref uint[] data){
				// data must hold at least 24 entries; bytes 4 to 7 become data[1], decoded in the
				// machine's byte order.
				int length = 24;
				byte[] d = new byte[length * 4];
				GetStatus(ref d);
				for(uint x = 0; x < length; x++)
				{
					data[x] = BitConverter.ToUInt32(d,(int)x*4);
				}
			}
			
			public partial class BitStatusData {
				protected bool cache;
				protected uint nucFpgaFirmwareFlash;
				protected uint nucFpgaFlash,nucFpgaSdram,nucFpgaSram,nucFpgaReg;
				protected uint vidFpgaFirmwareFlash,vidFpgaFirmwareLoad1,vidFpgaFirmwareLoad2;
				protected uint vidFpgaSymbology,vidFpgaDac,vidFpgaReg;
				protected uint dspFlash,dspSdram,dspInternalRam;
				protected uint biasDac,fpaVoltageSwing,preampChannel,preampReference,flagTESetpoint;
				protected uint dewarCoolDown,dewarSteadyState;
				protected uint SerialCom,externalSync;

				
				/// <summary>
				/// Makes the same native read as Bit.GetStatus, using this record's own id, which
				/// Bit.ID sets.
				/// </summary>
				public void GetStatus(ref byte[] data){
					GCHandle gch = GCHandle.Alloc(data,GCHandleType.Pinned);
					try {
						SDKBase.checkError(
							iacfGetBITStatus(id,gch.AddrOfPinnedObject()));
					}catch{
						gch.Free();
						throw;
					}
					gch.Free();
				}
			}
			
			private BitStatusData bitStatus = new BitStatusData();			
			private BitObjectData bitObject = new BitObjectData();
			private int id = -1;

			public BitStatusData BitStatus {
				get {
					return this.bitStatus;
				}
			}
			
			public BitObjectData BitObject {
				get {
					return this.bitObject;
				}
			}

			public void StartBit(){
				SDKBase.checkError(
					iacfBitCmdInitiate(id));
			}
			
			public void AbortBit(){
				SDKBase.checkError(
					iacfBitCmdAbort(id));
			}
			
		}
	}
}
