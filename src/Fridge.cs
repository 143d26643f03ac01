/*
 * A clickable fridge that swaps its door objects and hides or shows its inner trays along with the
 * door. It starts closed and ignores clicks while its Equipment is unavailable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Fridge : MonoBehaviour, IPointerClickHandler {
    public GameObject openDoor;
    public GameObject closedDoor;
    public bool isOpen;
    public List<KitchenItem> trays = new List<KitchenItem>();

    private void Awake() {
        // GetComponentsInChildren includes this object itself, so the fridge's own KitchenItem is
        // removed from the tray list.
        trays.AddRange(GetComponentsInChildren<KitchenItem>());
        trays.Remove(GetComponent<KitchenItem>());
    }

    void Start() {
        SetOpen(false);
    }

    public void SetOpen(bool open) {
        isOpen = open;
        openDoor.SetActive(open);
        closedDoor.SetActive(!open);
        foreach(KitchenItem tray in trays) {
            tray.SetVisible(open);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (!GetComponent<Equipment>().isAvailable) {
            return;
        }
        SetOpen(!isOpen);
    }
}
