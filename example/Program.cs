// The host's part, which the engine would do: builds scene "main" in code (only the objects the
// scripts find or are handed, no art), reads the player's commands from standard input, runs
// frames of 0.02 s and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Build fills these static fields each time scene "main" is built, and Button and Show read them,
/// so Start has to run before any command; a rebuild replaces them with the new scene's objects.
/// </summary>
public static class Host {
    public const float Step = 0.02f;
    public static MenuScreen menu;
    public static OrderScreen orders, score;
    public static GameObject kitchen, room, delivered, mainCanvas;
    public static DragHand hand;
    /// <summary>
    /// The roots Show walks: Kitchen, Room and Delivered. Menu, MainCanvas, Prefabs, the camera and
    /// DragHand are not among them, so their sprites and lights never print.
    /// </summary>
    static GameObject[] roots;
    /// <summary>
    /// Where the last move ended, and so where the next one starts; (0, 0) before the first move.
    /// </summary>
    static Vector2 pointer;

    public static void Main() {
        Start();
        string line;
        // Stops at the end of input or once Application.Quit has run during a command.
        while (!Application.quit && (line = Console.ReadLine()) != null) {
            Run(line);
        }
    }

    /// <summary>
    /// Registers scene "main" and loads it; the frame's end builds it.
    /// </summary>
    public static void Start() {
        SceneManager.Register("main", Build);
        SceneManager.LoadScene("main");
        // Start messages go out at the beginning of a frame, and this frame's beginning sees no
        // objects yet, so the scene's Start messages come with the first command that runs a
        // frame; Awake and OnEnable run here, when the load wakes the new roots.
        Engine.Frame();
    }

    static void Frames(float seconds) {
        // Rounds to a whole number of frames, to even on a half, and runs at least one: wait 1
        // gives 50 frames, wait 0.01 gives 0.5, rounded to 0 and raised to 1, and wait 0 still
        // runs one.
        for (int i = Math.Max(1, (int)Math.Round(seconds / Step)); i > 0; i--) {
            Engine.Frame(Step);
        }
    }

    public static void Run(string line) {
        // Empty entries are dropped, so extra spaces don't count as words and a blank line gives
        // no words, which the null case answers with nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Word i read as a number in the invariant culture, so 0.5 always takes a dot; a missing
        // word gives the fallback, and a bad one throws FormatException, caught below.
        float F(int i, float otherwise) => w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : otherwise;
        try {
            // A command whose word count or guard fits no case leaves the switch and gets the not
            // understood line, e.g. wait with no time.
            switch (w.FirstOrDefault()) {
                case null:
                    return;
                case "wait" when w.Length == 2:
                    Frames(F(1, 0));
                    return;
                case "move" when w.Length is 3 or 4:
                    // Glides in n equal steps, one frame each, so Pointer.Process sees a new
                    // position every frame and can send drag events: move 4 2 0.1 from (0, 0)
                    // gives n = 5 and positions (0.8, 0.4), (1.6, 0.8) up to (4, 2); with no time,
                    // n is 1 and the pointer jumps.
                    Vector2 from = pointer, to = new Vector2(F(1, 0), F(2, 0));
                    int n = Math.Max(1, (int)Math.Round(F(3, 0) / Step));
                    for (int i = 1; i <= n; i++) {
                        pointer = from + (to - from) * ((float)i / n);
                        Input.mousePosition = pointer;
                        Engine.Frame(Step);
                    }
                    return;
                case "down" or "up" when w.Length == 1:
                    // The when guard covers both words. The frame lets Pointer.Process see the
                    // press or release, since down and up are judged against the keys held at the
                    // last frame's end.
                    Input.SetKey(KeyCode.Mouse0, w[0] == "down");
                    Engine.Frame(Step);
                    return;
                case "key" when w.Length is 2 or 3:
                    // Matches the name without regard to case; an unknown name throws
                    // ArgumentException and so gives not understood.
                    KeyCode key = Enum.Parse<KeyCode>(w[1], true);
                    Input.SetKey(key, true);
                    Frames(F(2, 0));
                    // The release gets a frame of its own so GetKeyUp holds during it: key D 0.5
                    // holds D for 25 frames, then runs one more.
                    Input.SetKey(key, false);
                    Engine.Frame(Step);
                    return;
                // Button returns false for an unknown name or a button whose screen isn't showing,
                // and then this case doesn't match.
                case "button" when w.Length == 2 && Button(w[1]):
                    Engine.Frame(Step);
                    return;
                case "show" when w.Length == 1:
                    // Runs no frame, so it prints the state the last command left.
                    Console.Write(Show());
                    return;
            }
        } catch (FormatException) {
        } catch (ArgumentException) {
        }
        Console.WriteLine("not understood: " + line);
    }

    static bool Button(string name) {
        // Calls the screen's method directly rather than through pointer events. Menu buttons
        // count only while the Menu canvas is enabled, up and down only while MainCanvas is
        // active, and those scroll the order and score screens together.
        bool onMenu = menu.GetComponent<Canvas>().enabled;
        Action press = name switch {
            "start" when onMenu => menu.StartGame,
            "restart" when onMenu => menu.RestartGame,
            "quit" when onMenu => menu.QuitGame,
            "up" when mainCanvas.activeInHierarchy => () => { orders.UpLine(); score.UpLine(); },
            "down" when mainCanvas.activeInHierarchy => () => { orders.DownLine(); score.DownLine(); },
            _ => null,
        };
        press?.Invoke();
        return press != null;
    }

    public static string Show() {
        var o = new StringBuilder();
        if (menu.GetComponent<Canvas>().enabled) {
            o.AppendLine("MENU  [start] [restart] [quit]");
        }
        if (mainCanvas.activeInHierarchy) {
            o.AppendLine($"{orders.titleText.text}  {orders.timeText.text}  points {orders.pointsText.text}");
            Lines(o, "orders", orders.screenText.text);
            Lines(o, "score", score.screenText.text);
            if (hand.infoTextWindow.activeInHierarchy) {
                // Line breaks become | so the entry stays on one line; trailing space is trimmed
                // first so no empty part ends it.
                o.AppendLine("info: " + hand.infoTitle.text + " | " + hand.infoText.text.TrimEnd().Replace("\n", " | "));
            }
        }
        // Every transform under the three roots, each root included, printed as parent/name and
        // position.
        foreach (Transform t in roots.SelectMany(r => r.GetComponentsInChildren<Transform>())) {
            string path = (t.parent ? t.parent.name + "/" : "") + t.name + " " + t.position;
            SpriteRenderer s = t.GetComponent<SpriteRenderer>();
            // A sprite prints only when enabled and on a layer the main camera shows, so those on
            // Invisible never appear; lights print whatever their layer.
            if (s && s.enabled && Camera.main.Shows(t.gameObject)) {
                o.AppendLine("sprite " + path + " " + s.color);
            }
            Light l = t.GetComponent<Light>();
            if (l && l.enabled) {
                o.AppendLine("light " + path + " " + l.color + string.Format(CultureInfo.InvariantCulture, " x{0:F2}", l.intensity));
            }
        }
        return o.ToString();
    }

    static void Lines(StringBuilder o, string title, string text) {
        o.AppendLine(title + ":");
        // Rich-text tags are stripped and entries split at blank lines; Take runs before the blank
        // filter, so at most 12 print and blank ones among the first 12 lower that count.
        // <b>Bun</b>\n\nPlate prints Bun and Plate.
        foreach (string entry in Regex.Replace(text, "<[^>]*>", "").Split("\n\n").Take(12).Where(e => e.Trim() != "")) {
            o.AppendLine("  " + entry);
        }
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0) {
        var g = new GameObject(name);
        g.transform.SetParent(parent ? parent.transform : null);
        // These are world coordinates, set after parenting, so Build gives children their parent's
        // coordinates, such as Disabled at (8, 2) under Fridge at (8, 2).
        g.transform.position = new Vector3(x, y);
        return g;
    }

    static SpriteRenderer Sprite(GameObject g, Color color, int order = 0) {
        var s = g.AddComponent<SpriteRenderer>();
        s.color = color;
        // The pointer picks the collider whose nearest sprite up the hierarchy has the highest
        // order, so the furnace buttons at 5 win over the furnace at 0.
        s.sortingOrder = order;
        return s;
    }

    static Text Text(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static void Box(GameObject g, float w, float h, bool trigger = true) {
        var c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
    }

    /// <summary>
    /// A kitchen item with its sprite and trigger box; one that moves has a body with drag and a
    /// joint to sit on surfaces, the others a kinematic body.
    /// </summary>
    static KitchenItem Item(string name, GameObject parent, float x, float y, float w, float h, Color color, bool moves) {
        GameObject g = Obj(name, parent, x, y);
        g.layer = LayerMask.NameToLayer("OnSurface");
        Sprite(g, color);
        Box(g, w, h);
        var body = g.AddComponent<Rigidbody2D>();
        body.isKinematic = !moves;
        body.drag = body.angularDrag = 5;
        if (moves) {
            g.AddComponent<FixedJoint2D>();
        }
        var item = g.AddComponent<KitchenItem>();
        item.typeName = name;
        return item;
    }

    /// <summary>
    /// Fixed equipment: not dragged, never placed on anything.
    /// </summary>
    static KitchenItem Fixed(KitchenItem item) {
        item.canDrag = false;
        item.canHaveParentItem = false;
        return item;
    }

    static Equipment Equip(GameObject g, GameObject disable = null) {
        var e = g.AddComponent<Equipment>();
        // The optional second object gets a translucent grey sprite at order 5 over the item, kept
        // as disableSprite; without it disableSprite is null.
        e.disableSprite = disable ? Sprite(disable, new Color(0.3f, 0.3f, 0.3f, 0.7f), 5) : null;
        return e;
    }

    static GameObject Food(string name, GameObject parent, float w, float h, Color[] colors, GameObject cut = null, GameObject rest = null, int parts = 0) {
        // colors needs at least three entries, taken as raw, fried and burnt colour in that order.
        KitchenItem item = Item(name, parent, 0, 0, w, h, colors[0], true);
        var food = item.gameObject.AddComponent<FoodItem>();
        (food.rawColor, food.friedColor, food.burntColor) = (colors[0], colors[1], colors[2]);
        (food.chopItemPrefab, food.chopItemRestPrefab, food.chopPartsLeft, food.chopSpeed) = (cut, rest, parts, 3);
        return item.gameObject;
    }

    /// <summary>
    /// Scene "main". The kitchen is around the origin, the room at y 20 and Delivered at x 100.
    /// </summary>
    static void Build() {
        // Reseeds on every build, so each load of the scene draws the same random numbers.
        UnityEngine.Random.InitState(0);
        GameObject cam = Obj("Main Camera");
        cam.transform.position = new Vector3(0, 0, -10);
        // Invisible is layer 4 in the stub's list, so the mask has every bit but 16; objects on
        // that layer are neither printed nor hit by the pointer.
        cam.AddComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("Invisible"));
        cam.AddComponent<AudioSource>();
        Color grey = new Color(0.5f, 0.5f, 0.5f), dark = new Color(0.2f, 0.2f, 0.2f);

        kitchen = Obj("Kitchen");
        GameObject items = Obj("Items", kitchen);
        KitchenItem table = Fixed(Item("ChopTable", kitchen, -3, 0, 8, 6, grey, false));
        Equip(table.gameObject);
        KitchenItem knife = Item("Knife", items, -6, -2, 1.5f, 0.4f, Color.white, true);
        knife.isChopper = true;
        knife.chopClip = Clip("chop");
        knife.placedOn = table;

        GameObject box = Obj("DeliveryBox", kitchen, 4, -2);
        Sprite(box, dark);
        Equip(box);
        var delivery = box.AddComponent<DeliveryBox>();
        (delivery.successClip, delivery.errorClip) = (Clip("success"), Clip("error"));
        KitchenItem tray = Fixed(Item("Tray", box, 4, -2, 3, 2, grey, false));
        (tray.canDrag, tray.fixedDepth, tray.typeName) = (true, true, "Delivery Tray");
        (tray.GetComponent<Rigidbody2D>().isKinematic, tray.GetComponent<Rigidbody2D>().drag) = (false, 10);
        tray.gameObject.AddComponent<SliderJoint2D>().angle = -90;
        Obj("Light", box, 4, -0.5f).AddComponent<Light>();

        KitchenItem fridge = Fixed(Item("Fridge", kitchen, 8, 2, 3, 4, Color.white, false));
        fridge.canHaveSubItems = false;
        // The fridge's Equipment is kept for RoomFridge below, which gets it as
        // associatedEquipment.
        Equipment fridgeEquipment = Equip(fridge.gameObject, Obj("Disabled", fridge.gameObject, 8, 2));
        var doors = fridge.gameObject.AddComponent<Fridge>();
        Sprite(doors.openDoor = Obj("OpenDoor", fridge.gameObject, 6.5f, 2), grey, 3);
        Sprite(doors.closedDoor = Obj("ClosedDoor", fridge.gameObject, 8, 2), grey, 3);
        foreach (var (name, y) in new[] { ("FridgeTray3", 3f), ("FridgeTray4", 1.2f) }) {
            KitchenItem shelf = Fixed(Item(name, fridge.gameObject, 8, y, 2.4f, 1.2f, Color.white, false));
            (shelf.temperature, shelf.fixedTemperature, shelf.itemDepth) = (4, true, 1);
            shelf.GetComponent<SpriteRenderer>().sortingOrder = 1;
        }
        // Built inactive, so at load only NoFridgeSprite shows at its spot and its behaviours are
        // not woken.
        fridge.gameObject.SetActive(false);
        Sprite(Obj("NoFridgeSprite", kitchen, 8, 2), dark);

        KitchenItem furnace = Fixed(Item("Furnace", kitchen, 3, 3, 3, 2, dark, false));
        furnace.fixedTemperature = true;
        Equipment furnaceEquipment = Equip(furnace.gameObject, Obj("Disabled", furnace.gameObject, 3, 3));
        foreach (var (name, x, on) in new[] { ("On", 2f, true), ("Off", 4f, false) }) {
            GameObject button = Obj(name, furnace.gameObject, x, 2.15f);
            Sprite(button, on ? Color.green : Color.red, 5);
            Box(button, 0.6f, 0.4f);
            button.AddComponent<FurnaceButton>().toggle = on;
        }
        GameObject flames = Obj("Flames", furnace.gameObject, 3, 3);
        flames.AddComponent<ParticleSystem>();
        Sprite(flames, new Color(1, 0.5f, 0), 4);
        flames.SetActive(false);
        // Built inactive like the fridge, with its flames off as well; NoFurnaceSprite and its
        // light take its place.
        furnace.gameObject.SetActive(false);
        GameObject noFurnace = Obj("NoFurnaceSprite", kitchen, 3, 3);
        Sprite(noFurnace, dark);
        Obj("Light", noFurnace, 3, 3).AddComponent<Light>();

        room = Obj("Room", null, 0, 20);
        GameObject robot = Obj("Robot", room, 0, 20);
        Sprite(robot, Color.blue);
        Box(robot, 1, 1);
        var robotBody = robot.AddComponent<Rigidbody2D>();
        robotBody.drag = robotBody.angularDrag = 3;
        robot.AddComponent<MoveByKeys>();
        robot.AddComponent<EquipmentEnabler>();
        // Each room part gets its kitchen partner's Equipment as associatedEquipment and starts
        // inactive.
        foreach (var (name, x, y, partner) in new[] { ("RoomFridge", 0f, 24f, fridgeEquipment), ("RoomFurnace", 4f, 20f, furnaceEquipment) }) {
            KitchenItem roomPart = Fixed(Item(name, room, x, y, 2, 2, grey, false));
            roomPart.canHaveSubItems = false;
            Equip(roomPart.gameObject).associatedEquipment = partner;
            roomPart.gameObject.SetActive(false);
        }
        Obj("Directional light", room).AddComponent<Light>();
        // Fixed, yet built with moves set, so the lamp keeps a dynamic body and a FixedJoint2D;
        // mass 5 goes on that body.
        KitchenItem lamp = Fixed(Item("Lamp", room, -3, 6, 1, 1, Color.white, true));
        lamp.canHaveSubItems = false;
        lamp.gameObject.AddComponent<LampSwing>();
        lamp.GetComponent<Rigidbody2D>().mass = 5;
        Obj("Light", lamp.gameObject, -3, 5.5f).AddComponent<Light>().color = new Color(1, 0.9f, 0.6f);

        delivered = Obj("Delivered", null, 100, 0);

        GameObject prefabs = Obj("Prefabs");
        Color[] bun = { new Color(0.95f, 0.8f, 0.5f), new Color(0.7f, 0.45f, 0.2f), new Color(0.15f, 0.1f, 0.05f) };
        Color[] meat = { new Color(0.85f, 0.25f, 0.25f), new Color(0.55f, 0.3f, 0.15f), new Color(0.1f, 0.05f, 0.05f) };
        GameObject bunTop = Food("Bun Top", prefabs, 0.9f, 0.9f, bun), bunBottom = Food("Bun Bottom", prefabs, 1.2f, 1.2f, bun);
        GameObject piece = Food("Piece of Meat", prefabs, 1, 1, meat);

        GameObject menuObject = Obj("Menu");
        menuObject.AddComponent<Canvas>();
        menu = menuObject.AddComponent<MenuScreen>();
        menu.mainCanvas = mainCanvas = Obj("MainCanvas");
        mainCanvas.AddComponent<Canvas>();
        score = Obj("ScoreScreen", mainCanvas).AddComponent<OrderScreen>();
        score.screenText = Text("Text", score.gameObject);
        orders = Obj("OrderScreen", mainCanvas).AddComponent<OrderScreen>();
        (orders.titleText, orders.timeText, orders.pointsText, orders.screenText) =
            (Text("Title", orders.gameObject), Text("Time", orders.gameObject), Text("Points", orders.gameObject), Text("Text", orders.gameObject));
        (orders.scoreScreen, orders.kitchen, orders.room, orders.delivered, orders.chimeClip) = (score, kitchen, room, delivered, Clip("chime"));
        orders.bunPrefab = Food("Bun", prefabs, 1.2f, 1.2f, bun, bunTop, bunBottom, 1);
        orders.meatOnStickPrefab = Food("Meat on Stick", prefabs, 1.6f, 0.6f, meat, piece, null, 3);
        orders.panPrefab = Item("Pan", prefabs, 0, 0, 1.8f, 1.4f, dark, true).gameObject;
        orders.platePrefab = Item("Plate", prefabs, 0, 0, 1.6f, 1.6f, Color.white, true).gameObject;
        // Every Food and Item call above put an object under Prefabs; once inactive, Wake skips
        // them at load, and Show never reaches them.
        prefabs.SetActive(false);

        GameObject info = Obj("InfoWindow", mainCanvas);
        // MainCanvas starts inactive with the info window inside it, so the first show prints the
        // menu line and the scene objects only.
        mainCanvas.SetActive(false);
        GameObject handObject = Obj("DragHand");
        handObject.AddComponent<Rigidbody2D>().isKinematic = true;
        handObject.AddComponent<SpringJoint2D>();
        hand = handObject.AddComponent<DragHand>();
        (hand.kitchen, hand.delivered, hand.infoTextWindow, hand.infoTitle, hand.infoText) =
            (kitchen, delivered, info, Text("Title", info), Text("Text", info));
        roots = new[] { kitchen, room, delivered };
    }
}
