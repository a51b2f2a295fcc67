/*
 * Generic base that keeps one instance of T: the first object to Awake registers itself and any
 * later one destroys its GameObject.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
    private static T _instance;
    public bool indestructible = false;

    public static T Get {
        get {
            if (_instance == null) {
                // Get finds an existing object when it is accessed before any Awake has registered
                // one.
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public virtual void Awake() {
        if (_instance == null) {
            _instance = this as T;
            if (indestructible) {
                // Surviving scene loads means a reload's new copy finds _instance set and destroys
                // itself.
                DontDestroyOnLoad(this);
            }
        } else {
            Destroy(this.gameObject);
        }
    }
}
