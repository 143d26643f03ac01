/*
 * Moves dragged kitchen items with a single physics hand: the hand's Rigidbody2D follows the
 * mouse, and a SpringJoint2D pulls the grabbed item's rigidbody toward it. The begin, drag and end
 * calls share isDragging, dragItem and currentPosition, and LateUpdate keeps moving the hand while
 * dragging. The class also fills an info panel with an item's temperature band and texts, and
 * hides it after 20 seconds. It provides the bounds-overlap ratio that items use when settling
 * onto surfaces.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragHand : MonoBehaviour {
    /// <summary>
    /// The first instance to wake claims this reference, and other classes reach the kitchen, the
    /// delivered root and the drag calls through it.
    /// </summary>
    public static DragHand inst;

    public GameObject kitchen;
    public GameObject delivered;

    public Vector3 currentPosition = Vector3.zero;
    public SpringJoint2D dragSpring;

    public bool isDragging;
    public KitchenItem dragItem;

    public GameObject infoTextWindow;
    public Text infoText, infoTitle;
    public float showInfoTextTime;

    private void Awake() {
        dragSpring = GetComponent<SpringJoint2D>();
        dragSpring.enabled = false;
        dragSpring.connectedAnchor = gameObject.transform.position;
        ShowItemInfo(null);
        if (!inst) {
            inst = this;
        }
    }

    private void Update() {
        //Close infotext after sometime
        if (Time.timeSinceLevelLoad - showInfoTextTime > 20) {
            infoTextWindow.SetActive(false);
        }
    }

    private void LateUpdate() {
        if (isDragging) {
            GetComponent<Rigidbody2D>().MovePosition(currentPosition);
        }
    }

    public void ClickItem(KitchenItem item, PointerEventData e) {
        ShowItemInfo(item);
    }
    
    public void ShowItemInfo(KitchenItem item) {
        if (!item) {
            infoTextWindow.SetActive(false);
            return;
        }

        Equipment equip = item.GetComponent<Equipment>();
        // Equipment linked to other equipment shows the linked item's info instead, by recursing.
        if (equip && equip.associatedEquipment) {
            ShowItemInfo(equip.associatedEquipment.GetComponent<KitchenItem>());
            return;
        }

        infoTextWindow.SetActive(true);
        showInfoTextTime = Time.timeSinceLevelLoad;

        string text = String.Empty;
        // Bands are tested from the bottom up, so each temperature takes the first bound it fits
        // under: 35 gives LUKEWARM, 0 or below FROZEN, above 150 SCALDING.
        if (item.temperature <= 0) {
            text += "FROZEN\n";
        }
        else  if (item.temperature <= 10) {
            text += "COLD\n";
        }
        else  if (item.temperature <= 20) {
            text += "AMBIENT\n";
        }
        else  if (item.temperature <= 40) {
            text += "LUKEWARM\n";
        }
        else  if (item.temperature <= 80) {
            text += "WARM\n";
        }
        else  if (item.temperature <= 150) {
            text += "HOT\n";
        }
        else {
            text += "SCALDING\n";
        }
        text += item.touchText + "\n";
        text += item.smellText + "\n";
        text += item.feelText + "\n";
        text += item.tasteText + "\n";

        infoTitle.text = item.typeName;
        infoText.text = text;
    }
    public void BeginDragItem(KitchenItem item, PointerEventData e) {
        // A drag is refused when the item, or the surface it rests on, belongs to Equipment that
        // is not available.
        if (!item.canDrag) {
            return;
        }
        Equipment equip = item.GetComponentInParent<Equipment>();
        if (equip && !equip.isAvailable) {
            return;
        }
        if (item.placedOn) {
            equip = item.placedOn.GetComponentInParent<Equipment>();
            if (equip && !equip.isAvailable) {
                return;
            }
        }
        Vector3 m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        m.z = 0;
        // The hand jumps to the cursor and the anchor is set at the grab point on the item, so the
        // spring starts unstretched.
        GetComponent<Rigidbody2D>().position = m;
        dragItem = item;
        // Fixed-depth items get a 3000-mass hand with a soft spring of frequency 1, while others
        // use frequency 0, which Unity treats as a fully stiff spring.
        if (dragItem.fixedDepth) {
            dragSpring.frequency = 1;
            GetComponent<Rigidbody2D>().mass = 3000;
        } else {
            dragSpring.frequency = 0f;
            GetComponent<Rigidbody2D>().mass = 3;
        }
        isDragging = true;
        item.isDragged = true;
        item.placeOn(null);
        dragSpring.enabled = true;
        dragSpring.connectedBody = item.GetComponent<Rigidbody2D>();
        dragSpring.connectedAnchor = item.transform.InverseTransformPoint(m);
        if (!item.fixedDepth) {
            // Lifted items go to the AboveSurface layer at depth 90 so that they draw over stacks
            // on the counter.
            item.gameObject.layer = LayerMask.NameToLayer("AboveSurface");
            item.SetItemDepth(90);
        }
    }
    public void DragItem(KitchenItem item, PointerEventData e) {
        if (!item.canDrag) {
            return;
        }
        ShowItemInfo(item);
        Vector3 m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        m.z = 0;
        currentPosition = m;
        GetComponent<Rigidbody2D>().MovePosition(currentPosition);
    }
    public void EndDragItem(KitchenItem item, PointerEventData e) {
        if (!item.canDrag) {
            return;
        }
        dragItem = null;
        dragSpring.enabled = false;
        dragSpring.connectedBody = null;
        item.isDragged = false;
        isDragging = false;
        if (!item.fixedDepth) {
            item.gameObject.layer = LayerMask.NameToLayer("OnSurface");
        }
        // Depth returns to 0 only when the item floats over nothing; otherwise it keeps depth 90
        // until a trigger's DropDown places it.
        if (item.floatingOver.Last == null) {
            if (!item.fixedDepth) {
                item.SetItemDepth(0);
            }
        }
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
    }
    /// <summary>
    /// Returns the fraction of b's bounds area that a covers, with both boxes flattened to z = 0.
    /// Example: a is 2×2 at the origin and b is 2×2 centred at (1,0); the clamped corners (0,-1)
    /// and (1,1) give an area of 2, and 2/4 = 0.5.
    /// </summary>
    public static float Overlap(Collider2D a, Collider2D b) {
        if (!a || !b) {
            return 0;
        }
        Bounds da = a.bounds.center.z == 0 ? a.bounds : new Bounds(new Vector3(a.bounds.center.x, a.bounds.center.y, 0f), a.bounds.size);
        Bounds db = b.bounds.center.z == 0 ? b.bounds : new Bounds(new Vector3(b.bounds.center.x, b.bounds.center.y, 0f), b.bounds.size);
        if (!da.Intersects(db)) {
            return 0;
        }
        Vector3 min = da.ClosestPoint(db.min), max = da.ClosestPoint(db.max);
        Vector3 s = max - min;
        return s.x * s.y / (db.size.x * db.size.y);
    }
    public static float Overlap(KitchenItem a, KitchenItem b) {
        if (!a || !b) {
            return 0;
        }
        return Overlap(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>());
    }
}
