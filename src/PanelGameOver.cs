/*
 * On enabling, resets the game-over display and plays the game-over sound. After a 2-second delay,
 * it counts the shown score up to Game.Instance.Score by one per call. When the count reaches the
 * score, it stops and awards a gold or silver medal by threshold. A new best is stored in
 * PlayerPrefs under "BestScore", and the OK button appears, which reloads the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelGameOver : MonoBehaviour {
    public Button buttonOK;
    public Text score;
    public Text bestScore;
    public Image medalSilver;
    public Image medalGold;
    public AudioClip soundGameover;

    public int scoreSilver = 20;
    public int scoreGold = 40;
    private int _counter;

    public void OnEnable () {
        buttonOK.gameObject.SetActive(false);
        _counter = 0;
        score.text = "0";
        bestScore.text = Game.Instance.BestScore.ToString();
        medalSilver.enabled = false;
        medalGold.enabled = false;
        Singleton<SoundPlayer>.Get.AudioSource.PlayOneShot(soundGameover);
        StartScoreCounter();
    }

    public void OnDisable () {
    }

    public void OnClickOK() {
        buttonOK.gameObject.SetActive(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void StartScoreCounter() {
        // The interval shrinks with the score, so the count takes about one second in total. A
        // score of 20 ticks every 0.05 s. A score of 0 keeps 1 s, and the first call ends at once
        // because 0 equals 0.
        float counterSpeed = 1f;
        if (Game.Instance.Score > 0) {
            counterSpeed = 1f / Game.Instance.Score;
        }

        InvokeRepeating("IncrementCounter", 2f, counterSpeed);
    }

    public void IncrementCounter() {
        if (_counter < Game.Instance.Score) {
            _counter++;
        }
        score.text = _counter.ToString();

        if (_counter == Game.Instance.Score) {
            CancelInvoke("IncrementCounter");

            // Gold is checked first so it wins. A count of 30 passes the silver threshold of 20
            // but not gold's 40, so only silver shows.
            if (_counter >= scoreGold) {
                medalGold.enabled = true;
            } else if (_counter >= scoreSilver) {
                medalSilver.enabled = true;
            }

            if (_counter > Game.Instance.BestScore) {
                bestScore.text = _counter.ToString();
                PlayerPrefs.SetInt("BestScore", _counter);
            }

            buttonOK.gameObject.SetActive(true);
        }
    }
}
