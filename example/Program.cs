// The host's part: lays out scene `test` in the stand-in engine and loads it, so Unity's call to specs.Start() happens.
using UnityEngine;

TestScene.Add<specs>();
Application.LoadLevel("test");
Application.Run();

public static class TestScene {
    // Scene `test`: `box` and `ball`, each with an enabled renderer, and an object carrying the suite T.
    public static void Add<T>() where T : MonoBehaviour, new() {
        Application.AddLevel("test", () => {
            Place("box", new Vector3(1, 0, 0));
            Place("ball", new Vector3(0, 1, -2));
            new GameObject("specs").AddComponent<T>();
        });
    }

    static void Place(string name, Vector3 position) {
        GameObject placed = new GameObject(name);
        placed.transform.position = position;
        placed.AddComponent<Renderer>();
    }
}
