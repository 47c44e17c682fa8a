// Stand-in for UMA's SlotDataAsset (UMA character plug-in, not available here): a slot asset as the
// asset-bundle stand-in hands it out, holding only the slot name its callers read.
namespace UMA
{
	public class SlotDataAsset : UnityEngine.Object
	{
		public string slotName;
	}
}
