using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives scene "main" as the example builds it, through the example's commands.
/// </summary>
static class Play {
    /// <summary>
    /// Loads scene "main" anew with the pointer up and time running, whatever a test before left.
    /// </summary>
    public static void Load() {
        Input.SetKey(KeyCode.Mouse0, false);
        Time.timeScale = 1;
        Host.Start();
    }

    public static void Start(int day = 1, float points = 0) {
        Load();
        (Host.orders.day, Host.orders.points) = (day, points);
        Run("button start");
    }

    public static void Run(params string[] lines) {
        foreach (string line in lines) {
            Host.Run(line);
        }
    }

    /// <summary>
    /// What the commands print, the sounds among it.
    /// </summary>
    public static string Output(params string[] lines) {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try {
            Run(lines);
        } finally {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    public static string At(string command, Vector2 p) => FormattableString.Invariant($"{command} {p.x} {p.y}");

    public static void Drag(Vector2 from, Vector2 to) => Run(At("move", from), "down", At("move", to) + " 0.3", "wait 0.1", "up", "wait 0.5");
    public static void Click(Vector2 at) => Run(At("move", at), "down", "up");

    /// <summary>
    /// Slides the Delivery Box tray up past the shipping mark, and back down.
    /// </summary>
    public static string SlideUp() => Output("move 5.2 -2.7", "down", "move 5.2 -0.9 0.3", "wait 0.1");
    public static string SlideDown() => Output("move 5.2 -2.7 0.3", "up");
    public static string Ship() => SlideUp() + SlideDown();

    /// <summary>
    /// The robot drives up from the room's middle into the room fridge.
    /// </summary>
    public static void ReachFridge() => Run("key W 1", "wait 1");

    public static KitchenItem Find(string path) => Host.kitchen.transform.Find(path).GetComponent<KitchenItem>();
    public static KitchenItem Tray => Find("DeliveryBox/Tray");

    public static KitchenItem[] Items(string typeName) =>
        Host.kitchen.GetComponentsInChildren<KitchenItem>().Where(i => i.typeName == typeName).ToArray();

    /// <summary>
    /// Cuts every item of the type as the knife does, then lets the frame end.
    /// </summary>
    public static void Chop(string typeName, int cuts = 1) {
        foreach (KitchenItem item in Items(typeName)) {
            for (int i = 0; i < cuts; i++) {
                item.GetComponent<FoodItem>().Chop(1, new Vector2(1, 0));
            }
        }
        Run("wait 0.02");
    }
}
