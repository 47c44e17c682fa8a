/// <summary>
/// A footgear entry of the customization tab: shown and equipped as ItemDisplay does for its type.
/// </summary>
public class ItemDisplayFootgear : ItemDisplay
{
}
