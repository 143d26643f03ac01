/*
 * Tracks whether equipment may be used, copies the state to linked equipment and shows a disable
 * sprite while unusable; all equipment starts unavailable.
 */
using UnityEngine;

public class Equipment : MonoBehaviour {
    public bool isAvailable;
    public SpriteRenderer disableSprite;
    public Equipment associatedEquipment;

    public void Awake() {
        SetAvailable(false);
    }

    public void SetAvailable(bool available) {
        isAvailable = available;
        if (associatedEquipment) {
            associatedEquipment.SetAvailable(isAvailable);
        }
        if (disableSprite) {
            disableSprite.gameObject.SetActive(!isAvailable);
        }
    }



}
