/*
 * Runs each block's collision handling. When the ball strikes a block, the block flips the ball's
 * colour and places a short-lived checker object beside itself. If that spot is empty, it spawns a
 * new block there in the ball's previous colour. A recursive raycast search (SearchNeighbors with
 * CheckColor) then marks the same-coloured blocks connected to the new block through the check and
 * sameColor flags on every block. Groups of three or more get their destroy flag set, and a second
 * pass removes them for points. Because those flags are shared across all blocks, every search
 * must be followed by a reset, which the handler does before the next collision can run one.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Relies on a scene object named "ball" carrying a Ball component; every block reads and writes
/// that ball's colour and hit time.
/// </summary>
public class Block : MonoBehaviour {

    /// <summary>
    /// The enum name is also part of the material path in Start, so Red loads "Materials/blockRed
    /// mat".
    /// </summary>
    public BlockType blockType = BlockType.Red;
    public GameObject blockPrefab;
    /// <summary>
    /// The temporary checker spawned beside a struck block; a block is only spawned there when the
    /// checker's tag reads "free" after the wait.
    /// </summary>
    public GameObject colliderPrefab;

    /// <summary>
    /// Set once a block has been visited by a search, so the recursion never visits it twice.
    /// </summary>
    private bool check = false;
    /// <summary>
    /// Marks membership in the connected group of the searched colour; cleared for every block
    /// after each search.
    /// </summary>
    private bool sameColor = false;
    /// <summary>
    /// Set in the first pass over blocks and acted on after a delay in the second pass, so marking
    /// and removal happen at different times.
    /// </summary>
    private bool destroy = false;

    private GameObject _ball;

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start () {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = Resources.Load("Materials/block" + blockType + " mat") as Material;
        _ball = GameObject.Find("ball");
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
	void Update () {
	}

    /// <summary>
    /// Function to handle collisions.
    /// </summary>
    IEnumerator OnCollisionEnter(Collision col){
        // Captured before the colour flip below, so the new block gets the colour the ball had
        // when it hit.
        BlockType bt = _ball.GetComponent<Ball>().ballColor; //get ball color
        float ballWallHitTime = _ball.GetComponent<Ball>().wallHitTime; //Check to see how recently the ball hit a paddle
        // Example: wallHitTime 10 and current time 13.5 gives 3.5 > 3, so the block is removed
        // with no colour flip, no new block and no score.
        if (Time.timeSinceLevelLoad - ballWallHitTime > 3){ //If the ball hasn't hit a paddle recently, just delete the block.  This stops "free points" and stops lifelocking
            Destroy(this.gameObject);
            yield break;
        }

        // Any colour other than Red, Green included, becomes Red.
        if (_ball.GetComponent<Ball>().ballColor == BlockType.Red){ //Set the ball color to the opposite of what it is.
            _ball.GetComponent<Ball>().ballColor = BlockType.Blue;
        }
        else {
            _ball.GetComponent<Ball>().ballColor = BlockType.Red;
        }

        _ball.renderer.material = Resources.Load("Materials/block" + _ball.GetComponent<Ball>().ballColor + " mat") as Material; //Assign new ball color

        // Colours are counted before any block is added or removed, so the ball is pushed onto a
        // colour that still exists.
        bool redBlocksExist = false;
        bool blueBlocksExist = false;
        foreach(GameObject block in GameObject.FindGameObjectsWithTag("block")){
            if (block.GetComponent<Block>().blockType == BlockType.Red)
                redBlocksExist = true;
            if (block.GetComponent<Block>().blockType == BlockType.Blue)
                blueBlocksExist = true;
        }

        // When neither colour remains, this check sets Red first and the next one overrides it to
        // Blue.
        if (!blueBlocksExist) { //If there are no more blue blocks left, swap color back to red.
            _ball.GetComponent<Ball>().ballColor = BlockType.Red;
            _ball.renderer.material = Resources.Load("Materials/block" + _ball.GetComponent<Ball>().ballColor + " mat") as Material;
        }

        if (!redBlocksExist) { //If there are no more red blocks left, swap color back to blue.
            _ball.GetComponent<Ball>().ballColor = BlockType.Blue;
            _ball.renderer.material = Resources.Load("Materials/block" + _ball.GetComponent<Ball>().ballColor + " mat") as Material;
          }

        // The offset of the ball from this block's centre decides which side gets the new block.
        Vector3 ballLocation = col.transform.position - transform.position; //Find out where on this block the ball hit

        GameObject newBlock = null;
        GameObject collideChecker = null;

        // Sides win over top and bottom: an offset of (-1.0, 0.2) places the checker to the left
        // at x - 1.4, and only an offset with |x| ≤ 0.8 falls through to the sign of y.
        if (ballLocation.x < -0.8){ //Spawn a temporary object to the left of the block.
            collideChecker = (GameObject)GameObject.Instantiate(colliderPrefab, new Vector3(transform.position.x - 1.4f, transform.position.y, transform.position.z), transform.rotation);
        }
        else if (ballLocation.x > 0.8){ //Spawn a temporary object to the right of the block.
            collideChecker = (GameObject)GameObject.Instantiate(colliderPrefab, new Vector3(transform.position.x + 1.4f, transform.position.y, transform.position.z), transform.rotation);
        }
        else if (ballLocation.y > 0){ //Spawn a temporary object to the up of the block.
            collideChecker = (GameObject)GameObject.Instantiate(colliderPrefab, new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z), transform.rotation);
        }
        else if (ballLocation.y < 0){ //Spawn a temporary object to the down of the block.
            collideChecker = (GameObject)GameObject.Instantiate(colliderPrefab, new Vector3(transform.position.x, transform.position.y - 0.4f, transform.position.z), transform.rotation);
        }

        // Gives the checker's trigger callbacks time to set its tag before the tag is read.
        yield return new WaitForSeconds(0.3f); //Wait for the ball to move away

        // A checker below y = -2 ends the game and stores the score.
        if (collideChecker.transform.position.y<-2){ //If the ball hits the bottom then game over (really just an easy back out for testing)
            Application.LoadLevel("GameOver");
            PlayerPrefs.SetInt("Score", Score.score);
        }

        // Any other tag means something still overlaps the spot, so no block is spawned.
        if(collideChecker.tag == "free"){
            newBlock = (GameObject)GameObject.Instantiate(blockPrefab, new Vector3(collideChecker.transform.position.x, collideChecker.transform.position.y, collideChecker.transform.position.z), transform.rotation);//Spawn the new block
        }


        Destroy(collideChecker); //Remove the temporary object

        // Stays null when the spot was occupied, which skips all matching and scoring below.
        if (newBlock != null){ //If a block was successfully created...
            newBlock.name="block";
            newBlock.GetComponent<Block>().blockType = bt; //Set the color of the block, dependent on what the ball was hit with.

            // The + 1 counts the new block itself; with two connected same-coloured blocks beside
            // it, SearchNeighbors returns 2, giving 3, which clears all three.
            int neighbors = newBlock.GetComponent<Block>().SearchNeighbors() + 1; //Count the number of similar adjacent blocks to the one placed

            foreach(GameObject block in GameObject.FindGameObjectsWithTag("block")){ //For each gameObject with the block tag...
                // Blocks are only flagged here; removal waits until after the delay below.
                if (neighbors>2 && block.GetComponent<Block>().sameColor == true){ //If there are more than two similar blocks, destroy them.
                    block.GetComponent<Block>().destroy = true;
                }
                // The reset runs for every block even when the group is too small, so stale flags
                // never leak into the next search.
                block.GetComponent<Block>().sameColor = false; //Reset variables for next search.
                block.GetComponent<Block>().check = false;
            }

            yield return new WaitForSeconds(0.3f); //Give enough time to find out which blocks are destroyed.

            foreach(GameObject block in GameObject.FindGameObjectsWithTag("block")){ //For each gameObject with the block tag...
                if (block.GetComponent<Block>().destroy){
                    Destroy(block); //Remove this object from the scene.
                    // Each removed block adds 10, so a group of three scores 30.
                    Score.score += 10; //Increase score by 10.
                }
            }

            // Recounted after removal, because the cleared group may have taken the last block of
            // a colour. Removed blocks stay in the scene until the frame ends, so they are skipped.
            redBlocksExist = false;
            blueBlocksExist = false;
            foreach(GameObject block in GameObject.FindGameObjectsWithTag("block")){
                if (block.GetComponent<Block>().blockType == BlockType.Red && !block.GetComponent<Block>().destroy)
                    redBlocksExist = true;
                if (block.GetComponent<Block>().blockType == BlockType.Blue && !block.GetComponent<Block>().destroy)
                    blueBlocksExist = true;
            }

            if (!blueBlocksExist) { //If there are no more blue blocks left, swap color back to red.
                _ball.GetComponent<Ball>().ballColor = BlockType.Red;
                _ball.renderer.material = Resources.Load("Materials/block" + _ball.GetComponent<Ball>().ballColor + " mat") as Material;
            }

            if (!redBlocksExist) { //If there are no more red blocks left, swap color back to blue.
                _ball.GetComponent<Ball>().ballColor = BlockType.Blue;
                _ball.renderer.material = Resources.Load("Materials/block" + _ball.GetComponent<Ball>().ballColor + " mat") as Material;
            }

            // Both flags false means no Red or Blue block is left, so the level ends in Victory
            // with the score saved.
            if (!blueBlocksExist && !redBlocksExist){ //If there are no more red and no more blue, load victory screen.
                Application.LoadLevel("Victory");
                PlayerPrefs.SetInt("Score", Score.score);
            }
        }
    }

    /// <summary>
    /// Returns how many connected same-colour blocks are reachable from this one, not counting
    /// itself, by casting rays right, left, up and down and recursing into each match.
    /// </summary>
    public int SearchNeighbors(){ 
        check = true; //Yes, this has been checked
        sameColor = true; //This is the same color
        RaycastHit hit; //Make a hit
        int neighbors=0; //Start with no neighbors
        // The && chain short-circuits, so CheckColor runs only on blocks named "block" that are
        // within reach and not yet visited; horizontal reach is under 1 unit.
        if (Physics.Raycast(transform.position, Vector3.right, out hit) && hit.transform.gameObject.name=="block" && hit.distance < 1 && hit.transform.gameObject.GetComponent<Block>().check == false && CheckColor(hit)){ //This is a neighbor
            neighbors++;
            neighbors += hit.transform.gameObject.GetComponent<Block>().SearchNeighbors();
        }
        if (Physics.Raycast(transform.position, Vector3.left, out hit) && hit.transform.gameObject.name=="block" && hit.distance < 1 && hit.transform.gameObject.GetComponent<Block>().check == false && CheckColor(hit)){ //This is a neighbor
            neighbors++;
            neighbors += hit.transform.gameObject.GetComponent<Block>().SearchNeighbors();
        }
        // Vertical reach is much shorter than horizontal, under 0.3 units.
        if (Physics.Raycast(transform.position, Vector3.up, out hit) && hit.transform.gameObject.name=="block" && hit.distance < 0.3 && hit.transform.gameObject.GetComponent<Block>().check == false && CheckColor(hit)){ //This is a neighbor
            neighbors++;
            neighbors += hit.transform.gameObject.GetComponent<Block>().SearchNeighbors();
        }
        if (Physics.Raycast(transform.position, Vector3.down, out hit) && hit.transform.gameObject.name=="block" && hit.distance < 0.3 && hit.transform.gameObject.GetComponent<Block>().check == false && CheckColor(hit)){ //This is a neighbor
            neighbors++;
            neighbors += hit.transform.gameObject.GetComponent<Block>().SearchNeighbors();
        }

        return neighbors;
    }

    /// <summary>
    /// Marks the hit block as visited whatever its colour, so a block of another colour is tested
    /// only once per search, and marks it sameColor when it matches.
    /// </summary>
    public bool CheckColor(RaycastHit hit){ //Check to see if this is the same color
        hit.transform.gameObject.GetComponent<Block>().check = true; //This is checked
        if (hit.transform.gameObject.GetComponent<Block>().blockType == this.blockType){ //This is the same color
            hit.transform.gameObject.GetComponent<Block>().sameColor=true; //This is the same color
            return true; //Return we're the same
        }
        return false; //Nope not the same
    }
}
public enum BlockType {
    Red = 10,
    Green = 25,
    Blue = 50
};
