using System;

namespace GALTARIA
{
	public class SDKBase
	{
		/// <summary>
		/// Every native call returns 0 on success; any other code becomes an exception that
		/// carries the code.
		/// </summary>
		public static void checkError(int code)
		{
			if (code != 0)
				throw new ApplicationException("GALTARIA error " + code);
		}
	}
}
