/*
 * Drives the example's levels a frame at a time and checks each part of the game against what it
 * shows: the ball's speeds, new blocks, cleared blocks, lives, levels and text. Tests share the
 * static scene, PlayerPrefs and Input, so they run one at a time. Load and Play set up a level,
 * and Run advances game time. Strike and Drop place the ball by hand before running a few frames.
 * BlockAt then looks up blocks by position to check the result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game through the levels that the example builds, a frame at a time.
/// </summary>
public class JobTests {
    /// <summary>
    /// An offset straight up: Strike puts the ball 0.7 below the block and sends it upward.
    /// </summary>
    static readonly Vector3 Below = new Vector3(0, .7f, 0);

    /// <summary>
    /// LoadLevel only marks the level, so one Frame is needed to clear the scene and run the
    /// builder; the new behaviours' Start runs in the frame after.
    /// </summary>
    static void Load(string level) {
        Program.Levels();
        Application.LoadLevel(level);
        Application.Frame();
    }

    /// <summary>
    /// Each Frame is 0.02 s, so Run(.03f) runs two frames, at t = 0 and t = 0.02.
    /// </summary>
    static void Run(float seconds) {
        for (float t = 0; t < seconds; t += .02f) Application.Frame();
    }

    /// <summary>
    /// Level1 just after the ball's launch, with no score saved yet.
    /// </summary>
    static void Play() {
        // Sets the saved score to 0 so that a score from an earlier test cannot leak into this
        // one.
        PlayerPrefs.SetInt("Score", 0);
        Load("Level1");
        Run(1.6f);
    }

    static GameObject BallObject => GameObject.Find("ball");
    static Ball Ball => BallObject.GetComponent<Ball>();
    static GameObject[] Blocks => GameObject.FindGameObjectsWithTag("block");

    /// <summary>
    /// Null when no block is within 0.01 of the point; SingleOrDefault throws if two are.
    /// </summary>
    static GameObject BlockAt(float x, float y) =>
        Blocks.SingleOrDefault(b => Vector3.Magnitude(b.transform.position - new Vector3(x, y, 0)) < .01f);

    static string Text(string name) => GameObject.Find(name).GetComponent<GUIText>().text;

    /// <summary>
    /// Sends the ball of that colour into the block from the block's position less the offset, that
    /// long after its last wall hit, and parks it out of the way once it has bounced off.
    /// </summary>
    static void Strike(GameObject block, Vector3 offset, BlockType colour, float sinceWallHit = 0) {
        Ball.ballColor = colour;
        Ball.wallHitTime = Time.timeSinceLevelLoad - sinceWallHit;
        // With Below, the gap between the ball's top and the block's bottom is 0.7 - 0.25 - 0.175
        // = 0.275, less than one frame's 0.3 of travel, so the first frame overlaps.
        BallObject.transform.position = block.transform.position - offset;
        // Scales the offset to a speed of 15 along it: Below gives (0, 15, 0).
        BallObject.rigidbody.velocity = offset / (Vector3.Magnitude(offset) / 15);
        Run(.03f);
        BallObject.transform.position = new Vector3(-3, -1, 0);
        BallObject.rigidbody.velocity = new Vector3(0, 0, 0);
    }

    static void Drop() {
        // Moving -15 for one frame takes the ball to y -5.3, so its bottom edge at -5.55 is inside
        // the bottom box, whose top is at -5.5.
        BallObject.transform.position = new Vector3(0, -5, 0);
        BallObject.rigidbody.velocity = new Vector3(0, -15, 0);
        Application.Frame();
    }

    [Fact]
    public void BallIsLaunchedDownAndKeptWithinItsSpeeds() {
        Load("Level1");
        Run(1.4f);
        Assert.Equal(0, Vector3.Magnitude(BallObject.rigidbody.velocity));
        Run(.2f);
        Assert.True(BallObject.rigidbody.velocity.y < 0);
        Assert.Equal(15, Vector3.Magnitude(BallObject.rigidbody.velocity), 3);
        Run(.4f);
        Assert.True(Ball.wallHitTime > 1.6f);

        // Expects a speed of 30 to be brought down to 20 within one frame.
        BallObject.transform.position = new Vector3(0, 0, 0);
        BallObject.rigidbody.velocity = new Vector3(0, 30, 0);
        Application.Frame();
        Assert.Equal(20, Vector3.Magnitude(BallObject.rigidbody.velocity), 3);
        // Expects a nearly flat path to have its vertical speed raised above 0.25.
        BallObject.rigidbody.velocity = new Vector3(15, .2f, 0);
        Application.Frame();
        Assert.True(BallObject.rigidbody.velocity.y > .25f);

        BallObject.transform.position = new Vector3(0, 0, 0);
        BallObject.rigidbody.velocity = new Vector3(0, -15, 0);
        Run(4.3f);
        Assert.Equal(0, BallObject.rigidbody.velocity.x);
        Run(.3f);
        Assert.True(BallObject.rigidbody.velocity.x >= .3f);
    }

    [Fact]
    public void StruckBlockFlipsTheBallAndGetsABlockOfItsOldColourBesideIt() {
        Play();
        Strike(BlockAt(0, 2), Below, BlockType.Blue);
        Assert.Equal(BlockType.Red, Ball.ballColor);
        Run(.4f);
        var added = BlockAt(0, 1.6f);
        Assert.Equal("block", added.name);
        Assert.Equal(BlockType.Blue, added.GetComponent<Block>().blockType);

        Strike(added, Below, BlockType.Blue);
        // Fills the spot below the added block and frees (1.4, 2) for the side strike.
        BlockAt(-2.8f, 2).transform.position = new Vector3(0, 1.2f, 0);
        Object.Destroy(BlockAt(1.4f, 2));
        Strike(BlockAt(2.8f, 2), new Vector3(1, .1f, 0), BlockType.Blue);
        Strike(BlockAt(0, 3.2f), new Vector3(0, -.7f, 0), BlockType.Blue);
        Run(.4f);
        Assert.NotNull(BlockAt(1.4f, 2));
        Assert.NotNull(BlockAt(0, 3.6f));
        // 20 blocks, +1 from the first strike, -1 destroyed, +2 from the last two, gives 22; the
        // strike on the added block, whose spot below is filled, adds none.
        Assert.Equal(22, Blocks.Length);
    }

    [Fact]
    public void ThreeConnectedBlocksOfOneColourAreClearedForTenPointsEach() {
        Play();
        Strike(BlockAt(2.8f, 2), Below, BlockType.Red);
        Strike(BlockAt(0, 2), Below, BlockType.Red);
        Assert.Equal(BlockType.Blue, Ball.ballColor);
        Run(.7f);
        // Each strike added a block, so there are 22 blocks but no three are connected yet.
        Assert.Equal(22, Blocks.Length);
        Assert.Equal(0, Score.score);

        Strike(BlockAt(-1.4f, 2), Below, BlockType.Red);
        Run(.7f);
        Assert.Equal(30, Score.score);
        Assert.Null(BlockAt(0, 2));
        Assert.Null(BlockAt(0, 1.6f));
        // The third strike adds one block, making 23; three connected blocks go for 30 points,
        // leaving 20.
        Assert.Equal(20, Blocks.Length);
    }

    [Fact]
    public void StaleHitOnlyRemovesTheBlock() {
        Play();
        Strike(BlockAt(0, 2), Below, BlockType.Red, 3.1f);
        Run(.7f);
        Assert.Null(BlockAt(0, 2));
        // 20 - 1: the stale hit adds no block and keeps the ball's colour.
        Assert.Equal(19, Blocks.Length);
        Assert.Equal(BlockType.Red, Ball.ballColor);
        Assert.Equal(0, Score.score);
    }

    [Theory]
    [InlineData(BlockType.Red, 0)]
    [InlineData(BlockType.Blue, 1.4f)]
    public void BallKeepsTheOnlyColourLeft(BlockType colour, float x) {
        Play();
        foreach (var block in Blocks.Where(b => b.GetComponent<Block>().blockType != colour)) Object.Destroy(block);
        // Destroy takes effect only at the end of a frame, so this frame is needed before the
        // strike.
        Application.Frame();
        Strike(BlockAt(x, 2), Below, colour);
        Assert.Equal(colour, Ball.ballColor);
        Assert.Equal("block" + colour + " mat", BallObject.renderer.material.name);
    }

    [Fact]
    public void ClearingTheLastBlocksWinsWithTheScoreSaved() {
        Play();
        foreach (var block in Blocks.Where(b => b != BlockAt(0, 2))) Object.Destroy(block);
        Application.Frame();
        Strike(BlockAt(0, 2), Below, BlockType.Red);
        Run(.5f);
        Strike(BlockAt(0, 1.6f), Below, BlockType.Red);
        Run(.8f);
        Assert.Equal("Victory", Application.loadedLevelName);
        Assert.Equal("30", Text("Score"));
    }

    [Fact]
    public void LostBallCostsALifeAndIsServedAgainUntilNoneAreLeft() {
        Play();
        BallObject.rigidbody.velocity = new Vector3(0, 0, 0);
        Run(5);
        Drop();
        Assert.Equal(2, Lives.curLives);
        Assert.Equal(0, BallObject.transform.position.y);
        Run(.9f);
        Assert.Equal(0, Vector3.Magnitude(BallObject.rigidbody.velocity));
        Run(.2f);
        Assert.True(BallObject.rigidbody.velocity.y < 0);

        Lives.curLives = 0;
        Score.score = 40;
        Drop();
        Run(.1f);
        Assert.Equal("GameOver", Application.loadedLevelName);
        Assert.Equal("40", Text("Score"));
    }

    [Fact]
    public void BlockGrownBelowTheLineEndsTheGame() {
        Play();
        BlockAt(0, 2).transform.position = new Vector3(0, -1.8f, 0);
        Strike(BlockAt(0, -1.8f), Below, BlockType.Red);
        Run(.4f);
        Assert.Equal("GameOver", Application.loadedLevelName);
    }

    [Fact]
    public void SpaceOnTheEndScreenStartsAfresh() {
        Load("GameOver");
        Lives.curLives = -1;
        Score.score = 50;
        // Input.keys is cleared after each frame, so only the first frame of the Run sees Space.
        // Its load then takes effect at that frame's end, and the second frame starts the new
        // level.
        Input.keys.Add(KeyCode.Space);
        Run(.04f);
        Assert.Equal("Level1", Application.loadedLevelName);
        // Expects the restart to reset the -1 lives and the 50 points set above.
        Assert.Equal("Lives: 3", Text("Lives"));
        Assert.Equal("Score: 0", Text("Score"));
    }

    [Fact]
    public void HeadsUpDisplayAndMaterialsFollowTheGame() {
        Load("Level1");
        Application.Frame();
        Assert.Equal("Lives: 3", Text("Lives"));
        Assert.Equal("Score: 0", Text("Score"));
        Assert.All(Blocks, b => Assert.Equal("block" + b.GetComponent<Block>().blockType + " mat", b.GetComponent<MeshRenderer>().material.name));
        Lives.curLives = 1;
        Score.score = 20;
        Application.Frame();
        Assert.Equal("Lives: 1", Text("Lives"));
        Assert.Equal("Score: 20", Text("Score"));
    }
}
