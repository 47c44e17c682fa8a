using UnityEngine;

namespace Utilities
{
	/// <summary>
	/// Common base of the game's own MonoBehaviours; MonoSingleton derives from it.
	/// </summary>
	public class EMonoBehaviour : MonoBehaviour
	{
	}
}
