/*
 * Models a food's cooking and chopping. Heat from its KitchenItem raises the fried level, which
 * tints the sprite from raw to fried and then toward burnt. Chop, called by a chopper item,
 * accumulates cuts. Each completed cut spawns a piece that carries this food's cooking and decay
 * values. After the last piece, it spawns an optional remainder and destroys itself.
 */
using UnityEngine;

public class FoodItem : MonoBehaviour {
    public KitchenItem item;

    public float decayRate = 0.15f;
    public float decay;

    public float fried;
    public float cooked;
    public float steamed;
    public float chopped;
    public float unclean;

    public float chopSpeed = 1f;
    public int chopPartsLeft = 5;
    public GameObject chopItemPrefab;
    public GameObject chopItemRestPrefab;

    public Color rawColor;
    public Color friedColor;
    public Color burntColor;

    private void Awake() {
        item = GetComponent<KitchenItem>();
    }

    public void Update() {
        // Above 150 degrees fried rises by 0.1 per second and above 50 by 0.05, so reaching 1
        // takes 10 or 20 seconds.
        if (item.temperature > 150f) {
            fried += Time.deltaTime / 10f;
        }
        else if (item.temperature > 50f) {
            fried += Time.deltaTime / 20f;
        }
        
        // From 0 to 1 the tint goes from raw to fried; past 1 the excess blends toward burnt,
        // which it fully reaches at 2.
        if (fried > 0 && fried <= 1) {
            GetComponent<SpriteRenderer>().color = Color.Lerp(rawColor, friedColor, fried);
        }
        if (fried > 1) {
            GetComponent<SpriteRenderer>().color = Color.Lerp(friedColor, burntColor, fried - 1);
        }
    }

    public bool Chop(float amount, Vector2 direction) {
        if (!chopItemPrefab || chopPartsLeft == 0) {
            return false;
        }
        // With amount equal to the frame time and chopSpeed 1, a cut completes after just over
        // half a second of chopping.
        chopped += amount * chopSpeed * 2;
        if (chopped > 1) {
            chopPartsLeft--;
            chopped = 0;
            KitchenItem newItem = Instantiate(chopItemPrefab).GetComponent<KitchenItem>();
            newItem.transform.position = transform.position;
            newItem.transform.SetParent(DragHand.inst.kitchen.transform.Find("Items"));
            newItem.GetComponent<Rigidbody2D>().velocity = direction.normalized * -1 * UnityEngine.Random.Range(5f, 15f);
            newItem.GetComponent<Rigidbody2D>().angularVelocity = UnityEngine.Random.Range(-500f, 500f);
            newItem.GetComponent<FoodItem>().fried = fried;
            newItem.GetComponent<FoodItem>().cooked = cooked;
            newItem.GetComponent<FoodItem>().steamed = steamed;
            newItem.GetComponent<FoodItem>().decay = decay;
        }
        // Unlinking the item before Destroy removes it from its surface's itemsOnTop.
        if (chopPartsLeft == 0) {
            if (chopItemRestPrefab) {
                KitchenItem newItem = Instantiate(chopItemRestPrefab).GetComponent<KitchenItem>();
                newItem.transform.position = transform.position;
                newItem.transform.SetParent(DragHand.inst.kitchen.transform.Find("Items"));
                newItem.GetComponent<Rigidbody2D>().velocity = direction.normalized * -1 * UnityEngine.Random.Range(0.5f, 2);
                newItem.GetComponent<Rigidbody2D>().angularVelocity = UnityEngine.Random.Range(-500f, 500f);
                newItem.GetComponent<FoodItem>().fried = fried;
                newItem.GetComponent<FoodItem>().cooked = cooked;
                newItem.GetComponent<FoodItem>().steamed = steamed;
                newItem.GetComponent<FoodItem>().decay = decay;
            }
            item.placeOn(null);
            Destroy(this.gameObject);
        }
        return true;
    }
}
