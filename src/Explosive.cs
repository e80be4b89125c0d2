/*
 * Gives an object a delayed detonation: Explode arms it, Update counts down, then ExecuteExplode
 * spawns explosionPrefab, hands it these settings and the GameManager, triggers it and destroys
 * this object.
 */
using UnityEngine;

public class Explosive : MonoBehaviour {
	[HideInInspector]
	public GameManager	gameManager;

    public GameObject	debrisPrefab;
	public GameObject	explosionPrefab;

	public float range = 10f;
	public int	debrisCount = 7;

    float	timeToDetonation;
    bool	armed;

	/// <summary>
	/// Removes the AudioSource together with the object.
	/// </summary>
	void OnDestroy() {
		Destroy(gameObject.GetComponent<AudioSource>());
    }

    void Update() {
        if (armed) {
            timeToDetonation -= Time.deltaTime;
            if (timeToDetonation <= 0) {
                ExecuteExplode();
            }
        }
    }

    /// <summary>
    /// Only the first call while unarmed takes effect; a rangeOverride of 0 keeps the own range,
    /// and removing all colliders at arming stops the object from colliding while it waits.
    /// </summary>
    public void Explode(float timeToDetonation = 0, float rangeOverride = 0) {
        if (!armed) {
            this.timeToDetonation = timeToDetonation;
            if (rangeOverride != 0) {
                range = rangeOverride;
            }
            Collider2D[] cs = GetComponents<Collider2D>();
            foreach (Collider2D c in cs) {
                Destroy(c);
            }
            armed = true;
        }
    }

    void ExecuteExplode() {
		GameObject	explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
		// The explosion inherits this object's velocity, which Explode adds to each debris piece.
		explosion.GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity;
		explosion.GetComponent<Explode>().gameManager = gameManager;
		explosion.GetComponent<Explode>().debrisPrefab = debrisPrefab;
		explosion.GetComponent<Explode>().debrisCount = debrisCount;
		explosion.GetComponent<Explode>().range = range;
		explosion.GetComponent<Explode>().ExecuteExplosion();
        Destroy(gameObject);
    }
}
