// Stand-in for UMA's OverlayData (UMA character plug-in, not available here): one overlay (texture layer)
// on a slot, with its name and tint.
using UnityEngine;

namespace UMA
{
	public class OverlayData
	{
		public OverlayDataAsset asset;
		public string overlayName;
		public Color color = Color.white;

		public OverlayData(OverlayDataAsset asset)
		{
			this.asset = asset;
			overlayName = asset.overlayName;
		}
	}
}
