/*
 * Shows the saved score and restarts Level1 while Space is held.
 */
using UnityEngine;

public class GameOverScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Falls back to the static score when no "Score" key has been saved.
        guiText.text = "" + PlayerPrefs.GetInt("Score", Score.score); //Display the score.
	}

	// Update is called once per frame
	void Update () {
        if (Input.GetKey(KeyCode.Space)){ //If space is pressed, load level 1.
            Application.LoadLevel("Level1");
        }
    }
}
