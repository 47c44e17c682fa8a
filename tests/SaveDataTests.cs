/*
 * Checks SaveData, a singleton store with typed getters and setters over string keys. One key of
 * each kind is written, the game restarts, and each is read back. Lists keep their order, and
 * dictionaries round-trip with string keys or with typed keys such as an enum. Missing keys return
 * fixed defaults, and saving an empty collection removes its key.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class SaveDataTests
{
	SaveData saveData { get { return SaveData.instance; } }

	[Fact]
	public void EachKindReadsBackAfterRestart()
	{
		GameStart.NewPlayer();
		// A DateTime down to the second, to show that the full value round-trips.
		DateTime date = new DateTime(2017, 3, 4, 5, 6, 7);
		saveData.SetInt("i", 42);
		saveData.SetFloat("f", 2.5f);
		saveData.SetBool("b", true);
		saveData.SetString("s", "hello");
		saveData.SetDateTime("d", date);
		saveData.SetList("l", new List<int> { 3, 1, 2 });
		// The one-type form uses string keys, while the two-type form keys by the given type, here
		// an enum.
		saveData.SetDictionary<float>("ds", new Dictionary<string, float> { { "Attack", 1.5f }, { "Health", 3f } });
		saveData.SetDictionary<ItemType, bool>("dt", new Dictionary<ItemType, bool> { { ItemType.Footgear, true }, { ItemType.Headgear, false } });

		GameStart.Restart();

		Assert.Equal(42, saveData.GetInt("i"));
		Assert.Equal(2.5f, saveData.GetFloat("f"));
		Assert.True(saveData.GetBool("b"));
		Assert.Equal("hello", saveData.GetString("s"));
		Assert.Equal(date, saveData.GetDateTime("d"));
		Assert.Equal(new List<int> { 3, 1, 2 }, saveData.GetList<int>("l"));
		Assert.Equal(new Dictionary<string, float> { { "Attack", 1.5f }, { "Health", 3f } }, saveData.GetDictionary<float>("ds"));
		Assert.Equal(new Dictionary<ItemType, bool> { { ItemType.Footgear, true }, { ItemType.Headgear, false } }, saveData.GetDictionary<ItemType, bool>("dt"));
	}

	[Fact]
	public void MissingKeysGiveTheDocumentedDefaults()
	{
		GameStart.NewPlayer();
		// A missing numeric key reads as -1 unless a default is passed, as the 7 below shows.
		Assert.Equal(-1, saveData.GetInt("none"));
		Assert.Equal(-1f, saveData.GetFloat("none"));
		Assert.False(saveData.GetBool("none"));
		Assert.Equal(string.Empty, saveData.GetString("none"));
		Assert.Equal(7, saveData.GetInt("none", 7));
		Assert.Equal(DateTime.MinValue, saveData.GetDateTime("none"));
		Assert.Empty(saveData.GetList<string>("none"));
		Assert.Empty(saveData.GetDictionary<int>("none"));
		Assert.Empty(saveData.GetDictionary<int, int>("none"));
	}

	[Fact]
	public void EmptyListOrDictionaryDeletesItsKey()
	{
		GameStart.NewPlayer();
		saveData.SetList("l", new List<string> { "a" });
		saveData.SetDictionary<int>("d", new Dictionary<string, int> { { "a", 1 } });
		saveData.SetDictionary<int, int>("t", new Dictionary<int, int> { { 1, 2 } });

		// Overwriting with empty collections deletes the keys instead of storing empty values, so
		// a later read returns the empty default.
		saveData.SetList("l", new List<string>());
		saveData.SetDictionary<int>("d", new Dictionary<string, int>());
		saveData.SetDictionary<int, int>("t", new Dictionary<int, int>());

		Assert.False(saveData.HasKey("l"));
		Assert.False(saveData.HasKey("d"));
		Assert.False(saveData.HasKey("t"));
	}
}
