namespace PrinoTec {
    public class BRARETIATypes {
        /// <summary>
        /// The status every Discovery call returns.
        /// </summary>
        public enum braretia_Error : int {
            braretia_Success = 0,
            braretia_IndexOutOfRange = 1,
            braretia_NoDevice = 2,
            braretia_NotAvailable = 3,
            braretia_UnknownInterface = 4
        }
    }
}
