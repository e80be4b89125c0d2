using UnityEngine;

public class FollowObject : MonoBehaviour {
	public GameObject	subject;
	public Vector2		offset;
	public float		followSpeed;
	public float		velocityInfluence;

	void LateUpdate() {
		if (!subject)	{ return; }
		float zPos = transform.position[2];
		// The camera keeps its own depth and aims ahead along the subject's velocity.
		Vector3 targetPosition = new Vector3(subject.transform.position[0], subject.transform.position[1], zPos) + (Vector3)offset;
		if (subject.GetComponent<Rigidbody2D>() != null) {
			targetPosition += (Vector3)subject.GetComponent<Rigidbody2D>().velocity * velocityInfluence;
		}
		// The interpolation factor scales with frame time; z is kept at the camera's own depth.
		transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * followSpeed);
		transform.position = new Vector3(transform.position[0], transform.position[1], zPos);
	}
}
