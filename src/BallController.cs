/*
 * Drives the ball along a precomputed path: a queue of 4000 position-and-motion entries, one per
 * fixed step, with the current step at the front. FixedUpdate applies the front entry to the
 * Rigidbody2D and transform, drops it, and extends the path by one step. SetPosition and SetMotion
 * edit the front entry and rebuild every later entry through RecalculateFuture and
 * IterateBallOnce. Enemies read the path through GetPredictedPosition. An enemy hit arms a
 * countdown that explodes the ball and kills the active player, unless OnPlayerCollision clears it
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BallController : MonoBehaviour
{
    [HideInInspector] public GameManager gameManager;

    public GameObject radialProgressBar;

    private float explosionDelay = 1.6f;

    private const int predictionSize = 4000;

    /// <summary>
    /// Entry n is the state n fixed steps ahead. The count stays at 4000, so 3999 is the last
    /// index.
    /// </summary>
    public Queue<BallSituation> predictions = new Queue<BallSituation>();

    private Color normalColor = new Color(1, 1, 1, 1);
    private Color explosiveColor = new Color(1, 0, 0, 1);

    private bool lastTouchedByEnemy = false;

    private float explosionCountdown;

    public AudioClip enemyTouchSound;
    public AudioClip playerTouchSound;
    public AudioClip playerPassSound;

    void Awake()
    {
        for (int i = 0; i < predictionSize; i++)
        {
            BallSituation emptySituation = new BallSituation(Vector2.zero, Vector2.zero);
            predictions.Enqueue(emptySituation);
        }
    }

    private void Start()
    {
        radialProgressBar.GetComponent<BallRadialProgressBar>().SetProgress(0);

        GetComponent<SpriteRenderer>().color = normalColor;

        Vector2 playerVelocity = gameManager.activePlayer.GetComponent<Rigidbody2D>().velocity;
        // Slow launches get an upward boost equal to their shortfall below 5, so a velocity of (0,
        // 2) becomes (0, 5).
        if (playerVelocity.magnitude < 5)
        {
            playerVelocity += new Vector2(0, 5 - playerVelocity.magnitude);
        }
        // SetMotion rebuilds the whole path again from the new position, so the rebuild inside
        // SetPosition is superseded.
        SetPosition((Vector2) gameManager.activePlayer.transform.position + playerVelocity * 0.25f);
        SetMotion(playerVelocity * 0.9f);
    }

    private void FixedUpdate()
    {
        if (lastTouchedByEnemy)
        {
            // A timeToBall below 1 slows the countdown: at 0.5, the 1.6 s delay lasts 3.2 s.
            float factor = Mathf.Min(1, gameManager.activePlayer.GetComponent<PlayerUserController>().timeToBall);

            explosionCountdown -= Time.fixedDeltaTime * factor;
            radialProgressBar.GetComponent<BallRadialProgressBar>().SetProgress(explosionCountdown / explosionDelay);

            if (explosionCountdown <= 0)
            {
                explosionCountdown = 0;
                lastTouchedByEnemy = false;
                GetComponent<Explosive>().Explode();
                gameManager.LoseCombo();
                // The Left support player replaces it when the active player moves left; any other
                // horizontal velocity, zero included, picks Right.
                gameManager.KillActivePlayerAndActivateSupportPlayer(
                        gameManager.activePlayer.GetComponent<Rigidbody2D>().velocity.x < 0
                                ? GameManager.WhichSupportPlayer.Left
                                : GameManager.WhichSupportPlayer.Right);
            }
        }

        // The path overrides the physics engine: whatever the last physics step did is overwritten
        // by the front entry, so collisions only matter through SetMotion.
        GetComponent<Rigidbody2D>().velocity = predictions.Peek().motion;
        transform.position = predictions.Peek().position;
        predictions.Dequeue();

        BallSituation emptySituation = new BallSituation(Vector2.zero, Vector2.zero);
        predictions.Enqueue(emptySituation);

        // Start and end of 3999 fill only the newly enqueued last entry, stepping on from entry
        // 3998.
        RecalculateFuture(3999, 3999);
    }

    public void SetPosition(Vector2 position)
    {
        predictions.Peek().position = position;
        RecalculateFuture(1, 3999);
        transform.position = predictions.Peek().position;
    }

    public void SetMotion(Vector2 motion, bool removeCurrentMotion = true)
    {
        if (removeCurrentMotion)
        {
            predictions.Peek().motion = Vector2.zero;
        }

        predictions.Peek().motion += motion;
        RecalculateFuture(1, 3999);
        GetComponent<Rigidbody2D>().velocity = predictions.Peek().motion;
    }

    public Vector2 GetPredictedPosition(float time)
    {
        // Converts seconds to a step index clamped to the queue: with a 0.02 s fixed step, 0.5 s
        // reads entry 25. Skip walks the queue, so later entries cost more to read.
        return predictions.Skip(Mathf.FloorToInt(Mathf.Clamp(time / Time.fixedDeltaTime, 0, 3999))).First().position;
    }

    private void RecalculateFuture(int startIndex, int endIndex)
    {
        // Writes entries startIndex through endIndex, each one step on from the one before,
        // starting from entry startIndex - 1. Expects 1 <= startIndex <= endIndex <= 3999.
        var enumerator = predictions.GetEnumerator();

        enumerator.MoveNext();

        for (int i = 0; i < startIndex - 1; i++)
        {
            enumerator.MoveNext();
        }

        // Copied because IterateBallOnce changes and returns the very object it gets, since
        // BallSituation is a class; without the copy, entry startIndex - 1 would be overwritten as
        // well.
        BallSituation currentPrediction = new BallSituation(enumerator.Current);

        enumerator.MoveNext();

        for (int i = 0; i <= endIndex - startIndex; i++)
        {
            currentPrediction = IterateBallOnce(currentPrediction);
            enumerator.Current.position = currentPrediction.position;
            enumerator.Current.motion = currentPrediction.motion;
            enumerator.MoveNext();
        }
    }

    private BallSituation IterateBallOnce(BallSituation currentSituation)
    {
        BallSituation nextSituation = currentSituation;

        // Three drag passes run in turn, each on the previous result. The position then advances
        // with the dragged motion rather than the old one.
        nextSituation.motion = PhysicsUtils.CalculateDraggedMovement(nextSituation.motion, 0.02f,
            PhysicsUtils.DragMode.DoubleExp, Time.fixedDeltaTime);
        nextSituation.motion = PhysicsUtils.CalculateDraggedMovement(nextSituation.motion, 0.5f,
            PhysicsUtils.DragMode.Exponential, Time.fixedDeltaTime);
        nextSituation.motion = PhysicsUtils.CalculateDraggedMovement(nextSituation.motion, 1, PhysicsUtils.DragMode.Linear,
            Time.fixedDeltaTime);

        nextSituation.position = currentSituation.position + nextSituation.motion * Time.fixedDeltaTime;

        return nextSituation;
    }

    public class BallSituation
    {
        public Vector2 position;
        public Vector2 motion;

        public BallSituation(Vector2 position, Vector2 motion)
        {
            this.position = position;
            this.motion = motion;
        }

        public BallSituation(BallSituation situation)
        {
            this.position = situation.position;
            this.motion = situation.motion;
        }
    }
    
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Equals("Enemy"))
        {
            Vector2 enemyHitVector = (transform.position - collision.gameObject.transform.position).normalized;
            Vector2 relativeVelocity = GetComponent<Rigidbody2D>().velocity - collision.gameObject.GetComponent<Rigidbody2D>().velocity;
            // Kept between 0 and 1: 0 keeps the ball's own velocity, and 1 takes the enemy's. At
            // 0.25 the new motion is a quarter of the enemy velocity plus three quarters of the
            // ball velocity, plus a push of 12 along the hit vector.
            float collideInDirectionFactor = Vector2.Dot(relativeVelocity.normalized, enemyHitVector);
            collideInDirectionFactor = Mathf.Max(0, collideInDirectionFactor);
            float enemyBounceStrength = 12;
            SetMotion(collision.gameObject.GetComponent<Rigidbody2D>().velocity * collideInDirectionFactor + GetComponent<Rigidbody2D>().velocity * (1 - collideInDirectionFactor) + enemyHitVector * enemyBounceStrength);
            // Only the first touch starts the countdown; further enemy touches leave it running
            // until it is cleared.
            if (!lastTouchedByEnemy)
            {
                lastTouchedByEnemy = true;
                explosionCountdown = explosionDelay;
                GetComponent<SpriteRenderer>().color = explosiveColor;
            }
            float maxCollisionRelativeVelocity = 10;
            
            float sfxVolume = Mathf.Clamp01(Vector2.Dot(relativeVelocity, enemyHitVector) / maxCollisionRelativeVelocity);
            SetPanning();
            GetComponent<AudioSource>().PlayOneShot(enemyTouchSound, sfxVolume);
            gameManager.LoseHalfComboDistance();
        }
    }
    
    public void OnPlayerCollision()
    {
        lastTouchedByEnemy = false;
        explosionCountdown = 0;
        radialProgressBar.GetComponent<BallRadialProgressBar>().SetProgress(0);
        GetComponent<SpriteRenderer>().color = normalColor;
    }

    private void SetPanning()
    {
        // Pan follows the horizontal offset from the camera and is full left or right at 10 units,
        // so 5 units right gives 0.5.
        GetComponent<AudioSource>().panStereo = 
            Mathf.Clamp((transform.position.x - gameManager.gameCamera.transform.position.x) / 10, -1, 1);
    }

    public void PlayPlayerTouchSound(float volume)
    {
        SetPanning();
        GetComponent<AudioSource>().PlayOneShot(playerTouchSound, volume);
    }
    
    public void PlayPlayerPassSound(float volume)
    {
        SetPanning();
        GetComponent<AudioSource>().PlayOneShot(playerPassSound, volume);
    }
}
