// Stand-in for UMA's UMADynamicAvatar (UMA character plug-in, not available here): the avatar component.
// Building the mesh is not rebuilt: an update records the recipe's slots and overlays as built, and the
// first build gives the avatar its Animator, as the generator does.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class UMADynamicAvatar : MonoBehaviour
	{
		public UMAData umaData;
		public UMAGeneratorBase umaGenerator;
		public RuntimeAnimatorController animationController;

		// What the last build made, per slot index: the slot name and its overlay names (null: empty).
		public string[] builtSlots = new string[0];
		public List<string>[] builtOverlays = new List<string>[0];
		public int buildCount;

		public void Initialize()
		{
			if (umaData == null)
			{
				umaData = new UMAData();
			}
		}

		public void UpdateNewRace()
		{
			if (GetComponent<Animator>() == null)
			{
				gameObject.AddComponent<Animator>();
			}
			Build();
		}

		public void UpdateSameRace()
		{
			Build();
		}

		void Build()
		{
			SlotData[] slots = umaData.umaRecipe.slotDataList;
			builtSlots = new string[slots.Length];
			builtOverlays = new List<string>[slots.Length];
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i] == null) continue;
				builtSlots[i] = slots[i].asset.slotName;
				builtOverlays[i] = slots[i].GetOverlayList().ConvertAll(o => o.overlayName);
			}
			buildCount++;
		}
	}
}
