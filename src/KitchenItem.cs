/*
 * The core item behaviour. Each item forwards pointer and drag events to DragHand and keeps a
 * stack through placedOn and itemsOnTop, with a FixedJoint2D holding it to its surface. Its
 * temperature drifts toward whatever it rests on or hovers over. Trigger callbacks track the items
 * it floats over and drop it onto the highest covering surface once it is still and not held.
 * Chopper items use the same callbacks to chop food. Delivered items ignore triggers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;

public class KitchenItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
    public string typeName = "Thing";
    public string touchText = "?";
    public string smellText = "?";
    public string feelText = "?";
    public string tasteText = "?";

    public int itemDepth;
    public bool canHaveSubItems = true;
    public bool canHaveParentItem = true;
    public bool canDrag = true;
    public FixedJoint2D placedOnJoint;
    public KitchenItem placedOn;
    public List<KitchenItem> itemsOnTop = new List<KitchenItem>();
    public KitchenItem floatingOverTop;
    /// <summary>
    /// Entry order is kept, and the last entry is the most recently entered item.
    /// </summary>
    public LinkedList<KitchenItem> floatingOver = new LinkedList<KitchenItem>();
    public bool isDragged, fixedDepth, isChopper, hasChopped;
    public bool fixedTemperature;
    public Collider2D hoverOverCollider;
    public float temperature = 20;
    public float maxTemperature = 200;
    public float temperatureTransfer = 1;
    public bool delivered;

    public AudioClip chopClip;
    public float lastChop;
    public bool isChopping;
    private void Awake() {
        placedOnJoint = GetComponent<FixedJoint2D>();
        if (placedOnJoint && !placedOn) {
            placedOnJoint.enabled = false;
        }
        foreach (Collider2D col in GetComponentsInChildren<Collider2D>()) {
            // This child collider's layer is swapped by SetVisible; if several colliders match,
            // the last one found is kept.
            if (col.gameObject.layer == LayerMask.NameToLayer("Overlap")) {
                hoverOverCollider = col;
            }
        }
    }

    public void OnEnable() {
        //Activate fixed joint when moving in scene hierarchy
        if (placedOn && !GetComponent<SliderJoint2D>()) {
            placedOnJoint.enabled = false;
            placedOnJoint.enabled = true;
        }
    }

    public void Update() {
        if (fixedTemperature) {
            return;
        }
        // The target is the surface's temperature, else the last item floated over, else 20. Each
        // second closes a tenth of the gap, scaled by temperatureTransfer: an item at 20 on a
        // furnace at 200 gains about 18 degrees in the first second.
        float t = placedOn ? placedOn.temperature : floatingOverTop ? floatingOverTop.temperature : 20;
        temperature += (t - temperature) * Time.deltaTime / 10f * temperatureTransfer;
        temperature = Mathf.Clamp(temperature, -20, maxTemperature);
    }

    public void Start() {
        // Re-running placeOn with a surface set beforehand registers the item in that surface's
        // itemsOnTop, sets its depth and connects the joint.
        placeOn(placedOn);
    }

    public void LateUpdate() {
        // Clearing this each frame lets a chopper make at most one successful chop per frame.
        hasChopped = false;
    }
    
    public void Deliver() {
        delivered = true;
        // The whole stack goes under the shared delivered root at its origin and becomes
        // kinematic, recursively.
        transform.SetParent(DragHand.inst.delivered.transform);
        transform.localPosition = Vector3.zero;
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        foreach (KitchenItem item in itemsOnTop.ToList()) {
            item.Deliver();
        }
    }
    public void SetVisible(bool visible) {
        if (!visible) {
            gameObject.layer = LayerMask.NameToLayer("Invisible");
        }
        else {
            gameObject.layer = LayerMask.NameToLayer("OnSurface");
        }
        if (hoverOverCollider) {
            if (!visible) {
                hoverOverCollider.gameObject.layer = LayerMask.NameToLayer("Invisible");
            }
            else {
                hoverOverCollider.gameObject.layer = LayerMask.NameToLayer("Overlap");
            }
        }
        // Each stacked item is detached and placed again to refresh its joint and depth. ToArray
        // is needed because placeOn(null) removes it from itemsOnTop.
        foreach (KitchenItem item in itemsOnTop.ToArray()) {
            item.placeOn(null);
            item.placeOn(this);
            item.SetVisible(visible);
        }
    }
    public List<KitchenItem> GetAllItems() {
        List<KitchenItem> l = new List<KitchenItem>();
        l.Add(this);
        foreach (KitchenItem item in itemsOnTop) {
            l.AddRange(item.GetAllItems());
        }
        return l;
    }
    
    public void OnBeginDrag(PointerEventData eventData) {
        DragHand.inst.BeginDragItem(this, eventData);
    }
    
    public void OnDrag(PointerEventData eventData) {
        DragHand.inst.DragItem(this, eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
        DragHand.inst.EndDragItem(this, eventData);
    }

    public void SetItemDepth(int depth) {
        // Fixed-depth items keep their own depth but still pass depth + 1 and their layer up the
        // stack.
        if (!fixedDepth) {
            itemDepth = depth;
        }
        GetComponent<SpriteRenderer>().sortingOrder = itemDepth;
        foreach (KitchenItem item in itemsOnTop) {
            item.gameObject.layer = gameObject.layer;
            item.SetItemDepth(itemDepth + 1);
        }
    }

    public void DropDown(float percentage = 0.5f) {
        if (delivered) {
            return;
        }
        // Candidates are live and not held, are not directly on top of this item, accept
        // sub-items, and cover more than percentage of this item's area. The deepest candidate
        // wins, and placeOn rejects deeper cycles.
        IEnumerable<KitchenItem> floatingClone = floatingOver.ToList().Where((i) => { return i && !i.isDragged && !itemsOnTop.Contains(i) && i.canHaveSubItems && DragHand.Overlap(i, this) > percentage; });
        KitchenItem floatingTop = floatingClone.OrderByDescending((i) => { return i.itemDepth; }).FirstOrDefault();
        if (!floatingTop) {
            return;
        }
        // The same rule as starting a drag applies: unavailable equipment under the target blocks
        // the drop.
        Equipment equip = floatingTop.GetComponentInParent<Equipment>();
        if (equip && !equip.isAvailable) {
            return;
        }
        if (floatingTop.placedOn) {
            equip = floatingTop.placedOn.GetComponentInParent<Equipment>();
            if (equip && !equip.isAvailable) {
                return;
            }
        }
        placeOn(floatingTop);
    }
    public bool InSubItems(KitchenItem i) {
        if (i == this) {
            return true;
        }
        foreach (KitchenItem item in itemsOnTop) {
            if (item.InSubItems(i)) {
                return true;
            }
        }
        return false;
    }
    public void placeOn(KitchenItem surface) {
        // Rejected moves leave the placement unchanged: items without parents allowed (even for
        // null), surfaces refusing sub-items, and placements that would form a cycle in the stack.
        if (!canHaveParentItem) {
            return;
        }
        if (surface && !surface.canHaveSubItems) {
            return;
        }
        if (surface) {
            if (surface.InSubItems(this) || InSubItems(surface)) {
                return;
            }
        }
        if (placedOn) {
            placedOn.itemsOnTop.Remove(this);
        }
        if (surface == null) {
            placedOn = null;
            if (placedOnJoint) {
                placedOnJoint.connectedBody = null;
                placedOnJoint.enabled = false;
            }
        } else {
            placedOn = surface;
            placedOn.itemsOnTop.Add(this);
            SetItemDepth(surface.itemDepth + 1);
            if (placedOnJoint) {
                placedOnJoint.connectedBody = surface.GetComponent<Rigidbody2D>();
                placedOnJoint.enabled = true;
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D collision) {
        if (delivered) {
            return;
        }
        KitchenItem item = collision.gameObject.GetComponentInParent<KitchenItem>();
        if (item) {
            // Removing and then appending moves a re-entered item to the end, so it becomes
            // floatingOverTop.
            if (floatingOver.Contains(item)) {
                floatingOver.Remove(item);
            }
            floatingOver.AddLast(item);
            floatingOverTop = item;
            if (!isDragged && !placedOn) {
                // On entry only an exactly still item drops, with 75% coverage needed;
                // OnTriggerStay instead accepts a speed under 0.1.
                if (GetComponent<Rigidbody2D>().velocity.magnitude == 0) {
                    DropDown(0.75f);
                }
            }
        }
    }
    public void OnTriggerStay2D(Collider2D collider) {
        if (delivered) {
            return;
        }
        KitchenItem item = collider.gameObject.GetComponentInParent<KitchenItem>();
        if (item) {
            if (!floatingOver.Contains(item)) {
                floatingOver.AddLast(item);
                floatingOverTop = item;
            }

            // isChopping has hysteresis: it turns on above 5 x-velocity and off below 0.5. While
            // it is on, motion above 0.1 feeds the frame time into the food's Chop.
            if (isChopper && !hasChopped) {
                if (isChopping) {
                    FoodItem food = item.GetComponent<FoodItem>();
                    if (food) {
                        if (GetComponent<Rigidbody2D>().velocity.x > .1f && food.Chop(Time.deltaTime, GetComponent<Rigidbody2D>().velocity)) {
                            hasChopped = true;
                        }
                    }
                    if (item.gameObject.name == "Lamp") {
                        item.GetComponent<Rigidbody2D>().AddRelativeForce(UnityEngine.Random.insideUnitCircle * 10);
                    }
                }
                // The sound plays at most every 0.05 s, and only once the blade's x-speed drops
                // below 0.2, with a random pitch and volume.
                if ((Time.timeSinceLevelLoad - lastChop > 0.05f) && isChopping) {
                    if (GetComponent<Rigidbody2D>().velocity.x < .2f) {
                        Camera.main.GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                        Camera.main.GetComponent<AudioSource>().PlayOneShot(chopClip, UnityEngine.Random.Range(0.5f, 1));
                        lastChop = Time.timeSinceLevelLoad;
                    }
                }

                if (GetComponent<Rigidbody2D>().velocity.x > 5f) {
                    isChopping = true;
                }
                if (GetComponent<Rigidbody2D>().velocity.x < 0.5f) {
                    isChopping = false;
                }
            }
            if (!isDragged && !placedOn) {
                if (GetComponent<Rigidbody2D>().velocity.magnitude < 0.1f) {
                    DropDown(0.75f);
                }
            }
        }

    }
    public void OnTriggerExit2D(Collider2D collision) {
        if (delivered) {
            return;
        }
        KitchenItem item = collision.gameObject.GetComponentInParent<KitchenItem>();
        if (item) {
            floatingOver.Remove(item);
        }
        // The most recent remaining entry becomes floatingOverTop, or null when the list is empty.
        floatingOverTop = floatingOver.Last != null ? floatingOver.Last.Value : null;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (delivered) {
            return;
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        DragHand.inst.ClickItem(this, eventData);
    }

    public void OnPointerUp(PointerEventData eventData) {
        // A release whose press hit a FurnaceButton triggers that button, and every release then
        // hides the info panel.
        FurnaceButton button = eventData.pointerPressRaycast.gameObject.GetComponent<FurnaceButton>();
        if (button) {
            button.OnPointerClick(eventData);
        }
        DragHand.inst.ClickItem(null, eventData);
    }
}
