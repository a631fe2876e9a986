/*
 * Holds the shared life count that BottomTrigger decrements, and redraws it every frame.
 */
using UnityEngine;

public class Lives : MonoBehaviour {
    
    public int startingLives = 3; //I didn't want this ever set to zero
    public static int curLives;

	// Use this for initialization
	void Start () {
        // Reloading the level resets the static count from the inspector value.
        curLives = startingLives; //Do the math thing
	}

	// Update is called once per frame
	void Update () {
        guiText.text = "Lives: " + curLives; //Display the lives left.
	}
}
