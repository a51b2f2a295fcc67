/*
 * Drives the game through Host commands and checks the screen text, the sound lines written to the
 * console, and the best score in PlayerPrefs. The constructor gives each test a fresh prefs file
 * and a reloaded scene. Engine statics, and any object kept across loads, carry over between
 * tests. FlyTo plays by a fixed rule until it reaches a given score.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// Console output goes here, so each "sound: name" line can be asserted.
    /// </summary>
    readonly StringWriter _sounds = new();
    Game game => Game.Instance;
    Bird bird => Object.FindObjectOfType<Bird>();
    AudioSource music => Singleton<MusicPlayer>.Get.AudioSource;

    public GameTests()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Console.SetOut(_sounds);
        // Resets a speed change and a music mute that an earlier test may have left behind.
        if (game != null) {
            game.ResetSpeed();
            music.mute = false;
        }
        Host.Load();
    }

    static void Play(params string[] commands) => Array.ForEach(commands, Host.Command);

    static void Shows(string part) => Assert.Contains(part, Host.Screen());

    // Taps whenever the bird is below the next gap.
    void FlyTo(int score)
    {
        for (int frame = 0; game.Score < score; frame++) {
            // Fails if the points take more than 120 frames each on average, which is 2 s at speed
            // 1.
            Assert.True(frame < 120 * score);
            // Picks the nearest pipe still right of −0.3. With no pipes, MinBy throws, so a tap
            // must have started them first.
            var next = Object.FindObjectsOfType<Obstacle>().Select(p => p.transform.position).Where(p => p.x > -0.3f).MinBy(p => p.x);
            // Taps when the bird is more than 0.15 below the gap's centre; otherwise one frame
            // passes. A tap also runs one frame.
            if (bird.transform.position.y < next.y - 0.15f) Play("tap"); else Engine.Frame();
        }
    }

    [Fact]
    public void TitleSoundToggleMutesMusicAndEffects()
    {
        Shows("title: sound on");
        Play("sound");
        Assert.True(music.mute && Singleton<SoundPlayer>.Get.AudioSource.mute);
        Play("sound");
        Assert.False(music.mute || Singleton<SoundPlayer>.Get.AudioSource.mute);
    }

    [Fact]
    public void GoShowsTheStageAndARestingBird()
    {
        Play("go", "wait 1");
        Shows("stage: score 0 ready [pause] | bird 0.00 | pipes x/gap |");
    }

    [Fact]
    public void TapsLiftTheBirdAlikeAndStartPipes()
    {
        Play("go", "tap");
        var lift = bird.GetComponent<Rigidbody2D>().velocity;
        Shows("stage: score 0 [pause] | bird 0.04 | pipes x/gap 2.00/");
        Assert.Contains("sound: jump", _sounds.ToString());
        Play("wait 0.4", "space");
        // A second tap must give the same velocity as the first, so the lift is set, not added.
        Assert.Equal(lift, bird.GetComponent<Rigidbody2D>().velocity);
        FlyTo(1);
        var pipes = Object.FindObjectsOfType<Obstacle>().Select(p => p.transform.position).ToList();
        // Consecutive pipes must be 1.6 apart to one decimal place, with gap centres inside ±0.99.
        Assert.Equal(1.6f, pipes[1].x - pipes[0].x, 1);
        Assert.All(pipes, p => Assert.InRange(p.y, -0.99f, 0.99f));
    }

    [Fact]
    public void GapsScoreAndTurnTheDay()
    {
        Play("go", "tap");
        FlyTo(1);
        Shows("stage: score 1");
        Assert.Contains("sound: checkpoint", _sounds.ToString());
        FlyTo(5);
        // The day turns at score 5 and again at 10, where speed and pitch must also have risen by
        // 0.1 and 0.01.
        Shows("speed 1.0 pitch 1.00 | day Nightfall");
        FlyTo(10);
        Shows("speed 1.1 pitch 1.01 | day Sunrise");
    }

    [Fact]
    public void CtrlPageUpStepsTheSpeedUntilDeath()
    {
        Play("go", "tap", "ctrl+pageup");
        Shows("speed 1.1 pitch 1.01");
        // After 2 s without a tap the bird dies, and speed and pitch must be back at 1.
        Play("wait 2");
        Shows("speed 1.0 pitch 1.00");
    }

    [Fact]
    public void TheGroundKillsTheBirdAndLeavesNothingToScore()
    {
        Play("go", "tap", "wait 1");
        Shows("stage: score 0 | bird");
        // After a second without a tap the bird has fallen to the ground. The checkpoint and tap
        // that follow reach a dead bird and must add neither score nor sound.
        bird.OnTriggerEnter2D(Object.FindObjectsOfType<BoxCollider2D>().First(c => c.name == "Checkpoint"));
        Play("tap", "wait 1");
        Assert.Equal(0, game.Score);
        Assert.Equal("sound: jump\nsound: explosion\nsound: gameover\n", _sounds.ToString());
        Shows("game over: score 0 best 0 | bird - |");
    }

    [Fact]
    public void GameOverCountsUpAfterTwoSecondsAndSavesTheBest()
    {
        Play("go", "tap");
        FlyTo(2);
        while (!game.panelGameOver.activeSelf) Engine.Frame();
        Play("wait 1.9");
        Shows("game over: score 0 best 0 |");
        Play("wait 1.1");
        Shows("game over: score 2 best 2 [OK]");
        Assert.Equal(2, PlayerPrefs.GetInt("BestScore"));
    }

    [Theory]
    [InlineData(40, 0, "score 40 best 40 gold [OK]")]
    [InlineData(20, 50, "score 20 best 50 silver [OK]")]
    public void MedalsAndTheBestFollowTheScore(int score, int best, string screen)
    {
        PlayerPrefs.SetInt("BestScore", best);
        Host.Load();
        Play("go", "tap");
        // Adds points without flying; 6 s covers the death and the count-up. Score 40 with best 0
        // expects gold and best 40; score 20 with best 50 expects silver and best 50.
        for (int i = 0; i < score; i++) game.IncrementScore();
        Play("wait 6");
        Shows(screen);
        Assert.Equal(Math.Max(score, best), PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void OkReplaysOnTheTitleKeepingTheMusicAndItsMute()
    {
        var player = Singleton<MusicPlayer>.Get;
        // Mutes on the title, dies and presses OK; the same MusicPlayer must remain, still muted.
        Play("sound", "go", "tap", "wait 5", "ok");
        Shows("title: sound off");
        Assert.Same(player, Object.FindObjectsOfType<MusicPlayer>().Single());
        Assert.True(music.mute);
    }

    [Fact]
    public void PauseFreezesAndResumesAtItsSpeed()
    {
        Play("go", "tap", "ctrl+pageup", "pause");
        var screen = Host.Screen();
        // While paused, a tap and a second of frames must leave the screen unchanged and play no
        // second jump.
        Play("tap", "wait 1");
        Assert.Equal(screen, Host.Screen());
        Assert.Contains("stage: score 0 [pause] dark", screen);
        Assert.Equal("sound: jump\n", _sounds.ToString());
        Play("pause");
        Shows("stage: score 0 [pause] |");
        Shows("speed 1.1");
    }

    [Fact]
    public void CtrlHomeErasesTheBestAndEscQuits()
    {
        PlayerPrefs.SetInt("BestScore", 5);
        Host.Load();
        Play("ctrl+home", "esc");
        Assert.Equal(0, game.BestScore);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void GroundLoopsAndPipesScrollAwayUntilDeath()
    {
        var ground = Object.FindObjectOfType<Ground>().transform;
        var x = ground.position.x;
        Play("go", "tap");
        var first = Object.FindObjectOfType<Obstacle>();
        FlyTo(3);
        Assert.True(first == null);
        Assert.InRange(ground.position.x, 0, 1);
        Assert.NotEqual(x, ground.position.x);
        Play("wait 2");
        // Parts 2 and 3 are the pipes, and the ground with speed and pitch; after death they must
        // stay the same.
        var world = Host.Screen().Split('|')[2..4];
        Play("wait 1.7");
        Assert.Equal(world, Host.Screen().Split('|')[2..4]);
    }

    [Fact]
    public void TheBestScoreIsShownOnTheNextRun()
    {
        Play("go", "tap");
        FlyTo(1);
        Play("wait 6");
        Host.Load();
        Play("go", "tap", "wait 5");
        Shows("game over: score 0 best 1 [OK]");
    }
}
