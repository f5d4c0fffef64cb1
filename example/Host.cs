// The start: does the part of Unity, the host, and no more. It builds the scene in code as the scene
// file would hold it (placeholder values, blank audio clips), runs the frames and feeds the player's
// input lines, one frame after each (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main only loops over input lines; Start and Step are public, so another caller can drive the
/// same scene one line at a time without the console.
/// </summary>
public static class Host
{
    /// <summary>
    /// Unity's built-in Ignore Raycast layer. The building templates sit on it, so the tile mask of
    /// 1 &lt;&lt; 8 (256) never hits their colliders.
    /// </summary>
    const int IgnoreRaycastLayer = 2;
    const int TilesLayer = 8;
    static readonly string[] itemNames = { "Cap", "Beanie", "Jacket" };

    public static void Main()
    {
        Start();
        string line;
        // The loop stops at the end of input or once game code has called Application.Quit,
        // whichever comes first.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Step(line);
        }
    }

    /// <summary>
    /// Registers the scene builder as scene 0, loads it and runs the first frame.
    /// </summary>
    public static void Start()
    {
        // int.Parse and Vector3's F2 formatting follow the current culture, so fixing it keeps "."
        // as the decimal mark in every transcript.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The builder must be registered before Load, because Load looks up and calls builders[0].
        SceneManager.builders[0] = BuildScene;
        Engine.Load(0);
        // This first frame runs Awake and Start on every active behaviour before any input line is
        // read.
        Engine.Frame();
    }

    /// <summary>
    /// Applies one input line, then runs its frames (show prints after its frame); a line starting
    /// with # is only printed.
    /// </summary>
    public static void Step(string line)
    {
        // Echoing each line keeps input and output interleaved in the transcript.
        Console.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and # lines return here, so they run no frame at all.
        if (words.Length == 0 || words[0].StartsWith("#")) { return; }
        // Every other command runs one frame. Input set here, such as a click, is seen by that
        // frame's Update and then cleared at the frame's end.
        int frames = 1;
        PointerEventData eventData = new PointerEventData();
        switch (words[0])
        {
            case "mouse": Input.mousePosition = new Vector3(int.Parse(words[1]), int.Parse(words[2]), 0f); break;
            case "click": Input.buttonPressed = 0; break;
            // The word must name a KeyCode member exactly, otherwise Enum.Parse throws.
            case "key": Input.keyHeld = Enum.Parse<KeyCode>(words[1]); break;
            // enter, exit and press call the handlers on the named object directly, with no hit
            // test. GameObject.Find sees only active objects, and a missing one is reported by
            // Send.
            case "enter": Send<IPointerEnterHandler>(GameObject.Find(words[1]), handler => handler.OnPointerEnter(eventData)); break;
            case "exit": Send<IPointerExitHandler>(GameObject.Find(words[1]), handler => handler.OnPointerExit(eventData)); break;
            case "press": Send<IPointerClickHandler>(GameObject.Find(words[1]), handler => handler.OnPointerClick(eventData)); break;
            case "drag": Drag(words); break;
            // The word must name a public GameManager method whose parameters take exactly the
            // remaining words as strings; for example, "button X a b" calls X("a", "b").
            case "button": typeof(GameManager).GetMethod(words[1]).Invoke(GameManager(), words.Skip(2).ToArray<object>()); break;
            // "wait 0" or a negative count runs no frame.
            case "wait": frames = int.Parse(words[1]); break;
            // show first runs its one frame, then prints on the last line, so the output includes
            // that frame's Update.
            case "show": break;
            // An unknown word still runs its frame.
            default: Console.WriteLine("Unknown input: " + words[0]); break;
        }
        for (int x = 0; x < frames; x++)
        {
            Engine.Frame();
        }
        if (words[0] == "show") { Show(); }
    }

    /// <summary>
    /// The event system's order: pointer down, begin drag, drag, drop on the target, end drag.
    /// </summary>
    static void Drag(string[] words)
    {
        // For "drag Cap 150 250 HeadSlot", words[2] and words[3] give the release point, and
        // words[4] is an optional drop target.
        GameObject item = GameObject.Find(words[1]);
        // pointerDrag tells a drop handler which object is being dragged.
        PointerEventData eventData = new PointerEventData { pointerDrag = item };
        Send<IPointerDownHandler>(item, handler => handler.OnPointerDown(eventData));
        Send<IBeginDragHandler>(item, handler => handler.OnBeginDrag(eventData));
        // The mouse moves only after begin drag, so begin drag sees the grab point and drag sees
        // the release point. For example, Cap at (100, 150) grabbed at (110, 160) and dragged to
        // (150, 250) ends at (140, 240).
        Input.mousePosition = new Vector3(int.Parse(words[2]), int.Parse(words[3]), 0f);
        Send<IDragHandler>(item, handler => handler.OnDrag(eventData));
        if (words.Length > 4) { Send<IDropHandler>(GameObject.Find(words[4]), handler => handler.OnDrop(eventData)); }
        // End drag always comes last, so the item's handler runs after any drop handler has acted.
        Send<IEndDragHandler>(item, handler => handler.OnEndDrag(eventData));
    }

    /// <summary>
    /// Reaches only components on the target itself, not its parents or children, in the order they
    /// were attached.
    /// </summary>
    static void Send<T>(GameObject target, Action<T> handle)
    {
        if (target == null) { Console.WriteLine("No such object on screen."); return; }
        foreach (T handler in target.GetComponents<T>())
        {
            handle(handler);
        }
    }

    /// <summary>
    /// Looked up on each call, because Load destroys and rebuilds every object, which would leave a
    /// kept reference pointing at a removed GameManager.
    /// </summary>
    static GameManager GameManager() => GameObject.Find("GameManager").GetComponent<GameManager>();

    /// <summary>
    /// activeInHierarchy, so the build menu counts as hidden whenever its parent, the gameplay
    /// menu, is hidden.
    /// </summary>
    static string Shown(GameObject menu) => menu.activeInHierarchy ? "shown" : "hidden";

    /// <summary>
    /// Prints what a player sees.
    /// </summary>
    static void Show()
    {
        GameManager gm = GameManager();
        // Find sees only active objects, so this relies on the preview object being active while
        // placement mode is on.
        string placement = gm.isInPlacementMode ? "on, preview at " + GameObject.Find("ProposedBuilding").transform.position : "off";
        Console.WriteLine($"State {gm.gameState}: main menu {Shown(gm.Menu_MainMenu)}, gameplay menu {Shown(gm.Menu_Gameplay)}, build menu {Shown(gm.Menu_BuildMenu)}, placement mode {placement}");
        Console.WriteLine($"Dollars {gm.textDollars.text}, people {gm.textPeople.text}, happiness {gm.textHappiness.text}, pollution {gm.textPollution.text}");
        if (gm.popup.activeInHierarchy)
        {
            Transform popup = gm.popup.transform;
            // Child 0 is the heading and child 1 the info text, in the order BuildScene creates
            // them.
            Console.WriteLine($"Popup at {popup.position}: {popup.GetChild(0).GetComponent<Text>().text}\n{popup.GetChild(1).GetComponent<Text>().text}");
        }
        Transform tiles = gm.terrainTiles_Folder.transform;
        // Placed tiles are clones named with "(Clone)". Hidden tiles and blank clones are dropped
        // here, so only built buildings such as "Farm(Clone)" are listed.
        IEnumerable<Transform> built = Enumerable.Range(0, tiles.childCount).Select(tiles.GetChild).Where(tile => tile.gameObject.activeSelf && tile.name != "tile_BLANK(Clone)");
        Console.WriteLine("Built: " + string.Join(", ", built.Select(tile => tile.name + " at " + tile.position)));
        SlotManager slotManager = GameObject.Find("CharacterSlots").GetComponent<SlotManager>();
        // Slots print in the order BuildScene added them: head, then torso.
        Console.WriteLine("Slots: " + string.Join(", ", slotManager.allSlots.Select(slot => slot.name + " wears " + (slot.slotIsOccupied ? slot.wornItem.name : "nothing"))));
        // The parent name shows whether an item lies in the shop (Items) or on a slot.
        Console.WriteLine("Items: " + string.Join(", ", itemNames.Select(GameObject.Find).Select(item => item.name + " at " + item.transform.position + " under " + item.transform.parent.name)));
        Console.WriteLine($"Music: prosperity {gm.audSrc_Prosperity.volume:F2}, population {gm.audSrc_Industriousness.volume:F2}, happiness {gm.audSrc_Happiness.volume:F2}, pollution {gm.audSrc_Pollution.volume:F2}; sound effect {gm.audSrc.clip?.name ?? "none"}");
    }

    static GameObject UI(string name, Transform parent, float x, float y, params Type[] components)
    {
        // Appending RectTransform makes the object take a RectTransform in place of its plain
        // Transform.
        GameObject obj = new GameObject(name, components.Append(typeof(RectTransform)).ToArray());
        // The parent is set before localPosition, because the parent setter keeps the world
        // position. Setting localPosition afterwards puts x and y relative to the parent.
        obj.transform.parent = parent;
        obj.transform.localPosition = new Vector3(x, y, 0f);
        return obj;
    }

    static TerrainTile Tile(Transform prefabs, string name, int layer, string tileName, string tileType, int costDollars, int costPeople, int effectDollars, int effectPeople, int effectHappiness, int effectPollution)
    {
        GameObject obj = new GameObject(name, typeof(TerrainTile), typeof(BoxCollider)) { layer = layer };
        obj.transform.parent = prefabs;
        // Each tile's collider covers 20 by 20 world units, centred on its position.
        obj.GetComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
        TerrainTile tile = obj.GetComponent<TerrainTile>();
        tile.tileName = tileName;
        tile.tileType = tileType;
        tile.costDollars = costDollars;
        tile.costPeople = costPeople;
        tile.effectDollars = effectDollars;
        tile.effectPeople = effectPeople;
        tile.effectHappiness = effectHappiness;
        tile.effectPollution = effectPollution;
        // Empty arrays mean the tile has no requirements until a caller sets them.
        tile.requiredTiles = new TerrainTile[0];
        tile.requiredTileTypes = new string[0];
        return tile;
    }

    /// <summary>
    /// Scene 0, as its scene file would hold it. Screen and world share their units: the camera looks
    /// down on the screen's centre, so the tile at world (x, 0, z) lies under screen point (x, z).
    /// </summary>
    static void BuildScene()
    {
        // The camera sits at (500, 100, 300), so screen point (x, y) casts straight down from (x,
        // 100, y).
        new GameObject("MainCamera", typeof(Camera)).transform.position = new Vector3(Screen.width / 2f, 100f, Screen.height / 2f);
        GameObject ground = new GameObject("Ground", typeof(BoxCollider)) { layer = TilesLayer };
        ground.transform.position = new Vector3(50f, -1f, 50f);
        // The ground box spans x and z from -100 to 200, so a mouse position outside that square
        // finds no ground to hit.
        ground.GetComponent<BoxCollider>().size = new Vector3(300f, 1f, 300f);

        Transform prefabs = new GameObject("Prefabs").transform;
        // An inactive parent keeps the templates out of Frame, Find and Raycast. Instantiate
        // clones them at the root with no parent, so each clone is active.
        prefabs.gameObject.SetActive(false);
        // The blank tile is the only template on the tile layer, so placed blank clones can be hit
        // by the ground raycast.
        TerrainTile blank = Tile(prefabs, "tile_BLANK", TilesLayer, "Blank", "", 0, 0, 0, 0, 0, 0);
        blank.isBlankTile = true;
        // The numbers are, in order: cost in dollars, cost in people, and effect on dollars,
        // people, happiness and pollution; for example, Farm costs 100 dollars and adds 20
        // dollars, 2 people and 1 happiness.
        TerrainTile farm = Tile(prefabs, "Farm", IgnoreRaycastLayer, "Farm", "Farm", 100, 0, 20, 2, 1, 0);
        TerrainTile houses = Tile(prefabs, "Houses", IgnoreRaycastLayer, "Houses", "Housing", 150, 1, -5, 10, 2, 1);
        houses.requiredTileTypes = new[] { "Farm" };
        TerrainTile powerStation = Tile(prefabs, "PowerStation", IgnoreRaycastLayer, "Power Station", "Power", 200, 2, 60, -1, -8, 5);
        powerStation.requiredTiles = new[] { houses };
        powerStation.requiredTileTypes = new[] { "Farm" };

        // The AudioSource passed to the constructor is the object's first, so
        // GetComponent<AudioSource> finds it rather than the four music sources added after.
        GameObject managerObject = new GameObject("GameManager", typeof(GameManager), typeof(AudioSource));
        GameManager gm = managerObject.GetComponent<GameManager>();
        gm.audSrc_Prosperity = managerObject.AddComponent<AudioSource>();
        gm.audSrc_Industriousness = managerObject.AddComponent<AudioSource>();
        gm.audSrc_Happiness = managerObject.AddComponent<AudioSource>();
        gm.audSrc_Pollution = managerObject.AddComponent<AudioSource>();
        // Each array holds one clip, so whichever index is chosen, the sound effect shown is
        // always the same.
        gm.sfx_dings = new[] { new AudioClip { name = "ding" } };
        gm.sfx_rustles = new[] { new AudioClip { name = "rustle" } };
        gm.sfx_applause = new[] { new AudioClip { name = "applause" } };
        gm.statsDollars = 500;
        gm.statsPeople = 5;
        // 1 << 8 = 256, so only the ground and blank tiles can be hit.
        gm.layerMask = 1 << TilesLayer;
        gm.terrainTiles_Folder = new GameObject("TerrainTiles");
        gm.tile_blank = blank;

        BuildingPreview preview = new GameObject("ProposedBuilding", typeof(BuildingPreview)).GetComponent<BuildingPreview>();
        preview.previewObjects = new List<GameObject>();
        preview.layerMask = 1 << TilesLayer;

        Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        gm.Menu_MainMenu = UI("MainMenu", canvas, 500f, 300f);
        gm.Menu_Gameplay = UI("GameplayMenu", canvas, 0f, 0f);
        // The four stats sit in a row at y 580, at x 100, 250, 400 and 550.
        Text[] stats = new[] { "TextDollars", "TextPeople", "TextHappiness", "TextPollution" }.Select((name, x) => UI(name, gm.Menu_Gameplay.transform, 100f + 150f * x, 580f, typeof(Text)).GetComponent<Text>()).ToArray();
        gm.textDollars = stats[0];
        gm.textPeople = stats[1];
        gm.textHappiness = stats[2];
        gm.textPollution = stats[3];
        // Under the gameplay menu, so hiding that menu hides the build menu too.
        gm.Menu_BuildMenu = UI("BuildMenu", gm.Menu_Gameplay.transform, 0f, 0f);

        gm.popup = UI("Popup", canvas, 0f, 0f, typeof(BuildTilePopup));
        BuildTilePopup popup = gm.popup.GetComponent<BuildTilePopup>();
        popup.gm = gm;
        popup.rectTransform = (RectTransform)gm.popup.transform;
        popup.dockedPosition = new Vector3(850f, 450f, 0f);
        Text heading = UI("PopupHeading", gm.popup.transform, 0f, 40f, typeof(Text)).GetComponent<Text>();
        Text info = UI("PopupInfo", gm.popup.transform, 0f, 0f, typeof(Text)).GetComponent<Text>();
        // It is hidden only after its children exist. While hidden, Find cannot see it or them,
        // and Frame skips its behaviours.
        gm.popup.SetActive(false);
        foreach (TerrainTile building in new[] { farm, houses, powerStation })
        {
            // All icons overlap at (150, 50). Input commands tell them apart by name: Icon_Farm,
            // Icon_Houses, Icon_PowerStation.
            BuildIcon icon = UI("Icon_" + building.name, gm.Menu_BuildMenu.transform, 150f, 50f, typeof(BuildIcon), typeof(Button)).GetComponent<BuildIcon>();
            icon.tile = building;
            // The icons point at the inactive templates, not at placed clones.
            icon.myPrefab = building.gameObject;
            icon.popup = gm.popup;
            icon.headingTextTarget = heading;
            icon.infoTextTarget = info;
        }

        //  Change room: the shop left of x 390, the character's slots right of it
        Transform items = UI("Items", canvas, 0f, 0f).transform;
        UI("Dummy", canvas, 0f, 0f);
        SlotManager slotManager = UI("CharacterSlots", canvas, 0f, 0f, typeof(SlotManager)).GetComponent<SlotManager>();
        foreach ((string name, SlotType type, float y) in new[] { ("HeadSlot", SlotType.Head, 450f), ("TorsoSlot", SlotType.Torso, 300f) })
        {
            // Slots sit at x 600, right of the x 390 split. The head slot is at y 450 and the
            // torso slot at y 300.
            GameObject slot = UI(name, slotManager.transform, 600f, y, typeof(CharacterSlot), typeof(ItemDropHandler));
            slot.GetComponent<CharacterSlot>().slotType = type;
            // The doll position equals the slot's own position, for example (600, 450) for the
            // head slot.
            slot.GetComponent<ItemDropHandler>().dollPosition = new Vector2(600f, y);
            slotManager.allSlots.Add(slot.GetComponent<CharacterSlot>());
        }
        // Items lies at (0, 0), so each item's local position is also its world position, at y
        // 150. Cap and Beanie go on the head and Jacket on the torso.
        foreach ((string name, SlotType type, float x) in new[] { (itemNames[0], SlotType.Head, 100f), (itemNames[1], SlotType.Head, 200f), (itemNames[2], SlotType.Torso, 300f) })
        {
            UI(name, items, x, 150f, typeof(ClothesItem), typeof(ItemDragHandler), typeof(Image), typeof(CanvasGroup)).GetComponent<ClothesItem>().slotType = type;
        }
    }
}
