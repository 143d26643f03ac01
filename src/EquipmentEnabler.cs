/*
 * A trigger zone: Equipment entering it becomes available, and becomes unavailable again when its
 * collider leaves.
 */
using UnityEngine;

public class EquipmentEnabler : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D collider) {
        Equipment equip = collider.GetComponent<Equipment>();
        if (equip) {
            equip.SetAvailable(true);
        }
    }
    private void OnTriggerExit2D(Collider2D collider) {
        Equipment equip = collider.GetComponent<Equipment>();
        if (equip) {
            equip.SetAvailable(false);
        }
    }
}
