/*
 * Controls the player character, which stays kinematic until the first Fire1 or Space press. That
 * press turns on physics and raises the "Ready" event. Each press made while the game is not
 * paused and the bird is alive cancels the current motion and applies jumpForce. Hitting an object
 * tagged Obstacle or Ground calls Die. Die blocks further input, resets game speed, raises "Die",
 * freezes the body and fires the animator's Die trigger. Entering a trigger named Checkpoint
 * scores a point, but only while scrolling runs.
 */
using UnityEngine;

public class Bird : MonoBehaviour {
    public Vector2 jumpForce = new Vector2(0, 30);
    public AudioClip soundJump;
    public AudioClip soundExplosion;
    public AudioClip soundCheckpoint;

    private Rigidbody2D _rigidBody2D;
    private Animator _animator;
    private bool _died;
    private bool _ready;

    void Awake () {
        _rigidBody2D = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _ready = false;
        _died = false;
    }

    void Start () {
        _rigidBody2D.isKinematic = true;
    }

    void Update () {
        if (!Game.Instance.Paused && !_died) {
            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Space)) {
                if (!_ready) {
                    _ready = true;
                    _rigidBody2D.isKinematic = false;
                    EventManager.TriggerEvent("Ready");
                }
                // Zeroing velocity first makes every jump the same height, whether the bird was
                // falling fast or still rising.
                _rigidBody2D.velocity = Vector2.zero;
                _rigidBody2D.AddForce(jumpForce);

                Singleton<SoundPlayer>.Get.AudioSource.PlayOneShot(soundJump);
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Obstacle" || collision.gameObject.tag == "Ground") {
            Die();
        }
    }

    public void OnTriggerEnter2D(Collider2D collider) {
        // The ScrollingPaused check stops checkpoints from scoring while scrolling is halted.
        if( collider.name == "Checkpoint" && !Game.Instance.ScrollingPaused ) {
            Singleton<SoundPlayer>.Get.AudioSource.PlayOneShot(soundCheckpoint);
            Game.Instance.IncrementScore();
        }
    }

    void Die() {
        // Setting _died first makes Update ignore any later input.
        _died = true;
        Game.Instance.ResetSpeed();
        EventManager.TriggerEvent("Die");
        _rigidBody2D.isKinematic = true;
        _animator.SetTrigger("Die");

        Singleton<SoundPlayer>.Get.AudioSource.PlayOneShot(soundExplosion);
    }

    /// <summary>
    /// Swaps the stage panel for the game-over panel, then removes the bird object.
    /// </summary>
    void Destroy() {
        Game.Instance.panelStage.SetActive(false);
        Game.Instance.panelGameOver.SetActive(true);
        Destroy(this.gameObject);
    }
}
