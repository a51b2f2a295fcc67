// The start: Unity's part. It builds the scene, plays typed commands and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// These hold the controls that BuildScene makes. They are set again on each scene load, so
    /// Command and Screen reach the current scene's copies.
    /// </summary>
    static Button _go, _pause, _ok;
    static Toggle _sound;
    static PanelStage _stage;
    static PanelGameOver _over;

    public static void Main()
    {
        Load();
        Console.WriteLine(Screen());
        // Runs until input ends or Application.Quit is called. It prints the screen after each
        // line, even a line that ran no frame.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;) {
            Command(line.Trim());
            Console.WriteLine(Screen());
        }
    }

    public static void Load()
    {
        // Makes float.Parse in wait and the 0.00 formats in Screen use a dot, whatever the
        // machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.scenes["Main"] = BuildScene;
        SceneManager.LoadScene("Main");
        // One frame, so each behaviour on an active object gets Start and a first Update before
        // the first command or screen.
        Engine.Frame();
    }

    // Each command presses for one frame; wait S runs S seconds of frames.
    public static void Command(string line)
    {
        var words = line.Split(' ');
        // Only the first word picks the action. A line that matches nothing, an empty line
        // included, returns before any frame runs.
        switch (words[0]) {
            case "go": _go.Click(); break;
            case "sound": _sound.Click(); break;
            case "pause": _pause.Click(); break;
            case "ok": _ok.Click(); break;
            // Input.pressed is cleared at the end of each frame, so a tap or key is down only
            // during the frame run below.
            case "tap": Input.pressed.Add("Fire1"); break;
            case "space": Input.pressed.Add("Space"); break;
            case "esc": Input.pressed.Add("Escape"); break;
            case "ctrl+home": Input.pressed.UnionWith(["LeftControl", "Home"]); break;
            case "ctrl+pageup": Input.pressed.UnionWith(["LeftControl", "PageUp"]); break;
            case "wait":
                // Together with the frame below, this runs S×60 frames. For wait 1, i goes from 60
                // down to 2, which is 59 frames plus the final one. The count is truncated, so a
                // wait under 1/60 s still runs one frame, and wait with no number throws.
                for (int i = (int)(float.Parse(words[1]) * 60); i > 1; i--) Engine.Frame();
                break;
            default: return;
        }
        Engine.Frame();
    }

    public static string Screen()
    {
        var game = Game.Instance;
        var bird = Object.FindObjectOfType<Bird>();
        var music = Singleton<MusicPlayer>.Get.AudioSource;
        // The panel is chosen in order: title if it is active, else stage, else game over. ready
        // != null relies on a destroyed object equalling null, so "ready" disappears once that
        // object is destroyed. The bird shows "-" while no active bird exists.
        return (game.panelTitle.activeSelf ? "title: sound " + (_sound.isOn ? "on" : "off")
            : game.panelStage.activeSelf ? "stage: score " + _stage.score.text + On(_stage.ready != null, "ready")
                + On(_stage.buttonPause.gameObject.activeSelf, "[pause]") + On(_stage.darkLayer.enabled, "dark")
            : "game over: score " + _over.score.text + " best " + _over.bestScore.text + On(_over.medalSilver.enabled, "silver")
                + On(_over.medalGold.enabled, "gold") + On(_over.buttonOK.gameObject.activeSelf, "[OK]"))
            + " | bird " + (bird == null ? "-" : $"{bird.transform.position.y:0.00}") + " | pipes x/gap"
            + string.Concat(Object.FindObjectsOfType<Obstacle>().Select(p => $" {p.transform.position.x:0.00}/{p.transform.position.y:0.00}"))
            + $" | ground {Object.FindObjectOfType<Ground>().transform.position.x:0.00} | speed {Time.timeScale:0.0}"
            + $" pitch {music.pitch:0.00}" + On(music.mute, "muted") + " | day " + game.dayCycle.lastTrigger;
    }

    static string On(bool shown, string text) => shown ? " " + text : "";

    /// <summary>
    /// Returns a new component on a new object, named after T unless a name is given, parented and
    /// placed at world height y. Nothing runs until LoadScene spawns the roots that BuildScene
    /// returns.
    /// </summary>
    static T Make<T>(Component parent = null, float y = 0, string name = null) where T : Component, new()
    {
        var obj = new GameObject(name ?? typeof(T).Name);
        obj.transform.SetParent(parent?.transform);
        obj.transform.position = new(0, y);
        return obj.AddComponent<T>();
    }

    // The scene as the editor holds it; no art, and sound clips by name.
    static GameObject[] BuildScene()
    {
        var music = Make<AudioSource>();
        music.gameObject.AddComponent<MusicPlayer>().indestructible = true;
        var sound = Make<AudioSource>();
        sound.gameObject.AddComponent<SoundPlayer>();

        var title = Make<PanelTitle>();
        _go = Make<Button>(title);
        _go.onClick = title.OnClickGO;
        title.toggleMute = _sound = Make<Toggle>(title);
        _sound.onValueChanged = title.OnMute;

        var stage = _stage = Make<PanelStage>();
        stage.score = Make<Text>(stage);
        stage.buttonPause = _pause = Make<Button>(stage);
        _pause.onClick = stage.TogglePause;
        stage.ready = Make<Image>(stage).gameObject;
        stage.tap = Make<Image>(stage).gameObject;
        stage.darkLayer = Make<Image>(stage);
        stage.darkLayer.enabled = false;
        // Stage and game over start inactive. Spawning gives them no Awake or OnEnable, and their
        // buttons ignore clicks until they are shown.
        stage.gameObject.SetActive(false);

        var over = _over = Make<PanelGameOver>();
        over.score = Make<Text>(over);
        over.bestScore = Make<Text>(over);
        over.medalSilver = Make<Image>(over);
        over.medalGold = Make<Image>(over);
        over.soundGameover = new() { name = "gameover" };
        over.buttonOK = _ok = Make<Button>(over);
        _ok.onClick = over.OnClickOK;
        over.gameObject.SetActive(false);

        var ground = Make<BoxCollider2D>(null, -2.5f);
        ground.size = new(20, 1);
        ground.gameObject.tag = "Ground";
        ground.gameObject.AddComponent<Ground>();

        // Prefabs, which run nothing until Game instantiates them.
        var bird = Make<Bird>();
        bird.soundJump = new() { name = "jump" };
        bird.soundExplosion = new() { name = "explosion" };
        bird.soundCheckpoint = new() { name = "checkpoint" };
        // AddForce divides by mass, so at 0.25 each push changes the velocity four times as much
        // as for mass 1.
        bird.gameObject.AddComponent<Rigidbody2D>().mass = 0.25f;
        // Setting the Die trigger makes Destroy be sent to the bird's behaviours 1 s later.
        bird.gameObject.AddComponent<Animator>().clipEvents["Die"] = (1, "Destroy");
        bird.gameObject.AddComponent<BoxCollider2D>().size = new(0.3f, 0.3f);

        // A gap of 1.2 between the pipes, with the checkpoint in it.
        var pipes = Make<Obstacle>();
        // Kinematic, so the pipes get no gravity. An overlap of a pipe with the ground raises no
        // message, since neither side is dynamic.
        pipes.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        foreach (var y in new[] { 5.6f, -5.6f }) {
            // Each pipe is 10 high, so its inner edge lies at 5.6 − 5 = 0.6 from the group's
            // origin.
            var pipe = Make<BoxCollider2D>(pipes, y);
            pipe.size = new(0.3f, 10);
            pipe.gameObject.tag = "Obstacle";
        }
        var checkpoint = Make<BoxCollider2D>(pipes, 0, "Checkpoint");
        checkpoint.size = new(0.3f, 1.2f);
        checkpoint.isTrigger = true;

        var game = Make<Game>();
        game.birdPrefab = bird.gameObject;
        game.pipesPrefab = pipes.gameObject;
        game.panelTitle = title.gameObject;
        game.panelStage = stage.gameObject;
        game.panelGameOver = over.gameObject;
        game.dayCycle = Make<Animator>();
        // Only these roots are spawned, in this order, which sets the order of their Awake and
        // Update calls. The bird and pipes stay unspawned.
        return new Component[] { music, sound, game, game.dayCycle, title, stage, over, ground }.Select(c => c.gameObject).ToArray();
    }
}
