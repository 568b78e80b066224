/*
 * Aligns the object with the main camera's facing, on Awake and whenever Look is called.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    void Awake() {
        Look();
    }

    public void Look() {
        transform.LookAt(transform.position + Camera.main.transform.forward, Camera.main.transform.up);
    }
}
