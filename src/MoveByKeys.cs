/*
 * Steers a Rigidbody2D each frame from held keys: A and D apply opposite torque, and W thrusts
 * along the body's local up with twice the force S thrusts back. All forces scale by deltaTime.
 */
using UnityEngine;

public class MoveByKeys : MonoBehaviour
{

    public void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            GetComponent<Rigidbody2D>().AddTorque(100f * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.D))
        {
            GetComponent<Rigidbody2D>().AddTorque(-100f * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.W))
        {
            GetComponent<Rigidbody2D>().AddRelativeForce(Vector2.up * 800f * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.S))
        {
            GetComponent<Rigidbody2D>().AddRelativeForce(Vector2.down * 400f * Time.deltaTime);
        }
    }
}
