/*
 * Tests for item spawning, network placement of items, vault storage, scrapping and toy-factory
 * buying, driven through the Harness helpers that start a game, advance frames or seconds and
 * press keys. The object those helpers return records sent messages by tag, and its Last and Sent
 * calls are checked against the expected data. Deliver and OpenToyFactory are shared setup steps:
 * one instantiates the spawner's first item at player 1's base with a chosen value and waits two
 * frames, the other moves player 1 onto the ToyFactory child and presses F.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// The spawner's choice, the base's vaults, the scrap menu and the toy factory.
/// </summary>
public class BaseTests
{
    static PlayerBase OwnBase() => Player(1).GetComponent<Player>().playerBase.GetComponent<PlayerBase>();

    static Item Deliver(int value)
    {
        var teddy = Object.FindObjectOfType<ItemSpawner>().Items[0];
        var item = Object.Instantiate(teddy, OwnBase().transform.position, Quaternion.identity).GetComponent<Item>();
        // The value is set before any frame passes, so the base sees it when it stores the item.
        item.value = value;
        Frames(2);
        return item;
    }

    static void OpenToyFactory()
    {
        Player(1).transform.position = OwnBase().transform.Find("ToyFactory").position;
        Frames(2);
        Press(KeyCode.F);
    }

    [Fact]
    public void Spawner_PicksOnlyWeightedItems()
    {
        EngineHost.Reset();
        var spawner = new GameObject("Spawner").AddComponent<ItemSpawner>();
        spawner.randomWeights = new List<int> { 0, 100, 0 };

        // With weights 0, 100, 0 only index 1 has any chance, so all fifty draws must give 1.
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal(1, spawner.GetItemToSpawn()));

        spawner.randomWeights = new List<int> { 0, 0 };
        // All-zero weights: the spawner is expected to give 0 and write the failure text, which
        // Console captures.
        Assert.Contains("Item randomizing failed", Console(() => Assert.Equal(0, spawner.GetItemToSpawn())));
    }

    [Fact]
    public void Spawner_AnIndependentSpawnerReplacesAStartItemThatIsGone()
    {
        Local();
        var items = Object.FindObjectOfType<ItemSpawner>().Items;
        var spawner = new GameObject("Independent Spawner").AddComponent<ItemSpawner>();
        spawner.transform.position = new Vector3(0, 0, -100);
        spawner.independent = true;
        spawner.startItem = true;
        spawner.spawnTime = 1;
        spawner.Items = items;
        // SingleOrDefault gives null when nothing stands at the spawner's spot and throws if two
        // items do, so a double spawn also fails the test.
        Item Spawned() => Object.FindObjectsOfType<Item>().SingleOrDefault(i => i.transform.position == spawner.transform.position);
        Frames(1);

        Object.Destroy(Spawned().gameObject);
        // 1.5 seconds passes the spawnTime of 1, so a replacement must exist by now.
        Seconds(1.5f);

        Assert.NotNull(Spawned());
    }

    [Fact]
    public void Items_TheHostsItemsAreSentAndAnotherClientPlacesAndMovesThem()
    {
        var host = Netgame(1, true, 1, 2);
        var sent = host.Last<JsonMinionBundle>("MD0");
        // The host's item placement goes out under MD0 with playerID -1, one entry per spawner,
        // matching the count of items that have itemData.
        Assert.Equal(-1, sent.playerID);
        Assert.Equal(Object.FindObjectsOfType<ItemSpawner>().Length, sent.minionID.Length);
        Assert.Equal(sent.minionID.Length, Object.FindObjectsOfType<Item>().Count(i => i.itemData != null));

        var guest = Playing(2, 1, 2);
        var bundle = new MinionBundle(1, -1);
        bundle.AddMinion(0, 1, new Vector3(300, 0, 300));
        // A hand-built bundle with one entry at (300, 0, 300) reaches the second client, which
        // must place an item of value 150 there.
        guest.Receive(bundle.GetJson());
        Frames(2);
        var item = Object.FindObjectsOfType<Item>().Single(i => i.itemData != null);
        Assert.Equal(150, item.value);
        Assert.Equal(new Vector3(300, 0, 300), item.transform.position);

        bundle.ReplaceMinion(0, 0, 1, new Vector3(310, 0, 300));
        guest.Receive(bundle.GetJson());
        Frames(2);
        // The same item object follows the replaced entry, so no second item is made.
        Assert.Equal(new Vector3(310, 0, 300), item.transform.position);
    }

    [Fact]
    public void Base_FillsTheFirstEmptyVaultAndScrapsTheLowestWhenFull()
    {
        Playing(1, 1, 2);
        var values = new[] { 50, 20, 70, 30, 90, 60 };
        var items = values.Select(Deliver).ToList();

        // Six deliveries fill the vaults in order, so vault i holds values[i].
        Assert.Equal(values, OwnBase().vaults.Select(v => v.storedItem.GetComponent<Item>().value));

        // A seventh item when all are full: the lowest, 20 in vault 1, is scrapped for 20 points
        // and 3 common, and the new item takes vault 1.
        var extra = Deliver(40);
        Frames(1);

        var player = Player(1).GetComponent<Player>();
        Assert.Equal(20, player.points);
        Assert.Equal(3, player.common);
        Assert.True(items[1] == null);
        Assert.Same(extra.gameObject, OwnBase().vaults[1].storedItem);
    }

    [Fact]
    public void Vault_AStoredItemGainsTenEveryTenSeconds()
    {
        var wire = Playing(1, 1, 2);
        var item = Deliver(50);

        // 10.1 seconds passes one ten-second tick, so 50 becomes 60 and the latest VD0 carries
        // command 2.
        Seconds(10.1f);

        Assert.Equal(60, item.value);
        Assert.Equal(2, wire.Last<JsonVaultData>("VD0").vaultCommand);
    }

    [Fact]
    public void ScrapMenu_ScrapsTheSelectedSlotForResourcesAndTellsTheOthers()
    {
        var wire = Playing(1, 1, 2);
        Deliver(50);
        OpenToyFactory();
        Press(KeyCode.E);
        Frames(1);

        // E in the factory switches to the scrap menu; Space scraps the selected slot, vault 0
        // with the item of value 50.
        Press(KeyCode.Space);

        var player = Player(1).GetComponent<Player>();
        Assert.Equal(50, player.points);
        Assert.Equal(3, player.common);
        Assert.False(OwnBase().vaults[0].itemInside);
        // The Resource 1 text shows the common count after scrapping, 3.
        Assert.Equal("3", Find<Text>("Resource 1").text);
        var sent = wire.Last<JsonVaultData>("VD0");
        Assert.Equal((1, 0, 0), (sent.vaultCommand, sent.baseID, sent.vaultID));
    }

    [Fact]
    public void ToyFactory_BuysWithEnoughResourcesAtExactlyThePrices()
    {
        Playing(1, 1, 2);
        var player = Player(1).GetComponent<Player>();
        var prices = RoundManager.Instance;
        player.common = 10;
        player.uncommon = 5;
        player.rare = 5;
        OpenToyFactory();

        Press(KeyCode.Space);

        // One purchase lowers each resource by exactly its thief price and adds to troops[0],
        // expected 11.
        Assert.Equal((10 - prices.thiefCommonPrice, 5 - prices.thiefUncommonPrice, 5 - prices.thiefRarePrice), (player.common, player.uncommon, player.rare));
        Assert.Equal(11, player.troops[0]);
        Assert.Equal(1, player.unitsBuilt);

        Press(KeyCode.F);
        player.common = 0;
        Press(KeyCode.F);
        // F twice closes and reopens the factory; with no common left, Space must buy nothing, so
        // common and troops[0] stay as they were.
        Press(KeyCode.Space);

        Assert.Equal(0, player.common);
        Assert.Equal(11, player.troops[0]);
    }
}
