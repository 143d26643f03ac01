/*
 * Runs a sliding tray as a delivery check, with the slider position deciding each frame whether
 * the tray is open or closed. While it is closed the tray accepts no new items. A chopper item on
 * the tray turns it red and plays an error sound; otherwise every item on it is detached and
 * delivered under a green light.
 */
using System.Linq;
using UnityEngine;

public class DeliveryBox : MonoBehaviour {
    public Light trayLight;
    public KitchenItem tray;
    public Vector3 closedPos;
    public GameObject delivered;

    public AudioClip successClip, errorClip;

    private void Start() {
        tray = transform.Find("Tray").GetComponent<KitchenItem>();
        trayLight = GetComponentInChildren<Light>();
        closedPos = tray.transform.position;
    }

    void Update() {
        // A translation below -1.25 counts as closed; any larger value, zero included, counts as
        // open.
        if (tray.GetComponent<SliderJoint2D>().jointTranslation < -1.25f) {
            //Closing
            tray.canHaveSubItems = false;
            foreach (KitchenItem item in tray.itemsOnTop.ToArray()) {
                if (item.isChopper) {
                    // The colour check plays the error sound once rather than every frame while
                    // the chopper stays.
                    if (trayLight.color != Color.red) {
                        Camera.main.GetComponent<AudioSource>().pitch = 1;
                        Camera.main.GetComponent<AudioSource>().PlayOneShot(errorClip);
                        trayLight.color = Color.red;
                    }
                    return;
                }
            }

            // ToArray copies the list first because placeOn(null) removes each item from
            // tray.itemsOnTop during the loop.
            foreach (KitchenItem item in tray.itemsOnTop.ToArray()) {
                trayLight.color = Color.green;
                Camera.main.GetComponent<AudioSource>().pitch = 1;
                Camera.main.GetComponent<AudioSource>().PlayOneShot(successClip);
                item.placeOn(null);
                item.Deliver();
            }
        } else {
            //Opening
            tray.canHaveSubItems = true;
            trayLight.color = Color.blue;
        }
    }
}
