// Stand-in for UMA's UMAData (UMA character plug-in, not available here): an avatar's data, whose recipe
// keeps the race, DNA and the slot array the avatar is built from.
using System.Collections.Generic;

namespace UMA
{
	public class UMAData
	{
		public class UMARecipe
		{
			public RaceData raceData;
			public List<UMADnaBase> dnaValues = new List<UMADnaBase>();
			public SlotData[] slotDataList { get; set; } = new SlotData[0];

			public void SetRace(RaceData race)
			{
				raceData = race;
			}

			public void AddDna(UMADnaBase dna)
			{
				dnaValues.Add(dna);
			}

			// Overlays of the same name on different slots become one shared overlay, so they are drawn
			// (and tinted) once.
			public void MergeMatchingOverlays()
			{
				Dictionary<string, OverlayData> merged = new Dictionary<string, OverlayData>();
				foreach (SlotData slot in slotDataList)
				{
					if (slot == null) continue;
					List<OverlayData> overlays = slot.GetOverlayList();
					for (int i = 0; i < overlays.Count; i++)
					{
						OverlayData first;
						if (merged.TryGetValue(overlays[i].overlayName, out first))
							overlays[i] = first;
						else
							merged.Add(overlays[i].overlayName, overlays[i]);
					}
				}
			}
		}

		public UMARecipe umaRecipe = new UMARecipe();
		public UMAGeneratorBase umaGenerator;

		public SlotData GetSlot(int index)
		{
			return umaRecipe.slotDataList[index];
		}
	}
}
