/*
 * Fades a sprite out and destroys its object once destroyAfter seconds have run down; the
 * countdown is copied in Start, so changes to destroyAfter made before Start apply.
 */
using UnityEngine;

public class DestroyTemporally : MonoBehaviour {
    public float destroyAfter = 1.2f;
    public bool fadeOut = true;
    private float destroyCountdown;

    private void Start() {
        destroyCountdown = destroyAfter;
    }

    void Update() {
        if (fadeOut) {
            // Alpha is the fraction of time left, e.g. 0.6 of 1.2 seconds remaining gives 0.5, so
            // the sprite reaches full transparency as the object is destroyed.
            GetComponent<SpriteRenderer>().color = new Color(GetComponent<SpriteRenderer>().color.r, GetComponent<SpriteRenderer>().color.g, GetComponent<SpriteRenderer>().color.b, destroyCountdown / destroyAfter);
        }
        destroyCountdown -= Time.deltaTime;
        if (destroyCountdown <= 0) {
            Destroy(gameObject);
        }
    }
}
