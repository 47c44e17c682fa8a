// Stand-in for UMA's RaceLibrary and RaceData (UMA character plug-in, not available here): the races set
// on the library in the scene, found by name.
using UnityEngine;

namespace UMA
{
	public class RaceData
	{
		public string raceName;
	}

	public class RaceLibrary : MonoBehaviour
	{
		public RaceData[] raceElementList = new RaceData[0];

		// Null when the scene's library has no race of that name.
		public RaceData GetRace(string raceName)
		{
			foreach (RaceData race in raceElementList)
			{
				if (race.raceName == raceName)
				{
					return race;
				}
			}
			return null;
		}
	}
}
