/*
 * Sets the checker's tag to show whether its spot is occupied.
 */
using UnityEngine;

public class SpawnCheck : MonoBehaviour {

	public void OnTriggerEnter () {
        tag = "notFree";
	}

    public void OnTriggerStay () {
        tag = "notFree";
    }

    /// <summary>
    /// Leaving the last overlap marks the spot "free".
    /// </summary>
    public void OnTriggerExit() {
        tag = "free";
    }
}
