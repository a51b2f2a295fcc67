/*
 * Runs the in-game display: score text, pause button and ready/tap prompts. It listens for "Ready"
 * on enable. When "Ready" fires, it switches to listening for "Die", removes the prompts, and
 * later hides the pause button on death.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelStage : MonoBehaviour
{
    public Button buttonPause;
    public Text score;
    public GameObject ready;
    public GameObject tap;
    public Image darkLayer;

    private float _timescale;

    public void OnEnable() {
        EventManager.StartListening("Ready", OnReady);
    }

    public void OnDisable() {
        EventManager.StopListening("Die", OnDie);
    }

    public void UpdateScore(int score) {
        this.score.text = score.ToString();
    }

    public void TogglePause() {
        Game.Instance.Paused = !Game.Instance.Paused;
        if (Game.Instance.Paused) {
            // The current timeScale is saved before freezing so that unpausing restores it rather
            // than forcing 1.
            _timescale = Time.timeScale;
            Time.timeScale = 0;
            darkLayer.enabled = true;
        } else {
            Time.timeScale = _timescale;
            darkLayer.enabled = false;
        }
    }

    public void OnReady() {
        EventManager.StopListening("Ready", OnReady);
        EventManager.StartListening("Die", OnDie);
        Destroy(ready);
        Destroy(tap);
    }

    public void OnDie() {
        buttonPause.gameObject.SetActive(false);
    }
}
