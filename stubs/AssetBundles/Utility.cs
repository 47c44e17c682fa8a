// Stand-in for the AssetBundles package's Utility (Unity asset-bundle helper scripts, not available here):
// the platform folder name the bundles are served under. The stand-in always serves the Android build.
namespace AssetBundles
{
	public class Utility
	{
		public static string GetPlatformName()
		{
			return "Android";
		}
	}
}
