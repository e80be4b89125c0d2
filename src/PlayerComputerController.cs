/*
 * Steers a computer-run teammate toward a spot held at supportOffset from the active player. Each
 * physics step it picks a target speed that shrinks as the spot gets close. It then feeds the
 * Rigidbody2D velocity through a capped steering step, followed by exponential and linear drag,
 * all using the shared PlayerConstants. gameManager, playerConstants and supportOffset are hidden
 * from the inspector and must be assigned before the first physics step.
 */
using System.Linq;
using UnityEngine;

public class PlayerComputerController : MonoBehaviour
{
    [HideInInspector]
    public GameManager gameManager;

    [HideInInspector]
    public PlayerConstants playerConstants;

    [HideInInspector]
    public GameObject debugHint;

    [HideInInspector]
    public Vector2 supportOffset;

    float hasteFactor = 5.0f;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a child named DebugHint: Transform.Find returns null otherwise, and reading
        // gameObject then throws.
        debugHint = transform.Find("DebugHint").gameObject;
        debugHint.SetActive(false);
    }

    void FixedUpdate()
    {
        if(!gameManager.activeBall) return;

        Vector2 distanceToSupportPosition = (Vector2)gameManager.activePlayer.transform.position + supportOffset - (Vector2)transform.position;

        // Speed is proportional to distance until it reaches sprintVelocity: 1 unit away gives 5,
        // and from 2 units on the speed is capped at 10 with the default constants.
        float velocity = Mathf.Min(playerConstants.sprintVelocity, distanceToSupportPosition.magnitude * hasteFactor);

        Vector2 direction = distanceToSupportPosition.normalized;

        direction.Normalize();

        // Steering comes first, then exponential drag, then linear drag, the same order the user
        // controller uses.
        GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculatePhysicsMotion(GetComponent<Rigidbody2D>().velocity, direction * velocity, playerConstants.maxChangeMPS, Time.fixedDeltaTime);
        GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, playerConstants.dragCoefficient_exponential, PhysicsUtils.DragMode.Exponential, Time.fixedDeltaTime);
        GetComponent<Rigidbody2D>().velocity = PhysicsUtils.CalculateDraggedMovement(GetComponent<Rigidbody2D>().velocity, playerConstants.dragCoefficient_linear, PhysicsUtils.DragMode.Linear, Time.fixedDeltaTime);
    }
}
