/*
 * Exercises the listing singletons that GameStart drops for each new player: items, pets, names,
 * dialogs, exercises, random stat profiles and main menu animations. Tests look entries up by ID,
 * key or index and check the random pickers against fixed sets. GameStart seeds the engine's
 * random generator with a fixed value, so the draws come out the same on every run. Some tests
 * also go through PlayerDataController to show how the listings and the saved player data meet
 * across a Restart.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

public class ListingsTests
{
	/// <summary>
	/// IDs the plain random draw must never return; the three event pieces are among them and come
	/// up only while the Halloween event is on.
	/// </summary>
	static readonly string[] NeverDrawn = { "HG0001", "HG0011", "UB0011", "LB0011", "FG0011" };
	/// <summary>
	/// The pieces the event draw adds; HG0011 is not among them, so it stays undrawn even during
	/// the event.
	/// </summary>
	static readonly string[] Dracula = { "UB0011", "LB0011", "FG0011" };

	[Fact]
	public void ItemsByIdByTypeAtRandomAndFromAnInventory()
	{
		GameStart.NewPlayer();
		ItemListingData items = ItemListingData.instance;
		Item cap = items.GetSpecificItem("HG0002");
		Assert.Equal(ItemType.Headgear, cap.type);
		Assert.Equal(5, cap.slotRecipe.slotNumber);
		Assert.Null(items.GetSpecificItem("XX0000"));
		// The footgear keys are sorted, so dictionary order plays no part in the check.
		Assert.Equal(new[] { "FG0001", "FG0010", "FG0011" }, items.GetTypeSpecificItems(ItemType.Footgear).Keys.OrderBy(k => k));

		// The result is keyed by inventory ID rather than item ID; INV2 drops out because it holds
		// upper body gear, not headgear.
		Dictionary<string, Item> owned = items.GetTypeSpecificItemsFromInventory(
			new Dictionary<string, string> { { "INV1", "HG0010" }, { "INV2", "UB0010" }, { "INV3", "HG0002" } }, ItemType.Headgear);
		Assert.Equal(new[] { "INV1", "INV3" }, owned.Keys);
		Assert.Equal("INV1", owned["INV1"].inventoryId);
		// The listing's own entry still has a null inventoryId, so stamping the owned copy left
		// the shared entry unchanged.
		Assert.Null(items.GetSpecificItem("HG0010").inventoryId);

		// With 300 draws, every drawable item must come up at least once, and none of the excluded
		// IDs may appear.
		List<string> drawn = Enumerable.Range(0, 300).Select(i => items.GetRandomItem().id).ToList();
		Assert.Empty(drawn.Intersect(NeverDrawn));
		Assert.Equal(items.GetItems().Count - NeverDrawn.Length, drawn.Distinct().Count());
		Assert.DoesNotContain(items.GetRandomItem(ItemType.Headgear).id, NeverDrawn);
	}

	[Fact]
	public void TheHalloweenEventAddsWeightedDraculaPieces()
	{
		GameStart.NewPlayer();
		PlayerDataController.instance.isHalloweenEvent = true;
		// 1400 draws at 6 in 14 give an expected 600 event pieces; the range below allows 100
		// either side of that.
		List<string> drawn = Enumerable.Range(0, 1400).Select(i => ItemListingData.instance.GetRandomItem().id).ToList();
		// 8 regular items + 2 copies of each Dracula piece: 6 of 14 draws.
		Assert.InRange(drawn.Count(id => Dracula.Contains(id)), 500, 700);
		Assert.DoesNotContain("HG0001", drawn);
		Assert.DoesNotContain("HG0011", drawn);
	}

	[Fact]
	public void PetsByIdOwnedAndAtRandom()
	{
		GameStart.NewPlayer();
		PetListingData pets = PetListingData.instance;
		Companion spider = pets.GetPetByID("PT0005");
		Assert.Equal("Spider", spider.name);
		Assert.Equal(4f, spider.attack);
		Assert.Null(pets.GetPetByID("PT0099"));

		// Two inventory entries of the same pet give two separate copies, each stamped with its
		// own inventory ID and keeping the pet's price.
		Dictionary<string, Companion> owned = pets.GetOwnedPets(new Dictionary<string, string> { { "P1", "PT0001" }, { "P2", "PT0001" } });
		Assert.Equal("P2", owned["P2"].inventoryID);
		Assert.Equal(500, owned["P2"].costCash);
		Assert.Null(pets.GetPetByID("PT0001").inventoryID);

		// 200 draws must reach every pet, so no pet is missing from the random pool.
		HashSet<string> drawn = new HashSet<string>(Enumerable.Range(0, 200).Select(i => pets.GetRandomPet().id));
		Assert.Equal(pets.GetPets().Keys.OrderBy(k => k), drawn.OrderBy(k => k));
	}

	[Fact]
	public void DistrictTeamAndRandomNamesUniqueAgainstTheTeam()
	{
		GameStart.NewPlayer();
		NameListingData names = NameListingData.instance;
		Assert.Equal("Harbor", names.GetDistrictName(1));
		Assert.Equal("Shadow Clan", names.GetTeamName(13));
		Assert.Equal(12, names.GetGangIndexFromModelName("CatwomanMinion1"));
		Assert.Contains(names.GetRandomName(DBGender.Female).Split(' ')[0], names.firstNamesFemale);

		// Gang 1 has only "Rico Cruz" and "Rico Vega".
		PlayerDataController.instance.AddMember(1, "Rico Cruz");
		// With one of the gang's two names taken by a member, all 20 draws return the other.
		Assert.All(Enumerable.Range(0, 20), i => Assert.Equal("Rico Vega", names.GetRandomNameFromGangIndex(1)));
		// With both names in use, one by a reserve member, the draw still returns a gang name and
		// does not fail.
		PlayerDataController.instance.AddReserveMember(CharacterListingData.instance.CreateCharacter(1, "R2", "Rico Vega"));
		Assert.StartsWith("Rico ", names.GetRandomNameFromGangIndex(1));
	}

	[Fact]
	public void ConversationForADistrictStageAndTypeWithThePlayersName()
	{
		GameStart.NewPlayer();
		PlayerDataController.instance.name = "Max";
		StageListingData.instance.SetCurrentStage("Stage1");

		// The raw dialog already carries the player's name and a masked word; the localized lookup
		// returns different text for the same index.
		Conversation intro = DialogListingData.instance.GetConversation("Harbor Docks", 1, Conversation.ConversationType.INTRO);
		Assert.Equal("Alex", intro.GetDialogByIndex(0).name);
		Assert.Equal("Welcome to Harbor Docks, Max.", intro.GetDialogByIndex(0).dialog);
		Assert.Equal("**** right I came.", intro.GetDialogByIndex(1).dialog);
		Assert.Equal("Welcome to the docks Max.", intro.GetLocalizedDialogByIndex(0));
		Assert.Equal("****. Another rookie.", intro.GetLocalizedDialogByIndex(1));

		Assert.Equal(Conversation.ConversationType.ENDING_WIN,
			DialogListingData.instance.GetConversation("Harbor Docks", 1, Conversation.ConversationType.ENDING_WIN).conversationType);
		// An unknown district, stage and type comes back as the very same conversation object as
		// the intro.
		Assert.Same(intro, DialogListingData.instance.GetConversation("Nowhere", 9, Conversation.ConversationType.BOSS));
		// A boss conversation reads its own keys, not the intro's; with no text written the key comes back.
		Assert.Equal("HarborBOSS1C0", new Conversation("Harbor Docks", 1, Conversation.ConversationType.BOSS, intro.dialogs).GetLocalizedDialogByIndex(0));
	}

	[Fact]
	public void ARandomExerciseNotYetChosen()
	{
		GameStart.NewPlayer();
		ExerciseListingData exercises = ExerciseListingData.instance;
		// The exercises already chosen are passed in so the pick avoids them; here it lands on
		// index 1.
		List<ExerciseData> chosen = new List<ExerciseData> { exercises.GetExercise(0), exercises.GetExercise(2) };
		ExerciseData next = exercises.GetRandomExercise(chosen);
		Assert.Equal(1, next.index);
		Assert.Equal(15, next.baseReps);
		Assert.Equal("Sit-ups", next.substr1);
	}

	[Fact]
	public void RandomStatProfilesScaleARandomMember()
	{
		GameStart.NewPlayer();
		// Read on a device whose decimal separator is a comma; the file ends with a line break.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is switched only around the first access to the instance, and the finally
		// block restores it even if loading throws.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		RandomCharacterStatListingData stats;
		try { stats = RandomCharacterStatListingData.instance; }
		finally { CultureInfo.CurrentCulture = culture; }
		// 137.5 comes back only if the decimal point in the file is read the same way under the
		// comma culture.
		Assert.Equal(137.5f, stats.GetCharacterStatInfoPercentage(CharacterStatType.Loyalist, CharacterData.StatType.Loyalty));
		Assert.Equal(80f, stats.GetCharacterStatInfoPercentage(CharacterStatType.Loyalist, CharacterData.StatType.Bravery));
		// 100 draws reach all five profiles.
		Assert.Equal(5, Enumerable.Range(0, 100).Select(i => stats.GetRandomCharacterStatInfo().type).Distinct().Count());

		PlayerDataController.instance.gangIndex = 12;
		CharacterData member = PlayerDataController.instance.AddRandomMember("Kit Kat");
		// Finds the one profile whose attack and stamina percentages, applied to bases of 30 and
		// 26, give the member's stats; for example, 120 percent of 30 would be 36. Single throws
		// if no profile matches or if more than one does.
		CharacterStatsInfo profile = stats.characterStatInfoMap.Values.Single(p => p.atkPercentage * 30f / 100f == member.baseStats[0] && p.staminaPercentage * 26f / 100f == member.baseStats[3]);
		Assert.StartsWith("CatwomanMinion", member.modelName);
		Assert.Equal(DBGender.Female, member.GetGenderFromModelName());

		// A relaunch reloads the main member with the same scaled stats.
		GameStart.Restart();
		CharacterData loaded = PlayerDataController.instance.GetMainMember;
		Assert.Equal(member.baseStats, loaded.baseStats);
		Assert.Equal("Cat", loaded.characterFirstName);
	}

	[Fact]
	public void MainMenuAnimationSets()
	{
		GameStart.NewPlayer();
		MainMenuCharacterAnimationListingData animations = MainMenuCharacterAnimationListingData.instance;
		Assert.Equal(new[] { MainMenuManager.CharacterAnimationType.Cheer, MainMenuManager.CharacterAnimationType.Laugh, MainMenuManager.CharacterAnimationType.Taunt },
			animations.GetCharacterAnimation("Win").characterAnimationTypes);
		Assert.Equal(MainMenuManager.CharacterAnimationType.Idle, animations.GetCharacterAnimationType("Lose", 1));
		// An unknown set name gives null rather than an exception.
		Assert.Null(animations.GetCharacterAnimation("Dance"));
	}
}
