/*
 * Checks Discovery's listing calls, which return Success with a name for each index until a
 * non-success status ends the list, plus the availability and refresh checks.
 */
using System;
using System.Collections.Generic;
using PrinoTec;
using Xunit;
using Error = PrinoTec.BRARETIATypes.braretia_Error;

namespace GALTARIA.Tests
{
	public class DiscoveryTests
	{
		delegate Error Lister(ref string name, int index);

		/// <summary>
		/// Asks for indexes 0, 1, 2 and so on, using the count collected so far, and leaves in end
		/// the status that stopped the loop.
		/// </summary>
		static List<string> All(Lister list, out Error end)
		{
			List<string> names = new List<string>();
			string name = null;
			while ((end = list(ref name, names.Count)) == Error.braretia_Success)
				names.Add(name);
			return names;
		}

		[Fact]
		public void InterfacesAreListedUntilAnErrorEndsTheList()
		{
			Error end;
			Assert.Equal(new[] { "vid_cl,Camera Link video", "vid_gige,GigE video" }, All(Discovery.GetVideoIF, out end));
			Assert.Equal(Error.braretia_IndexOutOfRange, end);
			Assert.Equal(new[] { "ctl_serial,Serial control", "ctl_eth,Ethernet control" }, All(Discovery.GetControlIF, out end));
			Assert.Equal(new[] { "cfg_file,Configuration file" }, All(Discovery.GetConfigIF, out end));
		}

		[Fact]
		public void GetIFDeviceGivesTheCamerasOfAnInterfaceInAnyCase()
		{
			Error end;
			// The interface name matches whatever its case, and this list ends with NoDevice
			// rather than IndexOutOfRange.
			Assert.Equal(new[] { "CAM-0", "CAM-2" }, All((ref string device, int index) => Discovery.GetIFDevice("VID_Cl", ref device, index), out end));
			Assert.Equal(Error.braretia_NoDevice, end);
		}

		[Fact]
		public void IsAvailableAndRefreshDeviceList()
		{
			// A feature name is checked per interface.
			Assert.Equal(Error.braretia_Success, Discovery.IsAvailable("vid_gige", "SetPacketSize"));
			Assert.Equal(Error.braretia_NotAvailable, Discovery.IsAvailable("vid_cl", "SetPacketSize"));
			Assert.Equal(Error.braretia_Success, Discovery.RefreshDeviceList("ctl_eth"));
			Assert.Equal(Error.braretia_UnknownInterface, Discovery.RefreshDeviceList("usb"));
		}
	}
}
