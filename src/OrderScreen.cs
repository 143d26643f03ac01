/*
 * Runs a scripted four-day kitchen sequence as one coroutine and shows it as a scrolling message
 * log. The instance with scoreScreen set drives the game: Start launches RunGame, and its Update
 * also shows the day, clock and points. The instance referenced as scoreScreen only receives score
 * messages through AddItem and AddLines. RunGame's day blocks run back to back because each ends
 * in EndOfDay, which increments day. Each day spawns items through SpawnItem, waits on conditions
 * polled against the kitchen and delivered hierarchies, then scores deliveries by counting item
 * typeName values.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OrderScreen : MonoBehaviour
{
    /// <summary>
    /// Selects which block of RunGame runs; a start value above 1 skips the earlier days, and
    /// EndOfDay advances it.
    /// </summary>
    public int day = 1;
    public Text titleText;
    public Text screenText;
    public Text timeText;
    public Text pointsText;
    public bool dayStart;
    /// <summary>
    /// Number of log entries Update skips from the newest end; only UpLine and DownLine change it.
    /// </summary>
    public int lineOffset;

    /// <summary>
    /// Level time at which the current day's clock started; Update subtracts it to get dayTime.
    /// </summary>
    public float timeStart;
    public float dayTime;
    /// <summary>
    /// While true, Update leaves dayTime frozen, so the scoring lines read the time at which
    /// delivery finished.
    /// </summary>
    public bool timeStop;

    public float points;

    [TextArea(3, 10)]
    public string introLines = string.Empty;

    public GameObject kitchen;
    public GameObject room;

    public GameObject bunPrefab;
    public GameObject meatOnStickPrefab;
    public GameObject panPrefab;
    public GameObject platePrefab;
    public GameObject delivered;

    public OrderScreen scoreScreen;

    public AudioClip chimeClip;

    /// <summary>
    /// Whole log, newest entry first, with entries separated by a blank line; Update splits on that
    /// separator to render it.
    /// </summary>
    protected string lines = string.Empty;

    private void Start()
    {
        timeStart = Time.timeSinceLevelLoad;

        // Replaces any inspector value with the kitchen held by DragHand.inst, so that instance
        // must already be set when this Start runs.
        kitchen = DragHand.inst.kitchen;

        // Only the instance that has a score screen drives the game; the score screen itself only
        // displays.
        if (scoreScreen)
        {
            StartCoroutine(RunGame());
        }
    }

    /// <summary>
    /// Each prepended separator becomes one empty entry when Update splits the log, pushing
    /// existing messages one entry further from the top.
    /// </summary>
    public void AddLines(int nr)
    {
        for (int i = 0; i < nr; i++)
        {
            lines = "\n\n" + lines;
        }
    }

    public IEnumerator RunGame()
    {
        // The wait predicates below reassign this every frame, so after a wait it holds the count
        // from the final check.
        int restCount = 0;

        // Every day starts with the delivery box shown, and with the delivery box and chop table
        // made available.
        kitchen.transform.Find("DeliveryBox").gameObject.SetActive(true);
        kitchen.transform.Find("DeliveryBox").GetComponentInChildren<Equipment>().SetAvailable(true);
        kitchen.transform.Find("ChopTable").GetComponentInChildren<Equipment>().SetAvailable(true);

        // The day checks are sequential ifs, not else-ifs: EndOfDay increments day, so finishing
        // one block falls straight into the next.
        if (day == 1)
        {
            // Day 1 keeps the movement script off and shows the fridge placeholder sprite.
            room.GetComponentInChildren<MoveByKeys>(true).enabled = false;
            kitchen.transform.Find("NoFridgeSprite").gameObject.SetActive(true);

            // These two messages sit below ten empty entries, and later messages push them further
            // down, so they show only after scrolling with DownLine.
            AddItem("No seriously. Start working. There is no such thing as free Wattage!");
            AddLines(10);
            AddItem("Stop clicking that already!");
            AddLines(10);

            int slicedBunCount = 0;
            for (int i = 0; i < 4; i++)
            {
                // Four buns scattered within one unit of the chop table and attached to it.
                SpawnItem(bunPrefab, kitchen.transform.Find("ChopTable").GetComponent<KitchenItem>(), 1f);
            }

            yield return new WaitForSeconds(2f);

            AddItem("Welcome BOT3457839, to existence! Your usefullness starts today!", "white");

            yield return StartCoroutine(WaitForClick());

            AddItem("You need to help feed the people.", "white");

            yield return StartCoroutine(WaitForClick());

            AddItem("Please take the sharp utensil and apply it to the wheat-based foodstuff, <color=yellow>vigorously</color>.", "white");

            // Passes once any bun half exists in the kitchen or any FoodItem has been delivered,
            // so delivering before cutting also advances.
            yield return new WaitUntil(() =>
            {
                slicedBunCount = kitchen.GetComponentsInChildren<KitchenItem>().Where(x =>
                                x.typeName == "Bun Top" || x.typeName == "Bun Bottom").Count();

                int counter = delivered.GetComponentsInChildren<FoodItem>().Count();
                return slicedBunCount > 0 || counter > 0;
            });

            yield return new WaitForSeconds(2f);

            AddItem("Place the products in the <color=yellow>Delivery Box (TM)</color> tray & <color=#50FF0BFF>slide up</color> for shipment!", "white");

            // Ends only when no FoodItem is left under kitchen, so any food remaining there keeps
            // the day running; the counts refresh on every check.
            yield return new WaitUntil(() =>
            {
                slicedBunCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                                x.typeName == "Bun Top" || x.typeName == "Bun Bottom").Count();

                restCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                                x.typeName != "Bun Top" && x.typeName != "Bun Bottom").Count();

                int counter = kitchen.GetComponentsInChildren<FoodItem>().Count();
                return counter == 0;
            });

            timeStop = true;

            // Score scales with speed: 8 bun halves in 40 time units give 8 * 4 * (20 / 40) = 16
            // points.
            float getPoints = slicedBunCount * 4f * (20f / dayTime);
            scoreScreen.AddItem("<color=yellow>" + slicedBunCount + "</color> products delivered in <color=yellow>" + dayTime.ToString() + "</color> time units. <color=#50FF0BFF>" + getPoints.ToString() + " customer satisfaction</color> points added!", "green");
            points += getPoints;

            if (restCount > 0)
            {
                yield return new WaitForSeconds(4f);

                // Each delivered item that is not a bun half costs 20 / dayTime; 3 such items at
                // 40 units cost 1.5.
                float losePoints = restCount * (20f / dayTime);
                scoreScreen.AddItem("Please refrain from delivering unnecessary or unprocessed goods. <color=red>" + losePoints + " inefficiency points</color> deducted!", "red");

                points -= losePoints;
            }

            // Repeats the round until the total is above zero. timeStart is not reset, so dayTime
            // keeps counting from the day's original start.
            while (points <= 0)
            {
                // Clears the earlier deliveries so the retry does not count them again.
                foreach (KitchenItem i in delivered.GetComponentsInChildren<KitchenItem>().ToArray())
                {
                    Destroy(i.gameObject);
                }

                for (int i = 0; i < 4; i++)
                {
                    // An offset of -10 puts the buns ten units below the chop table without
                    // attaching them, since SpawnItem only calls placeOn when the offset is zero.
                    SpawnItem(bunPrefab, kitchen.transform.Find("ChopTable").GetComponent<KitchenItem>(), 1f, -10);
                }

                timeStop = false;

                AddItem("Let us try that again...", "white");
                yield return new WaitForSeconds(2f);

                AddItem("You need to apply the sharp edged tool to the food items, <color=yellow>with repeated chops</color>.", "white");

                yield return new WaitUntil(() =>
                {
                    slicedBunCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                            x.typeName == "Bun Top" || x.typeName == "Bun Bottom").Count();

                    restCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                            x.typeName != "Bun Top" && x.typeName != "Bun Bottom").Count();

                    int counter = kitchen.GetComponentsInChildren<FoodItem>().Count();
                    return counter == 0;
                });

                // Retry scoring is flat: 4 points per bun half and 1 point off per other item,
                // with no time factor.
                scoreScreen.AddItem("<color=yellow>" + slicedBunCount + "</color> products delivered in <color=yellow>" + dayTime.ToString() + "</color> time units. <color=#50FF0BFF>" + (slicedBunCount * 4f) + " customer satisfaction</color> points added!", "green");

                points += slicedBunCount * 4f;

                if (restCount > 0)
                {
                    yield return new WaitForSeconds(4f);
                    scoreScreen.AddItem("Please refrain from delivering unnecessary or unprocessed goods. <color=red>" + restCount + " inefficiency points</color> deducted!", "red");
                    points -= restCount;
                } 
                timeStop = true;
            }

            yield return StartCoroutine(EndOfDay());
        }

        if (day == 2)
        {
            // Re-enables the MoveByKeys that day 1 turned off; the true argument lets the search
            // include inactive objects.
            room.GetComponentInChildren<MoveByKeys>(true).enabled = true;

            SpawnItem(meatOnStickPrefab, kitchen.transform.Find("Fridge/FridgeTray3").GetComponent<KitchenItem>());
            SpawnItem(meatOnStickPrefab, kitchen.transform.Find("Fridge/FridgeTray4").GetComponent<KitchenItem>());

            // Shows the fridge in both the room and the kitchen and hides its placeholder sprite.
            room.transform.Find("RoomFridge").gameObject.SetActive(true);
            kitchen.transform.Find("Fridge").gameObject.SetActive(true);
            kitchen.transform.Find("NoFridgeSprite").gameObject.SetActive(false);

            // The kitchen lights go dark, then the room lights and kitchen lights return one after
            // another with one-second pauses.
            foreach (Light l in kitchen.GetComponentsInChildren<Light>(true))
            {
                l.gameObject.SetActive(false);
            }
            // Restarts the clock for the new day and unfreezes it.
            timeStart = Time.timeSinceLevelLoad;
            timeStop = false;

            AddItem("Good morning BOT3457839, a fresh day, new CPU time to burn!", "green");

            yield return new WaitForSeconds(2f);

            room.transform.Find("Directional light").gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);

            room.transform.Find("Lamp/Light").gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);

            foreach (Light l in kitchen.GetComponentsInChildren<Light>(true))
            {
                l.gameObject.SetActive(true);
            }

            AddItem("Your <color=#50FF0BFF>performance review</color> was above average - you have been awarded enhanced responsibility!", "green");

            yield return new WaitForSeconds(3f);

            AddItem("A <color=yellow>refridgeration unit</color> and <color=yellow>[WASTE UNIT UNAVAILABLE]</color> have been added to your processing space.", "green");

            yield return new WaitForSeconds(3f);

            AddItem("Access your movement servos with the 'WASD' commands.", "red");

            // Holds the next instruction until the kitchen Fridge's Equipment reports isAvailable.
            yield return new WaitUntil(() =>
            {
                return kitchen.transform.Find("Fridge").GetComponent<Equipment>().isAvailable;
            });

            AddItem("We would like the totally non-human meat items in the fridge processed, pronto! ", "red");

            int successCount = 0;

            // Success means delivered Piece of Meat; as on day 1, the wait ends when no FoodItem
            // remains under kitchen.
            yield return new WaitUntil(() =>
            {
                successCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                                x.typeName == "Piece of Meat").Count();

                restCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                                x.typeName != "Piece of Meat").Count();

                int counter = kitchen.GetComponentsInChildren<FoodItem>().Count();

                return counter == 0;
            });

            timeStop = true;

            // Day 2 uses 30 / dayTime: 2 pieces of meat in 30 units give 2 * 4 * 1 = 8 points.
            scoreScreen.AddItem("<color=yellow>" + successCount + "</color> products delivered in <color=yellow>" + dayTime.ToString() + "</color> time units. <color=#50FF0BFF>" + (successCount * 4f * (30f / dayTime)) + " customer satisfaction</color> points added!", "green");
            points += successCount * 4f * (30f / dayTime);

            if (restCount > 0)
            {
                yield return new WaitForSeconds(1f);
                scoreScreen.AddItem("Please do not deliver goods, except the required ones! <color=red>" + restCount * (30f / dayTime) + " inefficiency points</color> deducted!", "red");
                points -= restCount * (30f / dayTime);
            } 

            // If the fridge was left open, the day does not end until it is closed.
            if (kitchen.transform.Find("Fridge").GetComponent<Fridge>().isOpen)
            {
                yield return new WaitForSeconds(3f);

                AddItem("<color=yellow>HEY!</color> We're not made out of Watts! Please close your cooling unit door.", "red");

                yield return new WaitUntil(() =>
                {
                    return !kitchen.transform.Find("Fridge").GetComponent<Fridge>().isOpen;
                });
            }
            yield return StartCoroutine(EndOfDay());
        }

        if (day == 3)
        {
            SpawnItem(meatOnStickPrefab, kitchen.transform.Find("Fridge/FridgeTray3").GetComponent<KitchenItem>());

            for (int i = 0; i < 4; i++)
            {
                SpawnItem(bunPrefab, kitchen.transform.Find("Fridge/FridgeTray4").GetComponent<KitchenItem>(), 1f);
            }


            // Day 3 shows both the fridge and the furnace, each in the room and the kitchen,
            // replacing their placeholder sprites.
            room.transform.Find("RoomFridge").gameObject.SetActive(true);
            kitchen.transform.Find("Fridge").gameObject.SetActive(true);
            kitchen.transform.Find("NoFridgeSprite").gameObject.SetActive(false);

            room.transform.Find("RoomFurnace").gameObject.SetActive(true);
            kitchen.transform.Find("Furnace").gameObject.SetActive(true);
            kitchen.transform.Find("NoFurnaceSprite").gameObject.SetActive(false);

            SpawnItem(panPrefab, kitchen.transform.Find("Furnace").GetComponent<KitchenItem>());
            foreach (Light l in kitchen.GetComponentsInChildren<Light>(true))
            {
                l.gameObject.SetActive(false);
            }
            timeStart = Time.timeSinceLevelLoad;
            timeStop = false;

            AddItem("Good morning BOT3457839, time to get fryin'!", "green");

            yield return new WaitForSeconds(2f);

            room.transform.Find("Directional light").gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);

            room.transform.Find("Lamp/Light").gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);

            foreach (Light l in kitchen.GetComponentsInChildren<Light>(true))
            {
                l.gameObject.SetActive(true);
            }

            AddItem("Your progress has allowed you access to a frying unit, and frying unit appliance!", "green");

            yield return new WaitForSeconds(3f);

            AddItem("The next level is BURGERS! You can do this!", "green");

            yield return new WaitForSeconds(3f);

            AddItem("You'll need some plates for this too.", "green");

            yield return new WaitForSeconds(3f);

            for(int i = 0; i < 4; i++)
            {
                // An offset of -2 puts the four plates two units below the chop table, unattached.
                SpawnItem(platePrefab, kitchen.transform.Find("ChopTable").GetComponent<KitchenItem>(), 1f, -2);
                
            }

            int successCount = 0;

            yield return new WaitUntil(() =>
            {
                // A burger is a delivered item at the bottom of its stack (placedOn null) whose
                // GetAllItems includes at least one Bun Top, Bun Bottom and Piece of Meat; each
                // such stack counts once.
                successCount = delivered.GetComponentsInChildren<KitchenItem>().Where(x =>
                        x.placedOn == null &&
                        x.GetAllItems().Where(n =>
                            n.typeName == "Bun Top").Count() > 0 &&
                        x.GetAllItems().Where(n =>
                            n.typeName == "Bun Bottom").Count() > 0 &&
                        x.GetAllItems().Where(n =>
                            n.typeName == "Piece of Meat").Count() > 0
                        ).Count();

                int counter = kitchen.GetComponentsInChildren<FoodItem>().Count();

                // Counts three items per burger: 2 burgers plus one loose bun make 7 delivered
                // items, so restCount = 7 - 6 = 1.
                restCount = delivered.GetComponentsInChildren<KitchenItem>().Count() - (successCount*3);
                return counter == 0;
            });

            timeStop = true;

            scoreScreen.AddItem("<color=yellow>" + successCount + "</color>\'burgers delivered in <color=yellow>" + dayTime.ToString() + "</color> time units. <color=#50FF0BFF>" + (successCount * 10f * 4f * (120f / dayTime)) + " customer satisfaction</color> points added!", "green");
            // Each burger is worth 40 * (120 / dayTime), and the message's 10 * 4 equals the 40
            // added here; 2 burgers in 120 units add 80.
            points += successCount * 40 * (120f / dayTime);

            if (restCount > 0)
            {
                yield return new WaitForSeconds(1f);
                scoreScreen.AddItem("Some non-burgers were received... <color=red>" + restCount * (120f / dayTime) + " inefficiency points</color> deducted!", "red");
                points -= restCount * (120f / dayTime);
            } 
            yield return StartCoroutine(EndOfDay());
        }

        if (day == 4)
        {
            // The reported percentile is points / 240 rounded, so 480 points show 2.
            AddItem("Sorry, your unit has been terminated. Your effeciency score was <color=yellow>" + points.ToString() + "</color>, <color=yellow>" + Mathf.RoundToInt(points / 240) + "</color> percentile!", "green");

            yield return new WaitForSeconds(6f);

            AddItem("I hope your next existence will last longer.", "green");

            yield return new WaitForSeconds(4f);

            AddItem("Bye.", "green");

            yield return new WaitForSeconds(4f);

            AddItem("Press [ESCAPE] to release your CPU time.", "green");
        }

    }

    /// <summary>
    /// Adds a colored arrow and the text as the newest entry and plays the chime if one is
    /// assigned; the pitch is set to 1 first so earlier pitch changes on the camera's AudioSource
    /// do not alter the chime.
    /// </summary>
    public void AddItem(string text, string color = "green")
    {
        if (chimeClip)
        {
            Camera.main.GetComponent<AudioSource>().pitch = 1f;
            Camera.main.GetComponent<AudioSource>().PlayOneShot(chimeClip);
        }
        lines = "<color=" + color + ">➔</color> " + text + "\n\n" + lines;
    }

    /// <summary>
    /// Yields before checking, so a release in its starting frame is ignored; it finishes on the
    /// next release of the left or right mouse button.
    /// </summary>
    IEnumerator WaitForClick()
    {
        do
        {
            yield return null;

            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                break;
            }

        } while (true);
    }

    /// <summary>
    /// Counts down, turns off the room lights and the active kitchen lights, clears the delivery
    /// area, pads both logs with five empty entries, then increments day so RunGame enters the next
    /// day's block.
    /// </summary>
    IEnumerator EndOfDay()
    {
        AddItem("Daily Shutdown in...", "red");
        yield return new WaitForSeconds(1f);
        AddItem("3", "green");
        yield return new WaitForSeconds(1f);
        AddItem("2", "green");
        yield return new WaitForSeconds(1f);
        AddItem("1", "green");
        yield return new WaitForSeconds(1f);
        room.transform.Find("Directional light").gameObject.SetActive(false);
        room.transform.Find("Lamp/Light").gameObject.SetActive(false);
        foreach (Light l in kitchen.GetComponentsInChildren<Light>())
        {
            l.gameObject.SetActive(false);
        }

        foreach (KitchenItem i in delivered.GetComponentsInChildren<KitchenItem>().ToArray())
        {
            // Detaches each delivered item from whatever it sits on before destroying it.
            i.placeOn(null);
            Destroy(i.gameObject);
        }

        AddLines(5);
        yield return new WaitForSeconds(4f);

        scoreScreen.AddLines(5);

        day++;
    }

    /// <summary>
    /// Rebuilds the visible log each frame from lines, skipping lineOffset newest entries and
    /// keeping at most 1000; both instances render their log, but only the game-driving one updates
    /// the title, clock and points.
    /// </summary>
    private void Update()
    {
        // show time
        if (scoreScreen)
        {
            titleText.text = "Day " + day;
            // dayTime is recomputed only while the clock runs, so it stays frozen once timeStop is
            // set.
            if (!timeStop) dayTime = Time.timeSinceLevelLoad - timeStart;
            // Formats the time as two-digit minutes and seconds: 125.7 shows 02:05.
            timeText.text = Mathf.FloorToInt(dayTime / 60f).ToString("D2") + ":" + Mathf.FloorToInt(dayTime % 60f).ToString("D2");
            pointsText.text = Mathf.RoundToInt(points).ToString();
        }

        // show lines
        screenText.text = string.Join("\n\n",
            lines.Split(new string[] { "\n\n" }, System.StringSplitOptions.None).ToList().Skip(lineOffset).Take(1000).ToArray());
    }

    public void UpLine()
    {
        // Stops at 0 so the view cannot scroll above the newest entry.
        if (lineOffset > 0) lineOffset--;
    }
    public void DownLine()
    {
        // No upper bound; scrolling past the last entry leaves the screen empty.
        lineOffset++;
    }


    /// <summary>
    /// Instantiates the prefab under the kitchen's Items child and positions it at location,
    /// scattered up to placementRange in a random direction and shifted up by offsetVertical, then
    /// returns the new KitchenItem.
    /// </summary>
    public KitchenItem SpawnItem(GameObject prefab, KitchenItem location, float placementRange = 0f, int offsetVertical = 0)
    {
        KitchenItem newItem = Instantiate(prefab).GetComponent<KitchenItem>();
        newItem.transform.SetParent(kitchen.transform.Find("Items"));

        // need to randomize location a bit
        newItem.transform.position = (Vector3)((Vector2)location.transform.position + Random.insideUnitCircle * placementRange);

        if (location)
        {
            // Casting through Vector2 leaves z at 0; the next line then moves z to between -1.02
            // and -1.01.
            newItem.transform.position = (Vector3)((Vector2)location.transform.position + Vector2.up * offsetVertical + Random.insideUnitCircle * placementRange);
            // need to randomize location a bit
            newItem.transform.position += new Vector3(0f, 0f, Random.Range(-1.01f, -1.02f));
            // Only an item with no offset is attached to location through placeOn; an offset item
            // is just positioned nearby.
            if (offsetVertical == 0)
            {
                newItem.placeOn(location);
            }
            // Copies location's layer to the new item.
            newItem.gameObject.layer = location.gameObject.layer;
        }

        return newItem;
    }
}
