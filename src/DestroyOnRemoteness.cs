/*
 * Destroys its own object once it is farther than maxDistance from subject; a missing subject or a
 * zero maxDistance only logs a message, every frame.
 */
using UnityEngine;

public class DestroyOnRemoteness : MonoBehaviour {
    public GameObject subject;
    public float maxDistance;

    void Update() {
        if (subject){
            if ((subject.transform.position - gameObject.transform.position).magnitude > maxDistance){
                Destroy(gameObject);
            }
        }else{
            Debug.Log("subject is null!");
        }
        if (maxDistance == 0f){
            Debug.Log("distance is 0!");
        }
    }
}
