// The host's part: what Unity's scene files hold, built in code and registered by name.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string First = "LoadScene";

    // Prefabs live outside the scenes; their art is a blank placeholder
    static readonly List<GameObject> shapes = Enumerable.Range(0, 6).Select(i => Prefab(i.ToString())).ToList();
    /// <summary>
    /// Prefabs are made once, when the class is first used, and the same objects, along with the
    /// six shapes named 0 to 5, are handed to every new GameController.
    /// </summary>
    static readonly GameObject bg = Prefab("bg"), letter = Prefab("letter"), circle = Prefab("circle"),
        horSq = Prefab("horSq"), letterSearch = Prefab("letterSearch"), border = Prefab("border");

    /// <summary>
    /// Each prefab gets a SpriteRenderer whose sprite carries the prefab's name and a 100 by 100
    /// rect; Print's targets read these sprite names.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject go = Engine.Prefab(name);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name, rect = new Rect(0f, 0f, 100f, 100f) };
        return go;
    }

    /// <summary>
    /// StartScene gets only a camera; its play button is handled by Program's tap play.
    /// </summary>
    public static void Register()
    {
        Engine.scenes[First] = LoadScene;
        Engine.scenes["StartScene"] = MainCamera;
        Engine.scenes["GameScene"] = GameScene;
    }

    static void MainCamera()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
    }

    static void LoadScene()
    {
        // Each scene builds its own camera, which Camera.main finds among the active objects.
        MainCamera();
        new GameObject("LoadController").AddComponent<LoadController>();
        new GameObject("Ads").AddComponent<Ads>();
        AudioPlay audio = new GameObject("AudioPlay").AddComponent<AudioPlay>();
        // the clips, as Unity's serializer sets them
        foreach (string clip in new[] { "click", "touch", "found" })
            typeof(AudioPlay).GetField(clip + "Clip", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(audio, new AudioClip { name = clip });
        new GameObject("RewardAds").AddComponent<RewardAds>();
    }

    static void GameScene()
    {
        MainCamera();
        // AddComponent runs Awake at once, so Awake sees none of the fields assigned below.
        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.bgPrefab = bg;
        game.letterPrefab = letter;
        game.circlePrefab = circle;
        game.horSqPrefab = horSq;
        game.letterSearchPrefab = letterSearch;
        game.borderPrefab = border;
        game.shapePrefabLst = shapes;
        // Twelve slide images, each created inactive.
        game.slideShapeLst = Enumerable.Range(0, 12).Select(i => Image("SlideShape" + i).gameObject).ToList();
        game.txtSlide = Label("TxtSlide");
        game.txtTimer = Label("TxtTimer");
        game.txtSuccLevel = Label("TxtSuccLevel");
        game.canvasSuccess = Canvas("CanvasSuccess");
        game.canvasBonusTime = Canvas("CanvasBonusTime");
        game.canvasGameOver = Canvas("CanvasGameOver");
        game.canvasGuide = Canvas("CanvasGuide");
    }

    static Image Image(string name)
    {
        Image image = new GameObject(name).AddComponent<Image>();
        image.gameObject.SetActive(false);
        return image;
    }

    static Text Label(string name) => new GameObject(name).AddComponent<Text>();

    static GameObject Canvas(string name)
    {
        GameObject canvas = new GameObject(name);
        // Canvases start hidden, so a tap on one of their buttons is refused until the canvas is
        // shown.
        canvas.SetActive(false);
        return canvas;
    }
}
