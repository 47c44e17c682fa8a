// Stand-in for UMA's SlotLibrary (UMA character plug-in, not available here): the slot assets known to
// the scene, looked up by slot name once UpdateDictionary has indexed them.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class SlotLibrary : MonoBehaviour
	{
		public List<SlotDataAsset> slotElementList = new List<SlotDataAsset>();
		private Dictionary<string, SlotDataAsset> slotDictionary = new Dictionary<string, SlotDataAsset>();

		public void AddSlotAsset(SlotDataAsset slot)
		{
			slotElementList.Add(slot);
		}

		public void UpdateDictionary()
		{
			slotDictionary.Clear();
			foreach (SlotDataAsset slot in slotElementList)
			{
				slotDictionary[slot.slotName] = slot;
			}
		}

		public bool ContainsSlot(string name)
		{
			return slotDictionary.ContainsKey(name);
		}

		// A slot that is not in the library throws, as a missing asset does.
		public SlotData InstantiateSlot(string slotName)
		{
			return new SlotData(slotDictionary[slotName]);
		}
	}
}
