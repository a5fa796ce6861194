// The scenes of the start: "Menu" and "Netgame" built in code as the editor's scenes hold them, with
// blank art. Local play adds two players and their cameras, as opening the scene in the editor does.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using XInputDotNetPure;

static class Scenes
{
    /// <summary>
    /// Layer number given the name "Aim" in Build and set on every ordinary tile and base tile, so
    /// those hex cells share one layer.
    /// </summary>
    const int AimLayer = 8;

    /// <summary>
    /// Names the layer first, then builds the requested scene between BeginLoad and EndLoad. An
    /// unknown scene name only logs an error, and EndLoad still runs, so the two calls stay paired
    /// whatever the name. The local flag matters only for "Netgame".
    /// </summary>
    internal static void Build(string scene, bool local)
    {
        EngineHost.SetLayerName(AimLayer, "Aim");
        EngineHost.BeginLoad();
        if (scene == "Menu")
            BuildMenu();
        else if (scene == "Netgame")
            BuildNetgame(local);
        else
            Debug.LogError("No scene " + scene);
        EngineHost.EndLoad();
    }

    // ---- helpers -------------------------------------------------------------------------------

    static GameObject Make(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (tag != null)
            go.tag = tag;
        // SetParent with false keeps the new object's local transform as it is, so positions set
        // later with At are relative to the parent. With no parent the object stays at the scene
        // root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Extension that sets the local position and returns the same object, so it chains after Make;
    /// for example Make("Wall", ...).At(-20, 0, 0) puts the wall 20 units left of its tile's
    /// origin.
    /// </summary>
    static GameObject At(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static Text MakeText(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, UnityEngine.Object target = null, string method = null, UnityEngine.Object argument = null)
    {
        var go = Make(name, parent);
        go.AddComponent<RectTransform>();
        var button = go.AddComponent<Button>();
        button.image = go.AddComponent<Image>();
        // Only the normal and highlighted colours are set; every other field of the ColorBlock
        // keeps its struct default.
        button.colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.yellow };
        // A listener is stored only when a target is given, with the target's method named by
        // string and the optional argument. Buttons made without a target get their listeners
        // afterwards, or none.
        if (target != null)
            button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        // Many objects here get two boxes, a solid one and a larger trigger around the same
        // center, so each call adds a new collider rather than reusing one.
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static RuntimeAnimatorController Clips(float closeLength, float openLength)
    {
        // The first clip gets closeLength and the second openLength; both kinds of vault use 0.5
        // and 1.
        return new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { length = closeLength }, new AnimationClip { length = openLength } }
        };
    }

    // ---- the Menu scene ------------------------------------------------------------------------

    static void BuildMenu()
    {
        // The web connection and the menu script are given references to each other before any
        // panel is built.
        var connection = Make("Connection", null, "Connection").AddComponent<WebConnection>();

        var menu = Make("Menu");
        var menuScript = menu.AddComponent<MenuScript>();
        var menuSelection = menu.AddComponent<MenuSelection>();
        connection.menuScript = menuScript;
        menuScript.connection = connection;
        // One error text is shared: the lobby below is given the same field as the menu script.
        menuScript.errorField = MakeText("Error", menu.transform);

        var mainPanel = Make("Main Panel", menu.transform);
        menuScript.mainPanel = mainPanel;
        menuScript.playOnline = MakeButton("Play Online", mainPanel.transform);
        // Play Online starts not interactable and gets no click listener here.
        menuScript.playOnline.interactable = false;
        MakeButton("Create Game", mainPanel.transform, menuScript, "CreateGameBtn");
        MakeButton("Find Game", mainPanel.transform, menuScript, "FindGameBtn");
        MakeButton("Join Game", mainPanel.transform, menuScript, "JoinGameBtn");

        var gamePanel = Make("Game Panel", menu.transform);
        // The game panel starts hidden, while the main panel starts active.
        gamePanel.SetActive(false);
        menuScript.gamePanel = gamePanel;
        var lobby = gamePanel.AddComponent<GameLobyScript>();
        lobby.connection = connection;
        lobby.errorField = menuScript.errorField;
        lobby.menuSelection = menuSelection;
        lobby.connectedField = MakeText("Players", gamePanel.transform);
        lobby.startGameButton = MakeButton("Start Game", gamePanel.transform);
        // The start button gets two listeners, added in this order: ShouldGenerateMap, which
        // receives the button itself, then StartGameBtn with no argument.
        lobby.startGameButton.onClick.AddPersistentListener(menuScript, "ShouldGenerateMap", lobby.startGameButton);
        lobby.startGameButton.onClick.AddPersistentListener(menuScript, "StartGameBtn");
        lobby.startGameButtonLabel = MakeText("Start Game Label", lobby.startGameButton.transform, "Ready");
        lobby.addPlayerButton = MakeButton("Add Player", gamePanel.transform, lobby, "AddPlayer");
        lobby.removePlayerButton = MakeButton("Remove Player", gamePanel.transform, lobby, "RemovePlayer");
        // The map label starts at "Fire Sanctuary"; Next Map and Prev Map call NextWorld and
        // PrevWorld on the lobby.
        lobby.worldMapLabel = MakeText("World Map", gamePanel.transform, "Fire Sanctuary");
        var nextMap = MakeButton("Next Map", gamePanel.transform, lobby, "NextWorld");
        var prevMap = MakeButton("Prev Map", gamePanel.transform, lobby, "PrevWorld");
        MakeButton("Exit Game", gamePanel.transform, lobby, "ExitGameBtn");
        // hostButtons holds the add, remove, next map and previous map buttons, but not Start Game
        // or Exit Game.
        lobby.hostButtons = new[] { lobby.addPlayerButton, lobby.removePlayerButton, nextMap, prevMap };

        // The selection lists the main panel first and the game panel second.
        menuSelection.menuLists = new List<GameObject> { mainPanel, gamePanel };
    }

    // ---- the Netgame scene ---------------------------------------------------------------------

    static void BuildNetgame(bool local)
    {
        var prefabs = Make("Prefabs");
        // Templates are parked under this inactive object, so they stay inactive in the hierarchy.
        // The world manager, the generator, the tiles and the minion pools hold references to
        // them.
        prefabs.SetActive(false);
        Transform parked = prefabs.transform;

        // Item arguments are value, then common, uncommon and rare, then heft. The Teddy is worth
        // 50 with 3, 0, 0 and heft 2; the Robot is worth 150 with 1, 2, 1 and heft 4. items[1],
        // the Robot, is later stored in the neutral vault.
        var items = new[] { Item(parked, "Teddy", 50, 3, 0, 0, 2), Item(parked, "Robot", 150, 1, 2, 1, 4) };
        // The toys run Thief, Smuggler, Highwayman with strength 1, 2 and 3. Player indexes this
        // array in the same order for its minion pools.
        var toys = new[] { Toy(parked, "Thief", Soldier.ToyType.Thief, 1), Toy(parked, "Smuggler", Soldier.ToyType.Smuggler, 2), Toy(parked, "Highwayman", Soldier.ToyType.Highwayman, 3) };
        // The player template is built once here and given to the world manager as its prefab;
        // local play builds two more below from the same toys.
        var player = Player(parked, "Player", toys);

        var loading = MakeText("Loading", null, "Loading map...").gameObject;

        var gameManager = Make("RoundManager");
        // The round manager's object starts inactive. Everything parented under it stays inactive
        // with it: the statistics screen and, in local play, both players.
        gameManager.SetActive(false);
        var roundManager = gameManager.AddComponent<RoundManager>();
        // BaseSpawner is added only for local play.
        if (local)
            gameManager.AddComponent<BaseSpawner>();
        roundManager.statScreen = StatisticsScreen(gameManager.transform);

        var worldManager = Make("WorldManager").AddComponent<WorldManager>();
        worldManager.playerPrefab = player;
        worldManager.gameManager = gameManager;
        // Four materials named "Player 1" to "Player 4"; Range(0, 4) is shifted by one for the
        // names.
        worldManager.playerMats = Enumerable.Range(0, 4).Select(i => new Material { name = "Player " + (i + 1) }).ToArray();

        var generator = Make("MapGenerator").AddComponent<MapGenerator>();
        generator.gameManager = gameManager;
        generator.loadingText = loading;
        generator.createWithRead = true;
        generator.toughMiddle = true;
        generator.mapToughness = 5;
        generator.pBProxToughness = 3;
        generator.itemSpawnTime = 20;
        // Two players here, while four base tiles and four player materials are built, one for
        // each possible player.
        generator.playerAmount = 2;
        var grid = Make("HexGrid", generator.transform).AddComponent<HexGrid>();
        // The cell prefab is an empty parked HexCell, with no collider or layer, unlike the tiles
        // below.
        grid.cellPrefab = Make("Empty Hex", parked).AddComponent<HexCell>();
        // Eleven tile templates with toughness 0 through 10. The index is the toughness, so
        // Cells[t] is the tile of toughness t.
        generator.Cells = Enumerable.Range(0, 11).Select(t => Tile(parked, t, items)).ToArray();
        // Four base tiles numbered 0 to 3, kept in a list in that order.
        generator.playerCells = Enumerable.Range(0, 4).Select(i => BaseTile(parked, i)).ToList();

        var icons = Make("IconManager").AddComponent<IconManager>();
        icons.minimapIconOffset = new Vector3(0, 40, 0);
        Make("SoundHandler").AddComponent<SoundHandler>();

        // The home object marks (476, 0, 375), and the spinning top starts 20 units further along
        // z.
        var home = Make("Spinning Top Home").At(476, 0, 375);
        var top = Make("Spinning Top", null, "NeutralEnemy").At(476, 0, 395);
        top.AddComponent<NavMeshAgent>();
        top.AddComponent<Animator>();
        top.AddComponent<HealthComponent>().health = 200;
        Box(top, new Vector3(0, 1, 0), new Vector3(3, 2, 3));
        // Two colliders share one center: a solid 3 by 2 by 3 body and a 30 by 4 by 30 trigger
        // around it.
        Box(top, new Vector3(0, 1, 0), new Vector3(30, 4, 30), true);
        var spinningTop = top.AddComponent<SpinningTop>();
        spinningTop.homeCell = home;
        spinningTop.patrolRange = 45;
        spinningTop.fieldOfViewAngle = 90;
        spinningTop.maxFovLength = 30;

        var puncher = Make("Puncher", null, "NeutralEnemy").At(476, 0, 355);
        puncher.AddComponent<NavMeshAgent>().speed = 5;
        // The puncher has only a trigger box, with no solid one and no health component.
        Box(puncher, new Vector3(0, 1, 0), new Vector3(3, 2, 3), true);
        puncher.AddComponent<AI_NavMeshPuncher>();

        var topIcon = Make("Spinning Top Icon");
        topIcon.AddComponent<SpriteRenderer>();
        // Set writes a private field by name; here the icon gets the spinning top's transform as
        // its target.
        Set(topIcon.AddComponent<MinimapIconPosHandler>(), "target", top.transform);
        // The global minimap camera sits 100 units above the home point, and Euler(90, 0, 0) tilts
        // it to look straight down.
        var globalMinimap = Make("Global Minimap Camera").At(476, 100, 375);
        globalMinimap.transform.rotation = Quaternion.Euler(90, 0, 0);
        globalMinimap.AddComponent<Camera>();
        var globalHandler = globalMinimap.AddComponent<GlobalMinimapCamHandler>();
        Set(globalHandler, "cameraSize", 400);
        Set(globalHandler, "minimapResolution", new GlobalMinimapResolution { x = 512, y = 512 });
        Set(globalHandler, "globalMinimapRI", Make("Global Minimap").AddComponent<RawImage>());

        if (!local)
        {
            // Online play gets one camera tagged MainCamera with no target, and no players are
            // built in the scene.
            Camera(null, "Main Camera", "MainCamera");
            return;
        }
        // Local play: two players in the scene, started with the map by the game manager.
        for (int i = 0; i < 2; i++)
        {
            // Each local player is parented under the inactive round manager, so it waits inactive
            // along with it.
            var localPlayer = Player(gameManager.transform, "Player " + (i + 1), toys);
            // Loop indices 0 and 1 are cast to PlayerIndex, so player i reads controller i.
            localPlayer.GetComponent<MovePosController>().playerIndex = (PlayerIndex)i;
            // Player 1 starts at x 303 and player 2 at x 650, both at z 355. These are local
            // positions relative to the round manager, which sits at the origin.
            localPlayer.transform.localPosition = new Vector3(i == 0 ? 303 : 650, 0, 355);
            // Only the first camera is tagged MainCamera; the second has no tag.
            Camera(localPlayer.transform, "Camera " + (i + 1), i == 0 ? "MainCamera" : null);
        }
    }

    static void Camera(Transform target, string name, string tag)
    {
        // Every camera starts at (476, 60, 200) at the scene root, whatever its target.
        var go = Make(name, null, tag).At(476, 60, 200);
        go.AddComponent<Camera>();
        var controller = go.AddComponent<CamController>();
        controller.target = target;
        // The offset is 8 up and 16 back from the target.
        controller.offset = new Vector3(0, 8, -16);
        controller.smoothSpeed = 10;
        controller.CameraStyle = CamController.CameraOptions.FollowCurve;
        go.AddComponent<InterpolatedTransform>();
    }

    static StatScreen StatisticsScreen(Transform parent)
    {
        var go = Make("Statistics", parent);
        go.SetActive(false);
        var screen = go.AddComponent<StatScreen>();
        // One set of four texts is built for each place. The field written is the place plus
        // "StatTexts", so "gold" gives goldStatTexts, and each place name must match a StatScreen
        // field.
        foreach (string place in new[] { "gold", "silver", "bronze", "lollipop" })
        {
            var texts = new StatTexts
            {
                nameText = MakeText(place + " name", go.transform),
                pointText = MakeText(place + " points", go.transform),
                itemAmountText = MakeText(place + " items", go.transform),
                minionAmountText = MakeText(place + " minions", go.transform),
            };
            Set(screen, place + "StatTexts", texts);
        }
        return screen;
    }

    static GameObject Item(Transform parent, string name, int value, int common, int uncommon, int rare, int heft)
    {
        var go = Make(name, parent, "Item");
        // A solid 3 by 2 by 3 body and a 6 by 2 by 6 trigger, both centered 1 above the item's
        // origin, which matches originOffset.
        Box(go, new Vector3(0, 1, 0), new Vector3(3, 2, 3));
        Box(go, new Vector3(0, 1, 0), new Vector3(6, 2, 6), true);
        go.AddComponent<NavMeshAgent>().speed = 4;
        var item = go.AddComponent<Item>();
        item.value = value;
        item.common = common;
        item.uncommon = uncommon;
        item.rare = rare;
        item.heft = heft;
        // The menu sprite is blank and only carries the item's name.
        item.menuImage = new Sprite { name = name };
        item.originOffset = new Vector3(0, 1, 0);
        item.rotatingObject = Make("Rotating", go.transform);
        // The carry indicator and the lift and heft texts share one holder, 3 units above the
        // item.
        var holder = Make("Indicator Holder", go.transform).At(0, 3, 0);
        item.carryIndicator = Make("Carry Indicator", holder.transform);
        item.liftTextObject = Make("Lift", holder.transform).AddComponent<TextMeshProUGUI>();
        item.heftTextObject = Make("Heft", holder.transform).AddComponent<TextMeshProUGUI>();
        return go;
    }

    static GameObject Toy(Transform parent, string name, Soldier.ToyType type, int strength)
    {
        var go = Make(name, parent, "Toy");
        // A 1 by 1 by 1 solid box whose center at 0.5 puts its bottom at the toy's origin.
        Box(go, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1));
        var agent = go.AddComponent<NavMeshAgent>();
        agent.speed = 8;
        agent.stoppingDistance = 0.5f;
        go.AddComponent<HealthComponent>().health = 50;
        go.AddComponent<Animator>();
        var soldier = go.AddComponent<Soldier>();
        soldier.toyType = type;
        soldier.strength = strength;
        go.AddComponent<MinionController>();
        var marker = Make("Minimap Marker", go.transform);
        marker.AddComponent<SpriteRenderer>();
        var markerScript = marker.AddComponent<MinionMinimapScript>();
        // The minimap marker is given the toy's Soldier through its private toyScript field.
        Set(markerScript, "toyScript", soldier);
        return go;
    }

    static HexCell Tile(Transform parent, int toughness, GameObject[] items)
    {
        var go = Make("Tile " + toughness, parent);
        go.layer = AimLayer;
        // The 86.6 by 100 ground box has height 1 and is centered 0.5 down, so its top face lies
        // at the tile's origin.
        Box(go, new Vector3(0, -0.5f, 0), new Vector3(86.6f, 1, 100));
        var cell = go.AddComponent<HexCell>();
        cell.toughness = toughness;
        var spawner = Make("Spawner", go.transform).At(10, 0, 10).AddComponent<ItemSpawner>();
        spawner.Items = items.ToList();
        // Two weights, one fixed at 100 and one rising by 10 per toughness: tile 0 gets 100 and 0,
        // tile 3 gets 100 and 30, and tile 10 gets 100 and 100.
        spawner.randomWeights = new List<int> { 100, 10 * toughness };
        // Only the tile of toughness 0 gets water.
        if (toughness == 0)
        {
            var water = Make("Water", go.transform);
            water.AddComponent<MeshRenderer>();
            water.AddComponent<TextureOffset>();
        }
        // Tiles 8, 9 and 10 each get a wall 20 units left of center.
        if (toughness >= 8)
        {
            var wall = Make("Wall", go.transform, "Wall").At(-20, 0, 0);
            Box(wall, new Vector3(0, 2, 0), new Vector3(10, 4, 1));
            wall.AddComponent<HealthComponent>().health = 100;
            wall.AddComponent<Wall>();
        }
        // Only tile 10, which also has a wall, gets the neutral vault, 25 units back along z.
        if (toughness == 10)
        {
            var vault = Make("Neutral Vault", go.transform, "Vault").At(0, 0, -25);
            Box(vault, new Vector3(0, 1, 0), new Vector3(4, 2, 4));
            vault.AddComponent<Animator>().runtimeAnimatorController = Clips(0.5f, 1);
            vault.AddComponent<HealthComponent>().health = 150;
            Make("Value", vault.transform).AddComponent<TextMesh>();
            var neutralVault = vault.AddComponent<NeutralVault>();
            neutralVault.itemToStore = items[1];
            // The 6 by 6 trigger around the 4 by 4 solid box is the collider handed to the vault.
            neutralVault.trigger = Box(vault, new Vector3(0, 1, 0), new Vector3(6, 2, 6), true);
        }
        return cell;
    }

    static HexCell BaseTile(Transform parent, int number)
    {
        var go = Make("Base " + number, parent);
        // Same layer and ground box as an ordinary tile, plus a 20 by 4 by 20 trigger over the
        // middle.
        go.layer = AimLayer;
        Box(go, new Vector3(0, -0.5f, 0), new Vector3(86.6f, 1, 100));
        Box(go, new Vector3(0, 1, 0), new Vector3(20, 4, 20), true);
        var cell = go.AddComponent<HexCell>();
        var playerBase = go.AddComponent<PlayerBase>();
        playerBase.playerNumber = number;
        playerBase.ItemObjective = Make("Item Objective", go.transform);
        var spawn = go.AddComponent<PlayerSpawn>();
        spawn.distanceFromCenter = 25;
        // The factory stands 25 units left of center with an 8 by 4 by 8 trigger.
        var factory = Make("ToyFactory", go.transform, "ToyFactory").At(-25, 0, 0);
        Box(factory, new Vector3(0, 1, 0), new Vector3(8, 4, 8), true);
        for (int i = 0; i < 6; i++)
        {
            // Vaults 1 to 3 form a column at x -14 and vaults 4 to 6 a column at x 14. i % 3 gives
            // z values of -10, 0 and 10, so vault 5 (i = 4) stands at (14, 0, 0).
            var vaultObject = Make("Vault " + (i + 1), go.transform, "Vault").At(i < 3 ? -14 : 14, 0, -10 + 10 * (i % 3));
            vaultObject.AddComponent<Animator>().runtimeAnimatorController = Clips(0.5f, 1);
            vaultObject.AddComponent<HealthComponent>().health = 100;
            Make("Value", vaultObject.transform).AddComponent<TextMesh>();
            var vault = vaultObject.AddComponent<Vault>();
            vault.playerBase = playerBase;
            Box(vaultObject, new Vector3(0, 1, 0), new Vector3(3, 2, 3));
            vault.trigger = Box(vaultObject, new Vector3(0, 1, 0), new Vector3(4, 2, 4), true);
            // This writes into an existing array, so PlayerBase.vaults must already hold at least
            // six slots.
            playerBase.vaults[i] = vault;
        }
        var marker = Make("Base Marker", go.transform).At(0, 10, 0);
        marker.AddComponent<SpriteRenderer>();
        var visible = marker.AddComponent<VisibleByDistance>();
        Set(visible, "maxDistance", 60f);
        Set(visible, "minDistance", 10f);
        return cell;
    }

    static GameObject Player(Transform parent, string name, GameObject[] toys)
    {
        // The name also becomes playerName below, so the prefab is "Player" and the local players
        // are "Player 1" and "Player 2".
        var go = Make(name, parent, "Player");
        go.AddComponent<Rigidbody>();
        Box(go, new Vector3(0, 0.5f, 0), new Vector3(2, 1, 3));
        go.AddComponent<Animator>();
        go.AddComponent<HealthComponent>().health = 100;
        var car = Make("Car", go.transform);
        car.AddComponent<SkinnedMeshRenderer>();

        var aim = Make("Aim", go.transform).At(0, 20, 10);
        // Projector size 3 matches the aimStartSize given to the controller below.
        aim.AddComponent<Projector>().orthographicSize = 3;
        Make("Cone", aim.transform).AddComponent<MeshRenderer>();
        // Find looks up the child by name, so the object made on the line above must keep the name
        // "Cone".
        Set(aim.AddComponent<AimConeHandler>(), "coneTransform", aim.transform.Find("Cone"));

        var ui = Make("UI", go.transform);
        var resources = new ResourceUI
        {
            commonText = MakeText("Common", ui.transform),
            unCommonText = MakeText("Uncommon", ui.transform),
            rareText = MakeText("Rare", ui.transform),
            money = MakeText("Money", ui.transform),
            thiefText = MakeText("Thieves", ui.transform),
            smugglerText = MakeText("Smugglers", ui.transform),
            hwManText = MakeText("Highwaymen", ui.transform),
        };
        var selector = Make("Troop Selector", ui.transform).AddComponent<Animator>();
        var defeat = Make("Defeated", ui.transform);
        MakeText("Defeat Text", defeat.transform, "You were defeated");
        // The defeat text is built while its parent is active and is then hidden with it.
        defeat.SetActive(false);

        var factoryUI = Make("Toy Factory UI", ui.transform);
        // The factory UI starts hidden, and so does the scrap menu inside it; the factory menu
        // itself is left active under it.
        factoryUI.SetActive(false);
        var menuSelection = factoryUI.AddComponent<MenuSelection>();
        var factoryMenu = Make("Toy Factory Menu", factoryUI.transform);
        var factory = factoryMenu.AddComponent<ToyFactoryMenu>();
        // Texts numbers its entries from 1, so this makes "Wood 1" to "Wood 3".
        factory.woodTexts = Texts(factoryMenu.transform, "Wood", 3);
        factory.plasticTexts = Texts(factoryMenu.transform, "Plastic", 3);
        factory.electronicTexts = Texts(factoryMenu.transform, "Electronics", 3);
        factory.minionAmountTexts = Texts(factoryMenu.transform, "Toys", 4);
        factory.minionImage = Make("Toy Image", factoryMenu.transform).AddComponent<Image>();
        factory.minionSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        // The buttons are in the order Thief, Highwayman, Smuggler, and each calls its own method
        // on the factory menu.
        factory.tfMenuButtons = new[]
        {
            MakeButton("Buy Thief", factoryMenu.transform, factory, "ThiefButton"),
            MakeButton("Buy Highwayman", factoryMenu.transform, factory, "HighwaymanButton"),
            MakeButton("Buy Smuggler", factoryMenu.transform, factory, "SmugglerButton"),
        };
        var indicator = Make("Indicator", factoryMenu.transform);
        indicator.AddComponent<RectTransform>();
        Set(factory, "indicatorImage", indicator.AddComponent<Image>());

        var scrapMenu = Make("Item Scrap Menu", factoryUI.transform);
        scrapMenu.SetActive(false);
        var scrap = scrapMenu.AddComponent<ItemScrapMenu>();
        // Six item images and six scrap buttons, with every button calling ScrapButton and no
        // argument; the item texts are 24 entries in one list.
        scrap.itemImages = Enumerable.Range(1, 6).Select(i => Make("Item Image " + i, scrapMenu.transform).AddComponent<Image>()).ToArray();
        scrap.itemTexts = Texts(scrapMenu.transform, "Slot", 24).ToList();
        scrap.resourceTexts = Texts(scrapMenu.transform, "Resource", 3);
        scrap.iSMenuButtons = Enumerable.Range(1, 6).Select(i => MakeButton("Scrap Slot " + i, scrapMenu.transform, scrap, "ScrapButton")).ToArray();
        // The factory menu comes first in the selection and the scrap menu second.
        menuSelection.menuLists = new List<GameObject> { factoryMenu, scrapMenu };
        resources.itemScrapMenu = scrap;

        var minimapCanvas = Make("Minimap Canvas", go.transform);
        minimapCanvas.AddComponent<Canvas>();
        var minimapImage = Make("Minimap", minimapCanvas.transform).AddComponent<RawImage>();
        minimapCanvas.AddComponent<AttachToCamera>();
        var minimapCamera = Make("Minimap Camera", go.transform);
        minimapCamera.AddComponent<Camera>();
        var minimap = minimapCamera.AddComponent<MinimapCamHandler>();
        // The minimap camera follows and turns with this player from 80 units above it, rendering
        // at 256 by 256 with size 60.
        Set(minimap, "minimapResolution", new MinimapResolution { x = 256, y = 256 });
        Set(minimap, "playerTransform", go.transform);
        Set(minimap, "camSize", 60f);
        Set(minimap, "CameraOffset", new Vector3(0, 80, 0));
        Set(minimap, "minimapRI", minimapImage);
        Set(minimap, "followPlayer", true);
        Set(minimap, "rotateWithPlayer", true);

        var icon = Make("Minimap Icon", go.transform);
        icon.AddComponent<SpriteRenderer>();
        Set(icon.AddComponent<MinimapIconHandler>(), "getPlayerColor", true);
        var healthbar = Make("Healthbar", go.transform);
        Make("Slider", healthbar.transform).AddComponent<Slider>();
        healthbar.AddComponent<HealthbarScript>();
        var flash = Make("Boost Flash", go.transform);
        flash.AddComponent<MeshRenderer>();
        // The same flash script is handed to the controller in flashScripts below.
        var flashing = flash.AddComponent<flashScript>();
        Set(flashing, "flashDuration", 0.5f);
        var drop = Make("Sweat Drop", go.transform);
        drop.SetActive(false);
        var sweat = Make("Sweat", go.transform).At(0, 2, 0).AddComponent<SweatScript>();
        // The sweat drop starts hidden and is held by the SweatScript placed 2 units up.
        sweat.sweatDrop = drop;

        var player = go.AddComponent<Player>();
        player.alive = true;
        player.playerName = name;
        player.resourceUI = resources;
        player.defeatUI = defeat;

        var controller = go.AddComponent<MovePosController>();
        controller.carGameObject = car;
        controller.aimObject = aim;
        controller.troopSelectorAnim = selector;
        controller.tfMenu = factoryUI;
        // Drive tuning is set directly on public fields; the boost and drift values below go to
        // private fields through Set.
        controller.maxSpeed = 1500;
        controller.accelSpeed = 60;
        controller.deaccelSpeed = 40;
        controller.relativeDriftSpeedLimit = 0.5f;
        controller.driftStepSpeed = 10;
        controller.driftTurnSpeed = 150;
        controller.turnspeed = 120;
        controller.aimSpeed = 30;
        controller.spawnOffset = new Vector3(0, 0, -4);
        Set(controller, "aimStartSize", 3f);
        Set(controller, "boostMultiplier", 1.5f);
        Set(controller, "minBoostMultiplier", 1f);
        Set(controller, "boostDuration", 1.5f);
        Set(controller, "postBoostCooldown", 3f);
        Set(controller, "boostTurnSpeedMultiplier", 0.5f);
        Set(controller, "carlikeBehaviour", true);
        Set(controller, "maxDriftAngle", 30f);
        Set(controller, "flashScripts", new[] { flashing });
        // One pool of 10 for each toy kind, in the toy array's order. Each pool tag equals its
        // toy's object name, not the object's tag, which is "Toy" for all three.
        controller.minionPools = new List<MovePosController.Pool>
        {
            new MovePosController.Pool { tag = "Thief", prefab = toys[0], size = 10 },
            new MovePosController.Pool { tag = "Smuggler", prefab = toys[1], size = 10 },
            new MovePosController.Pool { tag = "Highwayman", prefab = toys[2], size = 10 },
        };
        return go;
    }

    static Text[] Texts(Transform parent, string name, int count)
    {
        // Names run from 1 to count, so Texts(p, "Slot", 24) gives "Slot 1" to "Slot 24".
        return Enumerable.Range(1, count).Select(i => MakeText(name + " " + i, parent)).ToArray();
    }

    /// <summary>
    /// Sets a [SerializeField] private field, as the inspector does.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // Instance with both Public and NonPublic finds a field of either visibility declared on
        // the runtime type, but not a private field declared in a base class. A misspelt name
        // makes GetField return null, and the call then throws NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}
