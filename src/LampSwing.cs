/*
 * Makes a lamp swing and flicker while it has a child Light: it applies random impulses every 5–20
 * s and jumps the intensity every 5–15 s.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LampSwing : MonoBehaviour {
    /// <summary>
    /// The negative start times make the first swing and the first flicker fire on the first frame.
    /// </summary>
    public float lastSwing = -5, swingTime = 5, swingForce = 20;
    public float lastFlicker = -10, flickerTime = 3;
    private void Update() {
        if (!GetComponentInChildren<Light>()) {
            return;
        }
        if (Time.timeSinceLevelLoad - lastSwing > swingTime) {
            GetComponent<Rigidbody2D>().AddRelativeForce(Random.insideUnitCircle * swingForce, ForceMode2D.Impulse);
            lastSwing = Time.timeSinceLevelLoad;
            swingTime = Random.Range(5f, 20f);
        }
        if (Time.timeSinceLevelLoad - lastFlicker > flickerTime) {
            GetComponentInChildren<Light>().intensity = Random.Range(0.8f, 1.3f);
            lastFlicker = Time.timeSinceLevelLoad;
            flickerTime = Random.Range(5f, 15);
        }
        // Fresh thresholds are drawn each frame. About 0.1–0.2 s after a flicker the intensity
        // re-rolls, and past a random 0.2–1 s it becomes 1.64, overriding that frame's re-roll.
        // After 1 s it stays at 1.64.
        if (Time.timeSinceLevelLoad - lastFlicker > Random.Range(0.1f, 0.2f)) {
            GetComponentInChildren<Light>().intensity = Random.Range(0.8f, 1.3f);
        }
        if (Time.timeSinceLevelLoad - lastFlicker > Random.Range(0.2f, 1)) {
            GetComponentInChildren<Light>().intensity = 1.64f;
        }
    }
}
