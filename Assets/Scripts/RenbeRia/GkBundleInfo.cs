/*
 * Holds the extension added to bundle file names when loader and manager build paths.
 */
namespace RenbeRia
{
	#region - [Bundle static info] -

	public class GkBundleInfo
	{
		public static string	BUNDLE_EXT			= ".gab";
	}

	#endregion
	
}
