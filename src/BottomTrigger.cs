/*
 * Handles the loss of a ball when something collides with this object. It takes one life and loads
 * GameOver with the score saved once lives fall below zero. Otherwise it recentres and stops the
 * ball, waits one second, and pushes the ball downward. Refreshing the ball's hit times restarts
 * the three-second window that Block checks.
 */
using UnityEngine;
using System.Collections;

public class BottomTrigger : MonoBehaviour {

    private GameObject _ball;
    private GameObject _lives;

    /// <summary>
    /// Initialize variables.
    /// </summary>
    public void Start() {

        _ball = GameObject.Find("ball");
        _lives = GameObject.Find("Lives");

    }

    /// <summary>
    /// Respawn ball if lives remaining and modify variables.
    /// </summary>
    IEnumerator OnCollisionEnter(Collision col) {

        Debug.Log("Enter");

        Lives.curLives--; //Take away a life.

        // With 3 starting lives, the game ends on the fourth loss, as the count goes 2, 1, 0, -1.
        if (Lives.curLives < 0) {
            Application.LoadLevel("GameOver");
            PlayerPrefs.SetInt("Score", Score.score);
        }

        _ball.transform.position = new Vector3(0,0,0); //reset ball
        _ball.rigidbody.velocity = new Vector3(0,0,0); //reset velocity
        _ball.GetComponent<Ball>().paddleHitTime = Time.timeSinceLevelLoad; //keep the ball still while it waits
        Debug.Log(_ball.rigidbody.velocity);
        yield return new WaitForSeconds(1); //wait one second
        _ball.rigidbody.AddRelativeForce(new Vector3(0,-5,0)); //launch ball
        // Without this reset, the first block hit after a respawn would be removed at once by
        // Block's time check.
        _ball.GetComponent<Ball>().wallHitTime = Time.timeSinceLevelLoad; //reset hit times
        _ball.GetComponent<Ball>().paddleHitTime = Time.timeSinceLevelLoad;
        Debug.Log("Gone");
    }
}
