// Stand-in for UMA's SlotData (UMA character plug-in, not available here): one slot of an avatar's
// recipe, its asset and the overlays drawn on it, kept in order.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class SlotData
	{
		public SlotDataAsset asset;
		private List<OverlayData> overlayList = new List<OverlayData>();

		public SlotData(SlotDataAsset asset)
		{
			this.asset = asset;
		}

		public void AddOverlay(OverlayData overlay)
		{
			overlayList.Add(overlay);
		}

		public void SetOverlayList(List<OverlayData> overlays)
		{
			overlayList = overlays;
		}

		public List<OverlayData> GetOverlayList()
		{
			return overlayList;
		}

		public void RemoveOverlay(string overlayName)
		{
			overlayList.RemoveAll(o => o.overlayName == overlayName);
		}

		public void SetOverlayColor(Color color, string overlayName)
		{
			foreach (OverlayData overlay in overlayList)
			{
				if (overlay.overlayName == overlayName)
				{
					overlay.color = color;
				}
			}
		}
	}
}
