/// <summary>
/// A headgear entry of the customization tab: shown and equipped as ItemDisplay does for its type.
/// </summary>
public class ItemDisplayHeadgear : ItemDisplay
{
}
