// Does the engine's part and no more: builds the scene "Game" in code, as the scene file would
// hold it, and plays it from lines typed on standard input. Sprites are blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameScene
{
    /// <summary>
    /// Static so that Main and the tests can reach the controller and both panels; every run of
    /// Build replaces them.
    /// </summary>
    public static GameController controller;
    public static GameObject startPanel, gameOverPanel;

    public static void Build()
    {
        // Prefab makes each of these objects inactive, so their scripts get no Awake until they
        // are activated or copied by Object.Instantiate, which activates the copy.
        GameObject arrow = Prefab("Arrow");
        arrow.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Arrow" };

        GameObject container = Prefab("DirectionContainer");
        var directions = new GameObject("Directions");
        directions.transform.SetParent(container.transform);
        var containerScript = container.AddComponent<DirectionContainerScript>();
        containerScript.upArrow = arrow.transform;
        containerScript.directions = directions.transform;

        GameObject shaman = Prefab("Shaman");
        shaman.tag = "Shaman";
        var shamanScript = shaman.AddComponent<ShamanScript>();
        shamanScript.shamanFrames = Sprites("Shaman");
        shaman.AddComponent<SpriteRenderer>();
        shaman.AddComponent<Collider2D>();

        GameObject demon = Prefab("Demon");
        demon.AddComponent<SpriteRenderer>();
        demon.AddComponent<Collider2D>();

        var enemyTarget = new GameObject("EnemyTarget");
        // The tests expect a single shaman to stand here, at (0, -3.5, 0).
        enemyTarget.transform.position = new Vector3(0f, -3.5f, 0f);
        startPanel = new GameObject("StartPanel");
        gameOverPanel = new GameObject("GameOverPanel");
        // Starts hidden; Main accepts restart only while it is shown.
        gameOverPanel.SetActive(false);

        // Set up while inactive, so that Awake and OnEnable run with the fields in place.
        GameObject game = Prefab("GameController");
        controller = game.AddComponent<GameController>();
        controller.enemyTarget = enemyTarget;
        controller.demonPrefab = demon;
        controller.shamanPrefab = shamanScript;
        controller.directionContainerPrefab = containerScript;
        controller.demons = Sprites("Demon");
        controller.startPanel = startPanel;
        controller.gameOverPanel = gameOverPanel;
        game.SetActive(true);
    }

    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>
    /// Two frames per set, named by suffix: Sprites("Demon") gives Demon0 and Demon1.
    /// </summary>
    static Sprite[] Sprites(string name) => new[] { new Sprite { name = name + "0" }, new Sprite { name = name + "1" } };

    static void Main()
    {
        // The builder must be registered first; LoadScene clears every existing object, then runs
        // Build.
        SceneManager.Register("Game", Build);
        SceneManager.LoadScene("Game");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // The word is parsed as a GameType and passed as its number, and only while the start
            // panel shows, so typing single again during a game just prints a message.
            if (line == "single" || line == "two")
            {
                if (startPanel.activeSelf)
                {
                    controller.StartGame((int)Enum.Parse<GameType>(line));
                }
                else
                {
                    Console.WriteLine("StartPanel is not shown");
                }
            }
            else if (line == "restart")
            {
                if (gameOverPanel.activeSelf)
                {
                    controller.Restart();
                }
                else
                {
                    Console.WriteLine("GameOverPanel is not shown");
                }
            }
            else if (line.StartsWith("wait ") && int.TryParse(line.Substring(5), out int frames))
            {
                for (int i = 0; i < frames; i++)
                {
                    Engine.RunFrame();
                }
            }
            else if (line == "look")
            {
                // Only active roots are printed, so the inactive prefabs and the hidden game over
                // panel stay out of the listing.
                foreach (GameObject root in Engine.sceneObjects.Where(body => body.transform.parent == null && body.activeSelf))
                {
                    Look(root.transform, "");
                }
            }
            else
            {
                // Words are split by whether they name a KeyCode, case-sensitively: "UpArrow W
                // foo" prints No such key: foo and runs one frame with UpArrow and W pressed, and
                // an empty line runs one frame with no keys.
                var keys = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToLookup(word => Enum.IsDefined(typeof(KeyCode), word));
                foreach (string word in keys[false])
                {
                    Console.WriteLine("No such key: " + word);
                }
                Engine.RunFrame(keys[true].Select(Enum.Parse<KeyCode>).ToArray());
            }
        }
    }

    /// <summary>
    /// Prints an active object with its position and its rotation about z, then its active
    /// children indented under it.
    /// </summary>
    static void Look(Transform node, string indent)
    {
        Vector3 at = node.position;
        // Each level of depth adds two spaces of indent; the rotation is printed unrounded.
        Console.WriteLine($"{indent}{node.gameObject.name} ({Round(at.x)}, {Round(at.y)}, {Round(at.z)}) rot {node.rotation.eulerAngles.z}");
        for (int i = 0; i < node.childCount; i++)
        {
            if (node.GetChild(i).gameObject.activeSelf)
            {
                Look(node.GetChild(i), indent + "  ");
            }
        }
    }

    /// <summary>
    /// Adding 0 turns a negative zero into a positive one, so -0.004 prints as 0 and not -0.
    /// </summary>
    static double Round(float value) => Math.Round(value, 2) + 0;
}
