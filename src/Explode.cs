/*
 * Carries out one explosion after Explosive has filled the hidden fields: plays a panned sound,
 * pushes and chain-arms Explosive enemies in range, sprays debris, then removes itself once the
 * sound has had time to play.
 */
using UnityEngine;

public class Explode : MonoBehaviour {
	[HideInInspector]
	public GameManager	gameManager;

	[HideInInspector]
	public GameObject	debrisPrefab;

	[HideInInspector]
	public float		range = 7f;

	[HideInInspector]
	public int			debrisCount = 7;

	public void	ExecuteExplosion() {
		float	explosionVolume;
		float	explosionPanning;

		// Volume grows with debris count, e.g. 7 pieces give 0.35, and stays between 0.1 and 0.5.
		explosionVolume = Mathf.Clamp(debrisCount / 20f, 0.1f, 0.5f);
		// Pan follows the offset from the camera, e.g. 5 units to the right gives 0.5, and 10 or
		// more units reaches full left or right.
		explosionPanning = Mathf.Clamp((transform.position.x - gameManager.gameCamera.transform.position.x) / 10f, -1f, 1f);
		GetComponent<AudioSource>().panStereo = explosionPanning;
		GetComponent<AudioSource>().PlayOneShot(gameManager.explosionSound, explosionVolume);



		// apply force to enemies
		float enemiesPushForce = 8f;
		foreach (Transform enemy in gameManager.enemyContainer.transform) {
			Explosive	explosive = enemy.gameObject.GetComponent<Explosive>();
			if (!explosive)	{ continue; }
			Vector2 diff = enemy.position - transform.position;
			float	dist = diff.magnitude;
			if (dist < range)
			{
				// The push grows with distance, up to about 8 at the range edge; the detonation
				// delay 0.6 * dist / range arms nearer enemies sooner, and passing range lets the
				// chain keep this blast's reach.
				enemy.gameObject.GetComponent<Rigidbody2D>().velocity += diff.normalized * (dist / range) * enemiesPushForce;
                explosive.Explode(0.6f * (dist / range), range);
			}
		}

		// CREATE DEBRIS
		float debrisSpeed = 20f;
		for (int i = 0; i < debrisCount; i++) {
			GameObject	debris = Instantiate(debrisPrefab, gameManager.debrisContainer.transform);
			debris.transform.localPosition = transform.position;
			// Each piece inherits this object's velocity plus a random direction at 20 times a
			// factor from 0.5 to 1.5, so speeds fall between 10 and 30.
			debris.GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity + new Vector2(Random.value * 2 - 1, Random.value * 2 - 1).normalized * debrisSpeed * (Random.value + 0.5f);
		}



		// Destruction waits for the clip length so the one-shot sound is not cut off.
		Destroy(gameObject, gameManager.explosionSound.length);

	}
}
