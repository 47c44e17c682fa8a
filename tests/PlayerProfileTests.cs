/*
 * Drives the shared PlayerDataController through a fresh profile from GameStart.NewPlayer, changes
 * it, then calls GameStart.Restart and reads the values back, so each test checks both the live
 * result and what survives a reload. Every test begins with NewPlayer so no state carries over
 * from an earlier test through the singleton. The expected numbers fix the progression rules: 100
 * exp from level 1 to 2 and 180 more to level 3, 3 gold per level-up, a team of 18 with 3 active,
 * and stat upgrade prices and limits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerProfileTests
{
	/// <summary>
	/// Re-read on each access so a test always sees the controller that is current after NewPlayer
	/// or Restart.
	/// </summary>
	PlayerDataController pdata { get { return PlayerDataController.instance; } }

	[Fact]
	public void NewPlayerLevelsUpAndBuildsATeamThatSurvivesARestart()
	{
		GameStart.NewPlayer();
		Assert.Equal(5, pdata.gold);
		Assert.Equal(1, pdata.userLevel);
		Assert.Equal(0, pdata.GetTeamMembersCount);

		// AddMemberDefaultGang takes the gang chosen here, and for gang 2 the main member's model
		// is expected to be Joey.
		pdata.gangIndex = 2;
		CharacterData first = pdata.AddMemberDefaultGang("Max Power");
		// Trace from level 1: 100 exp reach level 2 and 180 more reach level 3, which leaves the
		// 10 asserted below. Each level adds 3 gold, so gold goes from 5 to 11.
		Assert.True(pdata.AddUserExp(290));

		// Restart reloads the profile from storage, so the asserts below check saved values,
		// including a member uid that is unchanged.
		GameStart.Restart();
		Assert.Equal(3, pdata.userLevel);
		Assert.Equal(10f, pdata.userExp);
		Assert.Equal(11, pdata.gold);
		Assert.Equal("Max Power", pdata.GetMainMember.userName);
		Assert.Equal("Joey", pdata.GetMainMember.modelName);
		Assert.Equal(first.uid, pdata.GetMainMember.uid);
	}

	[Fact]
	public void AddUserExpBelowTheNextLevelGainsNoLevel()
	{
		GameStart.NewPlayer();
		// 99 is one short of the 100 needed at level 1, so no level is gained. The next single
		// point levels up, resets exp to 0, keeps the old level in prevLevel and raises gold from
		// 5 to 8.
		Assert.False(pdata.AddUserExp(99));
		Assert.True(pdata.AddUserExp(1));
		Assert.Equal(2, pdata.userLevel);
		Assert.Equal(0f, pdata.userExp);
		Assert.Equal(1, pdata.prevLevel);
		Assert.Equal(8, pdata.gold);

		// Bonus levels from the level pack count once: a level-up raises the stored level alone.
		pdata.bonusPlayerLevels = 2;
		// From level 2 with 0 exp, the expected level is 5 rather than 7.
		Assert.True(pdata.AddUserExp(460));
		Assert.Equal(5, pdata.userLevel);
	}

	[Fact]
	public void TheFirstThreeMembersAreActiveAndThe19thGoesToTheReserve()
	{
		GameStart.NewPlayer();
		pdata.gangIndex = 0;
		List<CharacterData> added = new List<CharacterData>();
		// Nineteen members go into gang 0. The first three become active, members 0 to 17 fill the
		// team, and the nineteenth, Member 18, goes to the reserve.
		for (int i = 0; i < 19; i++)
		{
			added.Add(pdata.AddMember(0, "Member " + i));
		}
		// Adding the first member again must not take a second slot, so the team count stays at
		// 18.
		pdata.AddMember(added[0]);

		GameStart.Restart();
		Assert.Equal(18, pdata.GetTeamMembersCount);
		Assert.Equal(3, pdata.GetActiveMembersCount);
		Assert.Equal(new[] { "Member 0", "Member 1", "Member 2" }, Enumerable.Range(0, 3).Select(i => pdata.GetActiveMember(i).userName));
		// Member 3 is on the team but is not among the three active members.
		Assert.False(pdata.IsActiveMember(added[3].uid));
		Assert.Equal(1, pdata.GetReserveMembersCount);
		Assert.Equal("Member 18", pdata.GetReserveMember(0).userName);
	}

	[Fact]
	public void AddActiveMemberPutsANewCharacterInTheTeamAsActive()
	{
		GameStart.NewPlayer();
		// The character is built outside the controller with a fresh uid and handed straight to
		// AddActiveMember, whereas AddMember creates the character itself.
		pdata.AddActiveMember(CharacterListingData.instance.CreateCharacter(0, pdata.GetRandomUID(), "Rookie"));

		GameStart.Restart();
		Assert.Equal(1, pdata.GetTeamMembersCount);
		Assert.Equal("Rookie", pdata.GetActiveMember(0).userName);
	}

	[Fact]
	public void InventoryAndPetsAreBookedEquippedAndUnequipped()
	{
		GameStart.NewPlayer();
		pdata.gangIndex = 0;
		CharacterData cdata = pdata.AddMember(0, "Max Power");
		// Two copies of one headgear plus a UB0001 item go into the inventory. The headgear type
		// count of 2 below shows that UB0001 is not counted as headgear.
		pdata.AddItemToInventory("HG0002");
		pdata.AddItemToInventory("HG0002");
		pdata.AddItemToInventory("UB0001");
		// The inventory maps generated instance keys to item IDs, so the key of one HG0002 copy is
		// found by its value.
		string capID = pdata.inventory.First(e => e.Value == "HG0002").Key;
		// Equipping needs both the controller's item-to-character map and the character's own
		// slot, and each is saved separately before the restart.
		pdata.SetItemInItemCharacterMap(capID, cdata.uid);
		cdata.SetItem(ItemType.Headgear, capID);
		cdata.SaveItems();
		pdata.SaveInventory();
		pdata.AddPet("PT0001");
		pdata.AddPet("PT0001");
		// Pets are linked the same way: petOwners ties the pet key to its owner, and equippedPet
		// on the character points back to the pet.
		string petID = pdata.ownedPets.Keys.First();
		pdata.petOwners[petID] = cdata.uid;
		pdata.SaveOwnedPets();
		cdata.equippedPet = petID;
		cdata.SavePet();

		GameStart.Restart();
		cdata = pdata.GetMainMember;
		Assert.Equal(2, pdata.GetItemCountInInventory("HG0002"));
		// Only the equipped copy is left out of the unequipped count.
		Assert.Equal(1, pdata.GetUnequippedItemCountInInventory("HG0002"));
		Assert.Equal(2, pdata.GetItemTypeCountInInventory(ItemType.Headgear));
		Assert.True(pdata.IsItemEquippedByCharacter(capID, cdata.uid));
		Assert.Equal("HG0002", pdata.GetItemIDFromItemCharacterMap(cdata.GetItem(ItemType.Headgear), cdata.uid));
		Assert.Equal(2, pdata.CountSpecificKindOfPetOwned("PT0001"));
		Assert.True(pdata.IsPetEquipped(petID));
		Assert.Equal("PT0001", pdata.GetPetIDFromPetOwners(cdata.equippedPet, cdata.uid));
		// Alex's attack of 20 at level 1, + 2 from the cap and + 2 from the kitty.
		Assert.Equal(24f, cdata.GetTotalComputedStatFromUserLevelWithGachaAndItem(CharacterData.StatType.Attack));

		// This is checked after another restart, so unequipping must persist without separate Save
		// calls. Both copies then count as unequipped.
		pdata.UnequipAllItemsOfCharacter(cdata.uid, cdata.itemMap);
		GameStart.Restart();
		Assert.False(pdata.IsItemEquipped(capID));
		Assert.Equal(2, pdata.GetUnequippedItemCountInInventory("HG0002"));
	}

	[Fact]
	public void StatUpgradesCostMoreEachTimeStopAtTheMaximumAndAreSaved()
	{
		GameStart.NewPlayer();
		pdata.gangIndex = 0;
		CharacterData cdata = pdata.AddMember(0, "Max Power");
		// A gacha bonus of 5 health, which is counted in the totals below.
		pdata.SetGachaStat(CharacterData.StatType.Health, 5);
		Assert.Equal(100f, cdata.GetStatUpgradePricePartition(CharacterData.StatType.Health));
		cdata.AddStatUpgrade(CharacterData.StatType.Health, 1);
		Assert.Equal(200f, cdata.GetStatUpgradePricePartition(CharacterData.StatType.Health));
		// The request for 20 more is capped. Together with the first upgrade, health ends at the
		// 10-upgrade limit and no further upgrade is offered.
		cdata.AddStatUpgrade(CharacterData.StatType.Health, 20);
		Assert.False(cdata.IsStatUpgradeAvailable(CharacterData.StatType.Health));
		// Reaching level 2 makes the level growth show in the health total.
		pdata.AddUserExp(100);

		GameStart.Restart();
		cdata = pdata.GetMainMember;
		// Health 30 grown 10% for level 2 (33), + 10 upgrades of 2, + 5 from the gacha.
		Assert.Equal(58f, cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Health), 3);
		// The cap is per stat: attack has no upgrades yet, so it can still be upgraded.
		Assert.True(cdata.IsStatUpgradeAvailable(CharacterData.StatType.Attack));
		Assert.Equal(0.3f, cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Health), 3);
	}

	[Fact]
	public void SoundAndSensitivitySettingsHaveDefaultsAndAreKept()
	{
		GameStart.NewPlayer();
		Assert.True(pdata.bgmState && pdata.sfxState && pdata.vibrationState);
		Assert.Equal(3, pdata.sensitivity);
		// Sensitivity 3 gives an offset of 10, and after the restart sensitivity 5 gives 1, so a
		// higher setting yields a smaller offset.
		Assert.Equal(10, pdata.GetSensitivityOffset());
		pdata.bgmState = false;
		pdata.sfxState = false;
		pdata.sensitivity = 5;
		pdata.assetBundlesUnpackedSize = 12.5f;

		GameStart.Restart();
		Assert.False(pdata.bgmState);
		Assert.False(pdata.sfxState);
		// Vibration was never changed, so its default of true is what reloads.
		Assert.True(pdata.vibrationState);
		Assert.Equal(1, pdata.GetSensitivityOffset());
		Assert.Equal(12.5f, pdata.assetBundlesUnpackedSize);
	}

	[Fact]
	public void FirstRunLanguageFollowsTheSystemAndASavedOneIsKept()
	{
		// On first run the system language, French here, is taken, so "Gold" localizes to "Or".
		GameStart.NewPlayer(SystemLanguage.French);
		Assert.NotNull(pdata);
		Assert.Equal("Or", Localization.Get("Gold"));

		// A restart under a different system language keeps the saved French.
		GameStart.Restart(SystemLanguage.Japanese);
		Assert.NotNull(pdata);
		Assert.Equal("Or", Localization.Get("Gold"));
	}

	[Fact]
	public void EnablePrestigeResetsTheStagesWithANewOrderWithoutTheOwnGang()
	{
		GameStart.NewPlayer();
		// The player's own gang, 4, must be left out of the new stage order.
		pdata.gangIndex = 4;
		pdata.stageLevel = 12;
		pdata.isStage0 = false;
		pdata.didFinishGame = true;
		// A current stage is set so the test can see EnablePrestige clear it.
		StageListingData.instance.SetCurrentStage("Stage1");

		pdata.EnablePrestige();
		Assert.Null(StageListingData.instance.GetCurrentStage());
		// The gang of each of the 8 stages is read before the restart and must match the
		// arrangement that prestige saved.
		List<int> stageGangs = Enumerable.Range(0, 8).Select(i => StageListingData.instance.GetStage(i).gangIndex).ToList();

		GameStart.Restart();
		Assert.Equal(1, pdata.prestigeLevel);
		Assert.Equal(0, pdata.stageLevel);
		Assert.True(pdata.isStage0);
		Assert.False(pdata.didFinishGame);
		List<int> order = pdata.stageArrangements;
		Assert.Equal(stageGangs, order);
		Assert.Equal(8, order.Distinct().Count());
		Assert.DoesNotContain(11, order);
		Assert.DoesNotContain(12, order);
		Assert.DoesNotContain(4, order);
		Assert.All(order, g => Assert.InRange(g, 0, 13));
	}

	[Fact]
	public void ResetDataWipesEverything()
	{
		GameStart.NewPlayer();
		pdata.gangIndex = 1;
		pdata.AddMember(1, "Max Power");
		pdata.gold = 40;
		pdata.AddPet("PT0002");
		pdata.SaveOwnedPets();

		// ResetData takes effect at once without a restart, and it deletes the stored gold key
		// rather than writing the default value.
		pdata.ResetData();

		Assert.Equal(5, pdata.gold);
		Assert.Equal(-1, pdata.gangIndex);
		Assert.Equal(0, pdata.GetTeamMembersCount);
		Assert.Equal(0, pdata.OwnedPetsCount());
		Assert.False(PlayerPrefs.HasKey("gold"));
	}
}
