// The host's part: lays out scene `test` in the stand-in engine and loads it, so Unity's call to specs.Start() happens.
using UnityEngine;

TestScene.Run<specs>();

public static class TestScene {
    // Lays out scene `test`: `box` and `ball`, each with an enabled renderer, and an object carrying the suite T;
    // then loads it and runs until no load is pending.
    public static void Run<T>() where T : MonoBehaviour, new() {
        Application.AddLevel("test", () => {
            // The tests check these names and positions, such as `box` at (1, 0, 0).
            Place("box", new Vector3(1, 0, 0));
            Place("ball", new Vector3(0, 1, -2));
            new GameObject("specs").AddComponent<T>();
        });
        // LoadLevel only marks the level as pending; Run lays it out and then calls each Start.
        Application.LoadLevel("test");
        Application.Run();
    }

    static void Place(string name, Vector3 position) {
        GameObject placed = new GameObject(name);
        placed.transform.position = position;
        placed.AddComponent<Renderer>();
    }
}
