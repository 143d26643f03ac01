/*
 * Checks how kitchen items behave when dragged, stacked, cut, heated, stored in the fridge and
 * shipped, along with the robot and lamp in the room. Each test loads the menu or starts a day
 * through Play, then acts either with scripted pointer and key commands or by setting fields and
 * calling methods directly. The asserts read placement, parents, temperatures, colours, layers and
 * printed sounds. Knife gives the first knife, and Room finds a path below the room object,
 * inactive children included.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ItemTests {
    static KitchenItem Knife => Play.Items("Knife")[0];
    static Transform Room(string path) => Host.room.transform.Find(path);

    [Fact]
    public void DraggedItemSettlesWhereMostlyOverASurfaceAndCarriesItsStack() {
        Play.Start();
        Play.Run("wait 0.1");
        KitchenItem[] buns = Play.Items("Bun");
        Knife.placeOn(buns[3]);
        // The knife's offset from the bun is recorded so the drag can be shown to carry it along,
        // unchanged to within 0.01 in x and y.
        Vector3 knifeFromBun = Knife.transform.position - buns[3].transform.position;
        Play.Drag(buns[3].transform.position, new Vector2(4, -2));
        Assert.Equal(Play.Tray, buns[3].placedOn);
        Assert.Equal(buns[3], Knife.placedOn);
        Assert.True(((Vector2)(Knife.transform.position - buns[3].transform.position - knifeFromBun)).magnitude < 0.01f);
        // Dropped at (2.6, -2) the bun is not mostly over any surface, so it is placed on nothing.
        Play.Drag(buns[1].transform.position, new Vector2(2.6f, -2));
        Assert.True(buns[1].placedOn == null);

        // Refused placements leave things where they were: a bun cannot go onto the knife it
        // carries, the tray cannot go onto a bun, and a bun sent to the fridge stays on the chop
        // table.
        buns[3].placeOn(Knife);
        Assert.Equal(Play.Tray, buns[3].placedOn);
        Play.Tray.placeOn(buns[2]);
        Assert.True(Play.Tray.placedOn == null);
        buns[2].placeOn(Play.Find("Fridge"));
        Assert.Equal(Play.Find("ChopTable"), buns[2].placedOn);
    }

    [Fact]
    public void OverlapIsTheShareOfTheSecondBoxInsideTheFirstWhateverTheirDepth() {
        Play.Load();
        // Here half of the knife's box lies inside the tray's, while only 0.05 of the tray's box
        // lies inside the knife's; the knife's z of -1.01 changes nothing. Boxes apart, or a null
        // second item, give 0.
        Knife.transform.position = new Vector3(2.5f, -2, -1.01f);
        Assert.Equal(0.5f, DragHand.Overlap(Play.Tray, Knife), 3);
        Assert.Equal(0.05f, DragHand.Overlap(Knife, Play.Tray), 3);
        Knife.transform.position = new Vector3(-20, 0);
        Assert.Equal(0, DragHand.Overlap(Play.Tray, Knife));
        Assert.Equal(0, DragHand.Overlap(Play.Tray, null));
    }

    [Fact]
    public void InfoPanelShowsWhileAnItemIsHeld() {
        Play.Start();
        // Play.At builds a move command to a world point; pressing there picks up the bun and
        // shows its info.
        Play.Run("wait 0.1", Play.At("move", Play.Items("Bun")[0].transform.position), "down");
        Assert.Contains("info: Bun | AMBIENT | ?", Host.Show());
        Play.Run("up");
        Assert.DoesNotContain("info:", Host.Show());
        Play.Run("down", "wait 20.1");
        Assert.DoesNotContain("info:", Host.Show());
        Play.Run("up");
    }

    [Fact]
    public void InfoBandsAreUpperInclusiveAndEquipmentShowsItsPartner() {
        Play.Load();
        KitchenItem table = Play.Find("ChopTable");
        // Band limits are inclusive at the top: 10 is still COLD and 10.01 AMBIENT, 150 is HOT and
        // 150.01 SCALDING.
        foreach (var (temperature, band) in new[] { (0f, "FROZEN"), (10f, "COLD"), (10.01f, "AMBIENT"), (20f, "AMBIENT"),
                (40f, "LUKEWARM"), (80f, "WARM"), (150f, "HOT"), (150.01f, "SCALDING") }) {
            table.temperature = temperature;
            Host.hand.ShowItemInfo(table);
            Assert.StartsWith(band + "\n", Host.hand.infoText.text);
        }
        // The fridge's room part shows the title of its kitchen partner.
        Host.hand.ShowItemInfo(Room("RoomFridge").GetComponent<KitchenItem>());
        Assert.Equal("Fridge", Host.hand.infoTitle.text);
    }

    [Fact]
    public void KnifeSweptRightFastCutsFoodAndPushesTheLamp() {
        Play.Start();
        Play.Run("wait 0.1");
        foreach (KitchenItem bun in Play.Items("Bun")) {
            // A fried value is set on the buns to check that cut pieces inherit it.
            bun.GetComponent<FoodItem>().fried = 0.4f;
        }
        // The pointer picks up the knife at (-6, -2) and sweeps it right across the buns; one bun
        // becomes a top and a bottom that stay on the chop table.
        string printed = Play.Output("move -6 -2", "down", "move -5 -0.7 0.5", "move -1 -0.7 0.3", "wait 0.5", "up", "wait 2");
        Assert.Contains("sound: chop", printed);
        Assert.Equal(3, Play.Items("Bun").Length);
        KitchenItem[] pieces = Play.Items("Bun Top").Concat(Play.Items("Bun Bottom")).ToArray();
        Assert.Equal(2, pieces.Length);
        Assert.All(pieces, p => Assert.Equal(0.4f, p.GetComponent<FoodItem>().fried));
        Assert.All(pieces, p => Assert.Equal(Play.Find("ChopTable"), p.placedOn));

        // The lamp's own swing is turned off and its velocity cleared, so only the knife passing
        // it can move it.
        Room("Lamp").GetComponent<LampSwing>().enabled = false;
        Room("Lamp").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Vector3 lamp = Room("Lamp").position;
        Play.Run(Play.At("move", Knife.transform.position), "down", Play.At("move", lamp + new Vector3(-2, 0)) + " 0.5",
            Play.At("move", lamp + new Vector3(2, 0)) + " 0.2", "up");
        Assert.NotEqual(lamp, Room("Lamp").position);
    }

    [Fact]
    public void FurnaceButtonsHeatThePanAndMeatFriesThroughItsColours() {
        Play.Start(3);
        // The button at (2, 2.05) heats the furnace to 200 and shows its flames; the one at (4,
        // 2.05) sets it back to 20 and hides them.
        Play.Click(new Vector2(2, 2.05f));
        KitchenItem furnace = Play.Find("Furnace"), pan = Play.Items("Pan")[0];
        Assert.Equal(200, furnace.temperature);
        Assert.True(Host.kitchen.transform.Find("Furnace/Flames").gameObject.activeSelf);
        Play.Chop("Meat on Stick");
        KitchenItem meat = Play.Items("Piece of Meat")[0];
        FoodItem food = meat.GetComponent<FoodItem>();
        meat.placeOn(pan);
        Play.Run("wait 10");
        Host.hand.ShowItemInfo(pan);
        Assert.StartsWith("HOT", Host.hand.infoText.text);
        // After ten seconds in the pan the meat is partly fried and off its raw colour; thirty
        // more bring it to the burnt colour.
        Assert.InRange(food.fried, 0.01f, 1);
        Assert.NotEqual(food.rawColor, meat.GetComponent<SpriteRenderer>().color);
        Play.Run("wait 30");
        Assert.Equal(food.burntColor.ToString(), meat.GetComponent<SpriteRenderer>().color.ToString());
        Play.Click(new Vector2(4, 2.05f));
        Assert.Equal(20, furnace.temperature);
        Assert.False(Host.kitchen.transform.Find("Furnace/Flames").gameObject.activeSelf);
        float hot = pan.temperature;
        Play.Run("wait 1");
        Assert.True(pan.temperature < hot);
    }

    [Fact]
    public void FryingIsTwiceAsFastAbove150AndStopsAt50() {
        Play.Start(2);
        Play.Chop("Meat on Stick");
        KitchenItem meat = Play.Items("Piece of Meat")[0];
        // fixedTemperature holds each set temperature through the one-second wait, so the rate can
        // be read: at 50 nothing fries, at 50.5 fried rises by 0.05 a second, and at 150.5 by 0.1,
        // twice as fast.
        meat.fixedTemperature = true;
        foreach (var (temperature, fried) in new[] { (50f, 0f), (50.5f, 0.05f), (150.5f, 0.1f) }) {
            meat.temperature = temperature;
            meat.GetComponent<FoodItem>().fried = 0;
            Play.Run("wait 1");
            Assert.Equal(fried, meat.GetComponent<FoodItem>().fried, 2);
        }
    }

    [Fact]
    public void FridgeOpensOnClickOnlyWhileAvailableAndHidesItsTraysWhenClosed() {
        Play.Start(2);
        Fridge fridge = Host.kitchen.transform.Find("Fridge").GetComponent<Fridge>();
        // Before the robot reaches the fridge a click leaves the door shut and the meat unseen.
        Play.Click(new Vector2(8, 0.2f));
        Assert.False(fridge.isOpen);
        Assert.DoesNotContain("Meat on Stick", Host.Show());
        Play.ReachFridge();
        Play.Click(new Vector2(8, 0.2f));
        Assert.True(fridge.isOpen);
        Assert.Contains("sprite Items/Meat on Stick", Host.Show());
        // A second click shuts the door, moves the meat to the Invisible layer and hides the
        // fridge trays.
        Play.Click(new Vector2(8, 0.2f));
        Assert.False(fridge.isOpen);
        Assert.Equal(LayerMask.NameToLayer("Invisible"), Play.Items("Meat on Stick")[0].gameObject.layer);
        Assert.DoesNotContain("Fridge/FridgeTray", Host.Show());
    }

    [Fact]
    public void TrayShipsWhatIsOnItUnlessAKnifeBlocksIt() {
        Play.Start();
        Play.Run("wait 0.1");
        KitchenItem[] buns = Play.Items("Bun");
        Light light = Host.kitchen.transform.Find("DeliveryBox/Light").GetComponent<Light>();
        buns[0].placeOn(Play.Tray);
        // Sliding the tray up ships the bun: a success sound, a green light, and the bun marked
        // delivered and moved under the delivered object.
        Assert.Contains("sound: success", Play.SlideUp());
        Assert.Equal(Color.green, light.color);
        Assert.True(buns[0].delivered);
        Assert.Equal(Host.delivered.transform, buns[0].transform.parent);
        buns[1].placeOn(Play.Tray);
        // While the tray is up nothing can be placed on it; sliding it down turns the light blue.
        Assert.NotEqual(Play.Tray, buns[1].placedOn);
        Play.SlideDown();
        Assert.Equal(Color.blue, light.color);

        Knife.placeOn(Play.Tray);
        buns[1].placeOn(Play.Tray);
        // With the knife on the tray, sliding up plus a further second give exactly one error
        // sound, a red light and nothing delivered.
        string printed = Play.SlideUp() + Play.Output("wait 1");
        Assert.Single(Regex.Matches(printed, "sound: error"));
        Assert.Equal(Color.red, light.color);
        Assert.False(buns[1].delivered || Knife.delivered);
    }

    [Fact]
    public void EquipmentIsAvailableOnlyWhileTheRobotTouchesItsRoomPart() {
        Play.Load();
        Vector3 knife = Knife.transform.position;
        // In the menu scene the knife cannot be dragged and stays where it was.
        Play.Drag(knife, knife + new Vector3(0, 2));
        Assert.Equal(knife, Knife.transform.position);

        Play.Start(2);
        Play.Run("wait 0.1");
        Equipment fridge = Host.kitchen.transform.Find("Fridge").GetComponent<Equipment>();
        Assert.True(fridge.disableSprite.gameObject.activeSelf);
        Play.ReachFridge();
        Assert.True(fridge.isAvailable && Room("RoomFridge").GetComponent<Equipment>().isAvailable);
        Assert.False(fridge.disableSprite.gameObject.activeSelf);
        // The disable sprite shows while the fridge is out of reach, and shows again once the
        // robot backs away with S.
        Play.Run("key S 2", "wait 1");
        Assert.False(fridge.isAvailable);
        Assert.True(fridge.disableSprite.gameObject.activeSelf);
    }

    [Fact]
    public void RobotThrustsWithWAndSAndTurnsWithAAndDOnceUnlocked() {
        Play.Load();
        Transform robot = Room("Robot");
        // In the menu scene W lifts the robot above 20.5 in y, S brings it lower, A turns it past
        // 10 degrees and D turns it back.
        Play.Run("key W 0.5", "wait 1");
        float y = robot.position.y;
        Assert.True(y > 20.5f);
        Play.Run("key S 0.5", "wait 1");
        Assert.True(robot.position.y < y);
        Play.Run("key A 0.5", "wait 1");
        float angle = robot.angle;
        Assert.True(angle > 10);
        Play.Run("key D 1", "wait 1");
        Assert.True(robot.angle < angle);

        // After day one starts, the robot's velocities are cleared and W then leaves it in place.
        Play.Run("button start", "wait 0.1");
        (robot.GetComponent<Rigidbody2D>().velocity, robot.GetComponent<Rigidbody2D>().angularVelocity) = (Vector2.zero, 0);
        Vector3 at = robot.position;
        Play.Run("key W 1");
        Assert.Equal(at, robot.position);
    }

    [Fact]
    public void LampSwingsAndFlickersWhileItsLightIsOn() {
        Play.Load();
        Light light = Room("Lamp/Light").GetComponent<Light>();
        Play.Run("wait 0.5");
        // Within half a second the lamp has left (-3, 6) and its light's intensity is no longer 1;
        // with the light off and the lamp stopped, it stays put.
        Assert.NotEqual(new Vector3(-3, 6), Room("Lamp").position);
        Assert.NotEqual(1, light.intensity);
        light.gameObject.SetActive(false);
        Room("Lamp").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Vector3 lamp = Room("Lamp").position;
        Play.Run("wait 20");
        Assert.Equal(lamp, Room("Lamp").position);
    }
}
