/*
 * On the title screen, GO starts the game and the mute toggle sets both the music and sound-effect
 * sources.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTitle : MonoBehaviour
{
    public Toggle toggleMute;

    public void Start() {
        // The toggle reads "on" when audio plays, so its value is the inverse of mute in both
        // directions.
        toggleMute.isOn = !Singleton<MusicPlayer>.Get.AudioSource.mute;
    }

    public void OnClickGO() {
        Game.Instance.StartGame();
    }

    public void OnMute(bool value) {
        Singleton<MusicPlayer>.Get.AudioSource.mute = !value;
        Singleton<SoundPlayer>.Get.AudioSource.mute = !value;
    }
}
