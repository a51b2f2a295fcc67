/*
 * Holds the single sound-effects source through Singleton and caches its required AudioSource
 * after the base Awake's duplicate check.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class SoundPlayer : Singleton<SoundPlayer>
{
    public AudioSource AudioSource;

    public override void Awake() {
        base.Awake();
        AudioSource = GetComponent<AudioSource>();
    }
}
