using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the part of the scene files, which are not written here: builds the objects of the
/// MainMenu, Tutorial and Stage scenes, sets their fields, and lists the buttons on them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The size of a tile and of a worm segment.
    /// </summary>
    public const float Cell = 0.41f;

    /// <summary>
    /// Each button by the name of the method it calls, on the panel that shows it (null: always shown).
    /// </summary>
    public static readonly List<(string name, MonoBehaviour script, GameObject panel)> buttons = new List<(string, MonoBehaviour, GameObject)>();

    /// <summary>
    /// The scene's panels and slides, for the screen to show which are visible.
    /// </summary>
    public static readonly List<GameObject> panels = new List<GameObject>();

    public static void Register()
    {
        SceneManager.scenes["MainMenu"] = MainMenuScene;
        SceneManager.scenes["Tutorial"] = TutorialScene;
        SceneManager.scenes["Stage"] = StageScene;
    }

    private static void MainMenuScene()
    {
        BeginScene();
        GameObject music = Make("Music");
        music.AddComponent<AudioSource>().clip = new AudioClip("Music");
        music.AddComponent<AudioManager>();
        MainMenu menu = Make("Menu").AddComponent<MainMenu>();
        menu.slides = new GameObject[0];
        menu.Credits = Panel("Credits", false);
        Buttons(menu, null, "GoToTutorial", "GoToStage", "OpenCredits", "Exit");
        Buttons(menu, menu.Credits, "CloseCredits");
    }

    /// <summary>
    /// slides[0] lies on top; the one shown is the first visible.
    /// </summary>
    private static void TutorialScene()
    {
        BeginScene();
        MainMenu menu = Make("Menu").AddComponent<MainMenu>();
        menu.slides = new[] { Panel("Slide1", true), Panel("Slide2", true), Panel("Slide3", true) };
        Buttons(menu, null, "NextSlide", "GoToStage");
    }

    private static void StageScene()
    {
        Transform camera = BeginScene();

        // Prefabs are kept under an inactive object, so only their copies take part in play.
        Transform prefabs = Make("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        Vector3 tileArt = new Vector3(Cell, Cell, 0.1f), tileBox = new Vector3(Cell, Cell, 1.5f);
        Vector3 tileCenter = new Vector3(0, 0.287f, 0), part = new Vector3(Cell, Cell, Cell);
        GameObject tileDark = Prefab("TileDark", prefabs, "Wall", tileArt, tileBox, tileCenter);
        GameObject tileLight = Prefab("TileLight", prefabs, "Wall", tileArt, tileBox, tileCenter);
        GameObject food = Prefab("Food", prefabs, "Untagged", tileArt, tileBox, tileCenter);
        food.GetComponent<Collider>().isTrigger = true;
        food.AddComponent<Food>().soundToPlay = new AudioClip("Eat");
        GameObject bodyPart = Prefab("BodyPart", prefabs, "Body", part, part, Vector3.zero);
        bodyPart.AddComponent<BodyPart>();

        GameObject playerObject = Make("Player");
        playerObject.AddComponent<Rigidbody>();
        playerObject.AddComponent<AudioSource>();
        Player player = playerObject.AddComponent<Player>();
        GameObject head = Box("Head", playerObject.transform, part, Vector3.zero);
        head.AddComponent<Head>();

        GameObject cutout = Make("Cutout", null, new Vector3(-2.46f, -0.287f, 10));
        GridGenerator grid = cutout.AddComponent<GridGenerator>();
        LevelManager level = cutout.AddComponent<LevelManager>();

        // The water lies below the ledge: one step down from the bottom row falls in.
        GameObject water = Box("Water", null, new Vector3(100, 3, 100), new Vector3(0, -2, 0));
        water.GetComponent<Collider>().isTrigger = true;
        water.AddComponent<FailTrigger>().levelManager = level;

        UIManager ui = Make("UI").AddComponent<UIManager>();

        player.head = head;
        player.bodyPartPrefab = bodyPart;
        player.player = playerObject;
        player.cameraTransform = camera;
        player.targetObject = playerObject.transform;
        player.hurtSound = new AudioClip("Hurt");
        player.uiManager = ui;
        player.levelManager = level;
        // One cell: the default of 1 reaches two cells and would block a step into a free hole cell.
        player.see = Cell;

        grid.tileDarkPrefab = tileDark;
        grid.tileLightPrefab = tileLight;
        grid.food = food;
        grid.gridParent = cutout.transform;

        level.gridGenerator = grid;
        level.player = player;
        level.uiManager = ui;
        level.cutout = cutout;

        ui.player = player;
        ui.lengthScore = Make("Length").AddComponent<TMP_Text>();
        ui.livesCounter = Make("Lives").AddComponent<TMP_Text>();
        ui.gameOverLayover = Panel("GameOver", false);
        ui.pauseLayover = Panel("Pause", false);
        Buttons(ui, ui.pauseLayover, "Unpause", "ExitToMenu");
        Buttons(ui, ui.gameOverLayover, "PlayAgain", "ExitToMenu");
    }

    /// <summary>
    /// Every scene starts with its camera; the last scene's buttons and panels are gone.
    /// </summary>
    private static Transform BeginScene()
    {
        buttons.Clear();
        panels.Clear();
        GameObject camera = Make("Camera", null, new Vector3(0, 1, -10));
        camera.AddComponent<Camera>();
        camera.AddComponent<AspectRatioLocker>();
        return camera.transform;
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var made = new GameObject(name);
        made.transform.parent = parent;
        made.transform.localPosition = position;
        return made;
    }

    private static GameObject Panel(string name, bool visible)
    {
        GameObject panel = Make(name);
        panel.SetActive(visible);
        panels.Add(panel);
        return panel;
    }

    private static GameObject Box(string name, Transform parent, Vector3 size, Vector3 center)
    {
        GameObject made = Make(name, parent);
        Collider box = made.AddComponent<Collider>();
        box.size = size;
        box.center = center;
        return made;
    }

    private static GameObject Prefab(string name, Transform parent, string tag, Vector3 art, Vector3 size, Vector3 center)
    {
        GameObject prefab = Box(name, parent, size, center);
        prefab.tag = tag;
        prefab.AddComponent<Renderer>().bounds = new Bounds(art);
        return prefab;
    }

    private static void Buttons(MonoBehaviour script, GameObject panel, params string[] names)
    {
        foreach (string name in names) buttons.Add((name, script, panel));
    }
}
