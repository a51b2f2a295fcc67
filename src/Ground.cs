/*
 * Slides the object left from its start position and wraps every offset units, so a repeating
 * ground appears to loop. It holds still while scrolling is paused.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    private Vector3 _startPosition;

    public float scrollSpeed = -1f;
    public float offset = 1;

    private void Start() {
        _startPosition = transform.position;
    }

    void Update() {
        if (Game.Instance.ScrollingPaused) {
            return;
        }

        // Mathf.Repeat keeps x in [0, offset). For example, scrollSpeed -1, offset 1 and time 2.3
        // give -2.3, which wraps to 0.7.
        float x = Mathf.Repeat(Time.time * scrollSpeed, offset);
        transform.position = _startPosition + (Vector3.right * x);
    }
}
