/*
 * Keeps a physics-driven ball moving within a speed band: after a delay it is pushed downward,
 * then each physics step rescales its velocity into minSpeed–maxSpeed and nudges it off near-flat
 * or near-vertical paths.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour {
	public float curSpeed;
	public float wallHitTime;
	public float paddleHitTime;
	public float multiplier = 1.1f;
	public float minSpeed = 15f;
	public float maxSpeed = 20f;
	public BlockType ballColor = BlockType.Red;

	IEnumerator Start() {
		yield return new WaitForSeconds(1.5f);
		rigidbody.AddRelativeForce(new Vector3(0,-minSpeed,0));
		wallHitTime = Time.timeSinceLevelLoad;
		paddleHitTime = Time.timeSinceLevelLoad;
	}

	void Update() {
		Debug.Log(Time.timeSinceLevelLoad - paddleHitTime);
	}

	void FixedUpdate() {
		curSpeed = Vector3.Magnitude(rigidbody.velocity);
		// Dividing the whole vector keeps the direction, e.g. speed 25 with max 20 divides by
		// 1.25, giving 20.
		if(curSpeed>maxSpeed){
			rigidbody.velocity/=(curSpeed/maxSpeed);
		}
		// Skipping a stopped ball avoids dividing by zero speed.
		if(curSpeed<minSpeed&&curSpeed>0){
			rigidbody.velocity/=(curSpeed/minSpeed);
		}

		if(Mathf.Abs(rigidbody.velocity.y)<0.5&&curSpeed>0){
			if(rigidbody.velocity.y<0){
				rigidbody.AddRelativeForce(new Vector3(0,-5,0));
			}
			if(rigidbody.velocity.y>0){
				rigidbody.AddRelativeForce(new Vector3(0,5,0));
			}
		}

		if(Time.timeSinceLevelLoad - paddleHitTime>5){
			if(Mathf.Abs(rigidbody.velocity.x)<0.3){
				rigidbody.AddRelativeForce(new Vector3(5,0,0));
			}
		}
	}

	void OnCollisionEnter(Collision col) {
		if(col.gameObject.tag == "Player" || col.gameObject.tag == "wall"){
		    wallHitTime = Time.timeSinceLevelLoad;
		}
	}
}
