// Stand-in for UMA's OverlayDataAsset (UMA character plug-in, not available here): an overlay asset as
// the asset-bundle stand-in hands it out, holding only the overlay name its callers look up.
namespace UMA
{
	public class OverlayDataAsset : UnityEngine.Object
	{
		public string overlayName;
	}
}
