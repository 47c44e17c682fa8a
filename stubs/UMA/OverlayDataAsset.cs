// Stand-in for UMA's OverlayDataAsset (UMA character plug-in, not available here): an overlay asset as
// the asset-bundle stand-in hands it out; only its name (Object.name) is kept.
namespace UMA
{
	public class OverlayDataAsset : UnityEngine.Object
	{
	}
}
