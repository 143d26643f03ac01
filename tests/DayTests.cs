/*
 * Plays whole days of the game through the Play helpers and checks what the order screen, score
 * screen and menu show. Each test loads the menu or starts a given day, then mixes commands run by
 * Play.Run (waits in seconds, keys, pointer down and up, menu buttons) with direct calls such as
 * placeOn and Play.Ship. Results are read back through Host, and the two properties give the
 * current text of the order and score screens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DayTests {
    static string Orders => Host.orders.screenText.text;
    static string Score => Host.score.screenText.text;

    [Fact]
    public void MenuStartsPausesRestartsAndQuits() {
        Play.Load();
        Assert.StartsWith("MENU", Host.Show());
        Play.Run("button start", "wait 1");
        Assert.DoesNotContain("MENU", Host.Show());
        Assert.True(Host.mainCanvas.activeSelf);
        Play.Run("key Escape", "wait 1");
        // The clock is read once the pause has taken effect and must be unchanged two seconds
        // later, so time really stopped.
        string clock = Host.orders.timeText.text;
        Play.Run("wait 2");
        Assert.Equal(0, Time.timeScale);
        Assert.StartsWith("MENU", Host.Show());
        Assert.Equal(clock, Host.orders.timeText.text);
        OrderScreen before = Host.orders;
        Play.Run("button restart");
        // Compared with == rather than Assert.Null, so the engine's rule that a destroyed object
        // equals null applies to the old screen.
        Assert.True(before == null);
        Assert.False(Host.mainCanvas.activeSelf);
        Play.Run("button start", "wait 3");
        Assert.Equal(1, Time.timeScale);
        // Three seconds after the new start the clock reads 00:02, so it counts from the new start
        // and does not continue the paused one.
        Assert.Equal("00:02", Host.orders.timeText.text);
        Play.Run("key Escape", "button quit");
        Assert.True(Application.quit);
    }

    [Fact]
    public void DayOneTeachesChoppingAndShippingThenShutsDown() {
        Play.Start();
        Assert.Equal(4, Play.Items("Bun").Count(b => b.placedOn == Play.Find("ChopTable")));
        // Each press and release of the pointer brings up the next message.
        Play.Run("wait 2.1", "down", "up", "wait 0.02");
        Assert.Contains("help feed the people", Orders);
        Play.Run("down", "up", "wait 0.02");
        Assert.Contains("sharp utensil", Orders);
        Play.Chop("Bun");
        Play.Run("wait 2.1");
        Assert.Contains("Delivery Box", Orders);
        foreach (KitchenItem piece in Play.Items("Bun Top").Concat(Play.Items("Bun Bottom"))) {
            piece.placeOn(Play.Tray);
        }
        Play.Ship();
        // The eight products are the top and bottom halves of the four buns.
        Assert.Contains("8</color> products delivered", Score);
        Assert.Contains(Host.orders.points + " customer satisfaction", Score);
        // Worked: 8 × 4 × 20 = 640, divided by dayTime, checked to three decimals.
        Assert.Equal(8 * 4f * 20f / Host.orders.dayTime, Host.orders.points, 3);
        // After the closing delay the day number rises, the delivery box is emptied and the room's
        // directional light is off.
        Play.Run("wait 8.5");
        Assert.Equal(2, Host.orders.day);
        Assert.Empty(Host.delivered.GetComponentsInChildren<KitchenItem>());
        Assert.False(Host.room.transform.Find("Directional light").gameObject.activeSelf);
    }

    [Fact]
    public void DayOneRepeatsWhileNothingUsefulIsShipped() {
        Play.Start();
        Play.Run("wait 2.1", "down", "up", "down", "up");
        foreach (KitchenItem bun in Play.Items("Bun")) {
            bun.placeOn(Play.Tray);
        }
        // Whole, uncut buns score negative points, and day one starts over with its four buns.
        Play.Ship();
        Play.Run("wait 6.2");
        Assert.Contains("inefficiency points</color> deducted", Score);
        Assert.True(Host.orders.points < 0);
        Assert.Contains("Let us try that again", Orders);
        Assert.Equal(4, Play.Items("Bun").Length);
        Assert.Equal(1, Host.orders.day);
    }

    [Fact]
    public void DayTwoShowsThePointsItAddsAndWarnsOfTheOpenDoor() {
        Play.Start(2);
        Assert.Equal(2, Play.Items("Meat on Stick").Length);
        Play.Run("wait 10.1");
        Assert.Contains("WASD", Orders);
        Assert.DoesNotContain("non-human meat", Orders);
        Play.ReachFridge();
        Assert.Contains("non-human meat", Orders);
        // The point (8, 0.2) is where the fridge is clicked, as in the item tests.
        Play.Click(new Vector2(8, 0.2f));
        Play.Chop("Meat on Stick", 3);
        foreach (KitchenItem piece in Play.Items("Piece of Meat")) {
            piece.placeOn(Play.Tray);
        }
        Play.Ship();
        Assert.Contains("6</color> products delivered", Score);
        Assert.Contains("<color=#50FF0BFF>" + Host.orders.points + " customer satisfaction", Score);
        Play.Run("wait 3.1");
        Assert.Contains("HEY!", Orders);
        // With the door still open the day does not end; the second click closes it and the day
        // then moves on.
        Play.Run("wait 5");
        Assert.Equal(2, Host.orders.day);
        Play.Click(new Vector2(8, 0.2f));
        Play.Run("wait 8.5");
        Assert.Equal(3, Host.orders.day);
    }

    [Fact]
    public void DayThreeScoresBurgersAndDeductsTheRest() {
        Play.Start(3);
        Assert.Single(Play.Items("Pan"), p => p.placedOn == Play.Find("Furnace"));
        Play.Run("wait 13.1");
        Assert.Equal(4, Play.Items("Plate").Length);
        Play.Chop("Meat on Stick", 3);
        Play.Items("Bun")[0].GetComponent<FoodItem>().Chop(1, new Vector2(1, 0));
        Play.Run("wait 0.02");
        KitchenItem bottom = Play.Items("Bun Bottom")[0], meat = Play.Items("Piece of Meat")[0], top = Play.Items("Bun Top")[0];
        // Bottom, meat and top stacked in that order on the tray make the one burger; the leftover
        // bun and meat go loose on the tray.
        bottom.placeOn(Play.Tray);
        meat.placeOn(bottom);
        top.placeOn(meat);
        foreach (KitchenItem rest in Play.Items("Bun").Concat(Play.Items("Piece of Meat").Skip(1))) {
            rest.placeOn(Play.Tray);
        }
        Play.Ship();
        Play.Run("wait 1.1");
        Assert.Contains("1</color>'burgers delivered", Score);
        Assert.Contains("Some non-burgers were received", Score);
        // Worked: (40 − 5) × 120 = 4200, divided by dayTime, checked to two decimals.
        Assert.Equal((40 - 5) * 120f / Host.orders.dayTime, Host.orders.points, 2);
    }

    [Fact]
    public void DayFourClosesWithPointsAndPercentile() {
        Play.Start(4, 480);
        Play.Run("wait 0.1");
        // Starting day four with 480 points shows them at once, with 2 as the percentile.
        Assert.Contains("score was <color=yellow>480</color>, <color=yellow>2</color> percentile", Orders);
        Play.Run("wait 14.1");
        Assert.Contains("Press [ESCAPE]", Orders);
    }

    [Fact]
    public void ScreensShowDayClockPointsAndScrollNewestFirst() {
        Play.Start();
        // Moving timeStart back 75.4 s gives 01:15, the partial second dropped; 12.6 points show
        // rounded as 13.
        Host.orders.timeStart -= 75.4f;
        Host.orders.points = 12.6f;
        Host.orders.AddItem("older");
        Host.orders.AddItem("newer\n\nsecond part");
        Play.Run("wait 0.02");
        Assert.Equal(("Day 1", "01:15", "13"), (Host.orders.titleText.text, Host.orders.timeText.text, Host.orders.pointsText.text));
        Assert.StartsWith("<color=green>➔</color> newer\n\nsecond part\n\n<color=green>➔</color> older", Orders);
        // Two downward presses scroll past the newest item to the older one; three upward presses
        // stop at offset 0.
        Play.Run("button down", "button down");
        Assert.StartsWith("<color=green>➔</color> older", Orders);
        Play.Run("button up", "button up", "button up");
        Assert.Equal(0, Host.orders.lineOffset);
        // The plain view from Host.Show draws the arrow without colour tags.
        Assert.Contains("  ➔ newer", Host.Show());
    }
}
