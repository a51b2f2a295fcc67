/*
 * Moves an obstacle at pipeVelocity from spawn and halts it while scrolling is paused. It destroys
 * the obstacle once its x drops below -2.
 */
using UnityEngine;

public class Obstacle: MonoBehaviour
{
    public Vector2 pipeVelocity = new Vector2(-1, 0);

    void Start() {
        GetComponent<Rigidbody2D>().velocity = pipeVelocity;
    }

    void Update() {
        if (Game.Instance.ScrollingPaused) {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            return;
        }

        if (transform.position.x < -2) {
            Destroy(this.gameObject);
        }
    }
}
