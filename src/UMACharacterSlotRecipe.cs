/// <summary>
/// One UMA slot of a character: the slot number, the slot asset name and the overlay drawn on it.
/// </summary>
public class UMACharacterSlotRecipe
{
	public int slotNumber;
	public string slotName;
	public string overlayName;

	public UMACharacterSlotRecipe(int slotNumber, string slotName, string overlayName)
	{
		this.slotNumber = slotNumber;
		this.slotName = slotName;
		this.overlayName = overlayName;
	}
}
