/*
 * Switches the parent furnace item on or off according to toggle: it sets every child particle
 * system, inactive ones included, and sets the temperature to 200 or 20.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FurnaceButton : MonoBehaviour, IPointerClickHandler, IPointerUpHandler {
    public bool toggle;
    public void OnPointerClick(PointerEventData eventData) {
        KitchenItem furnaceItem = GetComponentInParent<KitchenItem>();
        foreach (ParticleSystem ps in furnaceItem.GetComponentsInChildren<ParticleSystem>(true)) {
            ps.gameObject.SetActive(toggle);
        }
        furnaceItem.temperature = toggle ? 200 : 20;
    }
    public void OnPointerUp(PointerEventData eventData) {

    }
}
