/*
 * Holds the static score that Block adds to and that is saved on game end, and redraws it every
 * frame.
 */
using UnityEngine;

public class Score : MonoBehaviour {
    //this class controls the score screen in game.
    public static int score = 0;

    /// <summary>
    /// Initialize variables.
    /// </summary>
    public void Start() {
        // Resets the score whenever a level containing this object starts.
        score = 0;   
    }

    /// <summary>
    /// Update score.
    /// </summary>
    void Update(){
        guiText.text = "Score: " + score;
    }
}
