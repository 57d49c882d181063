using System;
using System.Runtime.InteropServices;

namespace PrinoTec {
    /// <summary>
    /// Provides functions for finding which cameras and interfaces are available.
    /// </summary>
    public class Discovery {
        // VIDEO FUNCTIONS
        #region Video Functions
        /// <summary>
        /// this function returns a list of ALL the video interfaces that are supported in BRARETIA.DLL
        /// </summary>
        /// <param name="interfaceName"> iname in [iname,fname] (not case sensitve)</param>
        /// <param name="index">0 to (number of supported algorithms-1)</param>
        [DllImport("PrinoTec.dll", EntryPoint = "GetVideoIF", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error GetVideoIF(ref String interfaceName, Int32 index);
        #endregion

        // CONTROL FUNCTIONS
        #region Control Functions
        /// <summary>
        /// this function returns a list of ALL the control functions that are supported in BRARETIA.DLL
        /// </summary>
        /// <param name="interfaceName"> iname in [iname,fname] (not case sensitve)</param>
        /// <param name="index">0 to (number of supported algorithms-1)</param>
        [DllImport("PrinoTec.dll", EntryPoint = "GetControlIF", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error GetControlIF(ref String interfaceName, Int32 index);
        #endregion

        // CONFIGURATION FUNCTIONS
        #region Configuration Functions
        /// <summary>
        /// this function returns a list of ALL the configuration functions that are supported in BRARETIA.DLL
        /// </summary>
        /// <param name="interfaceName"> iname in [iname,fname] (not case sensitve)</param>
        /// <param name="index">0 to (number of supported algorithms-1)</param>
        [DllImport("PrinoTec.dll", EntryPoint = "GetConfigIF", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error GetConfigIF(ref String interfaceName, Int32 index);
        #endregion

        // DEVICE INTERFACE FUNCTIONS
        #region Device Interface Functions
        /// <summary>
        /// this function returns a device name that supports a given interface (video, control or configuration)
        /// </summary>
        /// <param name="interfaceName">vname, cname or configname</param>
        /// <param name="index">0 to number of cameras-1</param>
        [DllImport("PrinoTec.dll", EntryPoint = "GetIFDevice", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error GetIFDevice(String interfaceName, ref String deviceName, Int32 index);
        #endregion

        // ADDITIONAL FUNCTIONS

        /// <summary>
        /// This function is intended to return information on whether or not a given
        /// optional function is available from a given class.
        /// </summary>
        [DllImport("PrinoTec.dll", EntryPoint = "IsAvailable", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error IsAvailable(String interfaceName, String fxnName);
        
        /// <summary>
        /// This function tells the system to look for new cameras.
        /// </summary>
        [DllImport("PrinoTec.dll", EntryPoint = "RefreshDeviceList", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern BRARETIATypes.braretia_Error RefreshDeviceList(String interfaceName);
    } // end Discovery class
} // end PrinoTec namespace
