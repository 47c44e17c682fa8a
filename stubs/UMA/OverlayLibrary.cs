// Stand-in for UMA's OverlayLibrary (UMA character plug-in, not available here): the overlay assets known
// to the scene, looked up by overlay name once UpdateDictionary has indexed them.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class OverlayLibrary : MonoBehaviour
	{
		public List<OverlayDataAsset> overlayElementList = new List<OverlayDataAsset>();
		private Dictionary<string, OverlayDataAsset> overlayDictionary = new Dictionary<string, OverlayDataAsset>();

		public void AddOverlayAsset(OverlayDataAsset overlay)
		{
			overlayElementList.Add(overlay);
		}

		public void UpdateDictionary()
		{
			overlayDictionary.Clear();
			foreach (OverlayDataAsset overlay in overlayElementList)
			{
				overlayDictionary[overlay.overlayName] = overlay;
			}
		}

		public bool ContainsOverlay(string name)
		{
			return overlayDictionary.ContainsKey(name);
		}

		// An overlay that is not in the library throws, as a missing asset does.
		public OverlayData InstantiateOverlay(string name)
		{
			return new OverlayData(overlayDictionary[name]);
		}

		public OverlayData InstantiateOverlay(string name, Color color)
		{
			OverlayData overlay = InstantiateOverlay(name);
			overlay.color = color;
			return overlay;
		}
	}
}
