/*
 * Runs one round of a pipe-dodging game. Start sets up the panels, the stored best score and a
 * "Die" listener. StartGame shows the stage and spawns the bird. The bird's "Ready" event then
 * starts pipe spawning, and "Die" stops it. Each point may advance the day cycle and raise the
 * game speed through Time.timeScale.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public static Game Instance;
    public int BestScore { get; private set; }
    public int Score { get; private set; }

    [HideInInspector] public bool Paused;
    [HideInInspector] public bool ScrollingPaused;

    public GameObject pipesPrefab;
    public GameObject birdPrefab;
    public GameObject panelTitle;
    public GameObject panelStage;
    public GameObject panelGameOver;
    public Animator dayCycle;
    public int dayCycleLength = 10;

    void Start()
    {
        Instance = this;
        Paused = false;
        ScrollingPaused = false;

        InitAudio();
        InitPanels();
        InitScore();
        InitEventListeners();
    }

    private void InitAudio()
    {
		// Sound effects take the music's mute state, so one mute setting covers both.
		Singleton<SoundPlayer>.Get.AudioSource.mute = Singleton<MusicPlayer>.Get.AudioSource.mute;
    }

    private void InitPanels()
    {
        panelTitle.SetActive(true);
        panelStage.SetActive(false);
        panelGameOver.SetActive(false);
    }

    private void InitScore()
    {
        // GetInt returns 0 when no best score is saved yet.
        BestScore = PlayerPrefs.GetInt("BestScore");
        Score = 0;
        panelStage.GetComponent<PanelStage>().UpdateScore(Score);
    }

    private void InitEventListeners()
    {
        EventManager.StartListening("Die", OnDie);
    }

    public void StartGame()
    {
        panelTitle.SetActive(false);
        panelStage.SetActive(true);
        panelGameOver.SetActive(false);

        CreateBird();
    }

    private void CreateBird()
    {
        Instantiate(birdPrefab);

        // Subscribed per bird, and removed in OnReady, so each Ready starts spawning only once.
        EventManager.StartListening("Ready", OnReady);
    }
    
    private void CreateObstacle()
    {

        // Each pipe spawns 2 units right of the prefab's position, at a random height within
        // ±0.99.
        var instance = Instantiate(pipesPrefab);

        instance.transform.position += Vector3.right * 2f;
        instance.transform.position += Vector3.up * Random.Range(-0.99f, 0.99f);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Home))
        {
            // Reset best score
            PlayerPrefs.DeleteAll();
            // DeleteAll clears every saved key, not only BestScore, so this reads back 0.
            BestScore = PlayerPrefs.GetInt("BestScore");
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.PageUp))
        {
            // Increase speed
            IncreaseSpeed();
        }
    }

    public void IncrementScore()
    {
        Score += 1;

		panelStage.GetComponent<PanelStage>().UpdateScore(Score);

        // With dayCycleLength 10, scores 10 and 20 trigger Sunrise and a speed-up, while 5 and 15
        // trigger Nightfall. dayCycleLength must not be zero.
        if (Score % dayCycleLength == 0)
        {

            dayCycle.SetTrigger("Sunrise");
            IncreaseSpeed();
        }
        else if (Score % (dayCycleLength / 2) == 0)
        {
            dayCycle.SetTrigger("Nightfall");
        }
    }

    public void IncreaseSpeed()
    {
        // The speed gain adds up across calls, so three calls give a time scale of 1.3.
        Time.timeScale += 0.1f;
        Singleton<MusicPlayer>.Get.AudioSource.pitch += 0.01f;
    }

    public void ResetSpeed()
    {
        Time.timeScale = 1f;
        Singleton<MusicPlayer>.Get.AudioSource.pitch = 1f;
    }

    public void OnReady()
    {
        EventManager.StopListening("Ready", OnReady);

        // Starts right away and repeats every 1.6 seconds of scaled time, so speed-ups also
        // shorten the gap between pipes.
        InvokeRepeating("CreateObstacle", 0f, 1.6f);
    }

    public void OnDie()
    {
        // "Die" is only subscribed in Start, so a death is handled once per scene load.
        EventManager.StopListening("Die", OnDie);

        ScrollingPaused = true;
        CancelInvoke("CreateObstacle");
    }
}
