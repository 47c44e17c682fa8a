using UnityEngine;
using System.Text;

/// <summary>
/// One attack move from the attack listing.
/// </summary>
public class AttackData
{
	public string id;
	public string nameKey;//Localization key of the name
	public string descKey;//Localization key of the description
	public string attackNature;//Technique, e.g. "ComboStrike"
	public float attackMultiplier;//Strength: 1 is a normal hit, 2 doubles it
	public int unlockLevel;//Character level that unlocks the move

	public AttackData(string id, string nameKey, string descKey, string attackNature, float attackMultiplier, int unlockLevel)
	{
		this.id = id;
		this.nameKey = nameKey;
		this.descKey = descKey;
		this.attackNature = attackNature;
		this.attackMultiplier = attackMultiplier;
		this.unlockLevel = unlockLevel;
	}

	/// <summary>
	/// Looked up on each read, not cached.
	/// </summary>
	public string localizedName
	{
		get { return Localization.Get(nameKey); }
	}

	public string localizedDesc
	{
		get { return Localization.Get(descKey); }
	}

	/// <summary>
	/// The technique with a space before each inner capital: "ComboStrike" reads "Combo Strike".
	/// </summary>
	public string attackNatureWithSpace
	{
		get
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < attackNature.Length; i++)
			{
				// i > 0 keeps a leading capital from getting a space. Every later capital gets
				// one, so "ABC" reads "A B C".
				if (i > 0 && char.IsUpper(attackNature[i]))
				{
					sb.Append(' ');
				}
				sb.Append(attackNature[i]);
			}
			return sb.ToString();
		}
	}
}
