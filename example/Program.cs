// The host's part beside the stand-in for the Unity engine: it builds the levels and runs the
// frames in real time, handing the keys pressed on the console to Input.
using System;
using System.Threading;
using UnityEngine;

public static class Program {
    public static void Main() {
        Levels();
        Application.LoadLevel("Level1");
        while (true) {
            while (!Console.IsInputRedirected && Console.KeyAvailable) Input.keys.Add((KeyCode)Console.ReadKey(true).Key);
            Application.Frame();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Registers the builder of each level.
    /// </summary>
    public static void Levels() {
        Application.levels["Level1"] = Level1;
        Application.levels["GameOver"] = Application.levels["Victory"] = EndScreen;
    }

    static void EndScreen() {
        Label("Score").AddComponent<GameOverScript>();
    }

    /// <summary>
    /// Rows of blocks 1.4 apart across and 0.4 apart up and down above the ball, a paddle below it,
    /// walls left, right and above, and the bottom under the paddle.
    /// </summary>
    static void Level1() {
        var checker = Box("checker", "free", 0, 0, .5f, .2f);
        checker.GetComponent<BoxCollider>().isTrigger = true;
        checker.AddComponent<SpawnCheck>();
        var prefab = MakeBlock(0, 0, BlockType.Red, null, checker);
        prefab.GetComponent<Block>().blockPrefab = prefab;
        GameObject.scene.Remove(checker);
        GameObject.scene.Remove(prefab);
        for (int row = 0; row < 4; row++)
            for (int column = -2; column <= 2; column++)
                MakeBlock(column * 1.4f, 2 + row * .4f, (row + column) % 2 == 0 ? BlockType.Red : BlockType.Blue, prefab, checker);
        var ball = Box("ball", "Untagged", 0, 0, .5f, .5f);
        ball.AddComponent<Ball>();
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<MeshRenderer>();
        Box("paddle", "Player", 0, -4, 3, 1);
        Box("wall", "wall", -5, 0, 1, 12);
        Box("wall", "wall", 5, 0, 1, 12);
        Box("wall", "wall", 0, 5, 11, 1);
        Box("bottom", "Untagged", 0, -6, 11, 1).AddComponent<BottomTrigger>();
        Label("Lives").AddComponent<Lives>();
        Label("Score").AddComponent<Score>();
    }

    static GameObject MakeBlock(float x, float y, BlockType type, GameObject prefab, GameObject checker) {
        var block = Box("block", "block", x, y, 1.2f, .35f);
        var script = block.AddComponent<Block>();
        script.blockType = type;
        script.blockPrefab = prefab;
        script.colliderPrefab = checker;
        block.AddComponent<MeshRenderer>();
        return block;
    }

    static GameObject Label(string name) {
        var label = new GameObject(name);
        label.AddComponent<GUIText>();
        return label;
    }

    static GameObject Box(string name, string tag, float x, float y, float width, float height) {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        o.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
        return o;
    }
}
