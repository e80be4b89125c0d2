/*
 * Holds the run's state and rules: score and combo values that it announces through events, the
 * spawned ball, the user player and two computer support players, and districts streamed upward as
 * the player climbs. Start calls ResetEverything, which builds a fresh run. Each frame Update
 * replaces a missing ball, turns new height into combo distance and then adds, updates and removes
 * districts. Player stats in 0..1 are turned into movement constants by blending the min and max
 * PlayerConstants. Each event is raised directly, so a handler must be subscribed before it fires.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Each delegate passes one int: the new total for the change events, the cashed or lost combo
    /// for those events, and the removed half for the halving event.
    /// </summary>
    public delegate void ScoreEvent(int score);
    public delegate void ComboDistanceEvent(int comboDistance);
    public delegate void ComboMultiplierEvent(int comboMultiplier);
    public delegate void CashInComboEvent(int score);
    public delegate void LoseComboEvent(int score);
    public delegate void LoseHalfComboEvent(int score);
    public event ScoreEvent OnScoreChange;
    public event ComboDistanceEvent OnComboDistanceChange;
    public event ComboMultiplierEvent OnComboMultiplierChange;
    public event CashInComboEvent OnCashInCombo;
    public event LoseComboEvent OnLoseCombo;
    public event LoseHalfComboEvent OnLoseHalfCombo;


    /// <summary>
    /// Picks which support player takes over in KillActivePlayerAndActivateSupportPlayer.
    /// </summary>
    public enum WhichSupportPlayer { Left, Right }


    public Camera gameCamera;
    public VirtualJoystickDpad virtualJoystickDpad;
    public VirtualJoystickButton virtualJoystickButton1;
    public VirtualJoystickButton virtualJoystickButton2;

    public GameObject playerPrefab;
    public PlayerConstants playerConstants_min;
    public PlayerConstants playerConstants_max;
    /// <summary>
    /// Receives the values computed by GeneratePlayerConstants and is handed to each
    /// user-controlled player.
    /// </summary>
    public PlayerConstants playerConstants_generated;
    public GameObject ballPrefab;

    public GameObject enemyContainer;
    public GameObject debrisContainer;
    public HUDDataManager hudDataManager;

    public AudioSource audioSourceSFX;
    public AudioSource audioSourceMusic;

    public AudioClip comboDistanceSound;
    public AudioClip comboMultiplierSound;
    public AudioClip comboCashIn1Sound;
    public AudioClip comboCashIn2Sound;
    public AudioClip comboCashIn3Sound;
    public AudioClip comboCashIn4Sound;
    public AudioClip comboCashIn5Sound;
    public AudioClip comboLoseSound;
    public AudioClip upgradeStatSound;
    public AudioClip explosionSound;

    /// <summary>
    /// Prefab instantiated each time HandleDistricts adds a district.
    /// </summary>
    public TestDistrict testDistrictPrefab;

    [HideInInspector]
    public GameObject activeBall;
    [HideInInspector]
    public GameObject activePlayer;
    [HideInInspector]
    public GameObject supportLeftPlayer;
    [HideInInspector]
    public GameObject supportRightPlayer;
    /// <summary>
    /// Accumulated in FixedUpdate from the fixed timestep.
    /// </summary>
    [HideInInspector]
    public float gameTime;
    /// <summary>
    /// Support position relative to the active player; x is negated for the left side, giving (-12,
    /// -2), and kept for the right, giving (12, -2).
    /// </summary>
    Vector2 supportOffset = new Vector2(12f, -2f);
    public int score { get; private set; }
    public int comboDistance { get; private set; }
    public int comboMultiplier { get; private set; }

    PlayerStats playerStats;
    /// <summary>
    /// Appended bottom to top, so the last entry is the highest district.
    /// </summary>
    IList<District.LoadedDistrict> activeDistricts;
    /// <summary>
    /// Highest y the active player has reached; it drives combo distance, district removal and
    /// section handling.
    /// </summary>
    float maxVisitedY;
    /// <summary>
    /// Handed to the next district and then raised by 0.1 up to 1, so it reaches 1 from the
    /// eleventh district on.
    /// </summary>
    float difficultyFactor;

    /// <summary>
    /// A finished district is removed once the player has climbed this far above its top.
    /// </summary>
    const float removeDistrictAtOffsetY = 16f;

    /// <summary>
    /// The list is created in Awake so that it exists before ResetEverything iterates it in Start.
    /// </summary>
    private void Awake() {
        activeDistricts = new List<District.LoadedDistrict>();
    }

    private void Start() {
        ResetEverything();
    }

    /// <summary>
    /// Returns 0 for a type without a case.
    /// </summary>
    public float GetPlayerStat(PlayerStatTypes type) {
        switch (type) {
            case PlayerStatTypes.Velocity: return playerStats.velocity;
            case PlayerStatTypes.Agility: return playerStats.agility;
            case PlayerStatTypes.BallControl: return playerStats.ballControl;
        }

        return 0f;
    }

    /// <summary>
    /// The upgrade sound plays for any positive value, and the value is clamped to 0..1, e.g. 1.3
    /// is stored as 1; passing false lets several stats be set before one GeneratePlayerConstants
    /// call.
    /// </summary>
    public void SetPlayerStat(PlayerStatTypes type, float value, bool generatePlayerConstants = true) {
        if (value > 0f) {
            audioSourceSFX.PlayOneShot(upgradeStatSound, 0.5f);
        }

        switch (type) {
            case PlayerStatTypes.Velocity: playerStats.velocity = Mathf.Clamp01(value); break;
            case PlayerStatTypes.Agility: playerStats.agility = Mathf.Clamp01(value); break;
            case PlayerStatTypes.BallControl: playerStats.ballControl = Mathf.Clamp01(value); break;
        }
        
        if (generatePlayerConstants) {
            GeneratePlayerConstants();
        }
    }

    /// <summary>
    /// Each constant is min * (1 - t) + max * t, e.g. min 4, max 8 and t 0.25 give 5; velocity
    /// drives both speeds, agility drives maxChangeMPS, and ball control drives the three touch
    /// values, while both drag weights are fixed at 1 and so take the max values.
    /// </summary>
    void GeneratePlayerConstants() {
        var velocity0to1 = playerStats.velocity;
        var sprintVelocity_0to1 = playerStats.velocity;
        var acceleration_0to1 = playerStats.agility;
        var dragCoefficient_exp_0to1 = 1f;
        var dragCoefficient_linear_0to1 = 1f;
        var ballControl_walk_0to1 = playerStats.ballControl;
        var ballControl_sprint_0to1 = playerStats.ballControl;
        var loseVelocityOnBallTouchFactor_0to1 = playerStats.ballControl;

        PlayerConstants pc = playerConstants_generated;

        pc.walkVelocity = playerConstants_min.walkVelocity * (1f - velocity0to1) + playerConstants_max.walkVelocity * velocity0to1;
        pc.sprintVelocity = playerConstants_min.sprintVelocity * (1f - sprintVelocity_0to1) + playerConstants_max.sprintVelocity * sprintVelocity_0to1;
        pc.maxChangeMPS = playerConstants_min.maxChangeMPS * (1f - acceleration_0to1) + playerConstants_max.maxChangeMPS * acceleration_0to1;
        pc.dragCoefficient_exponential = playerConstants_min.dragCoefficient_exponential * (1f - dragCoefficient_exp_0to1) + playerConstants_max.dragCoefficient_exponential * dragCoefficient_exp_0to1;
        pc.dragCoefficient_linear = playerConstants_min.dragCoefficient_linear * (1f - dragCoefficient_linear_0to1) + playerConstants_max.dragCoefficient_linear * dragCoefficient_linear_0to1;
        pc.ballTouchWeight_walk = playerConstants_min.ballTouchWeight_walk * (1f - ballControl_walk_0to1) + playerConstants_max.ballTouchWeight_walk * ballControl_walk_0to1;
        pc.ballTouchWeight_sprint = playerConstants_min.ballTouchWeight_sprint * (1f - ballControl_sprint_0to1) + playerConstants_max.ballTouchWeight_sprint * ballControl_sprint_0to1;
        pc.loseVelocityOnBallTouchFactor = playerConstants_min.loseVelocityOnBallTouchFactor * (1f - loseVelocityOnBallTouchFactor_0to1) + playerConstants_max.loseVelocityOnBallTouchFactor * loseVelocityOnBallTouchFactor_0to1;
    }

    private void Update() {
        if (!activeBall) {
            NewBallPlease();
        }

        // Combo distance grows by whole units crossed: going from a best of 3.7 up to 5.2 adds 5 -
        // 3 = 2, while 3.2 to 3.9 adds nothing but still raises the best.
        if (activePlayer.gameObject.transform.position.y > maxVisitedY) {
            if (Mathf.FloorToInt(activePlayer.gameObject.transform.position.y) > Mathf.FloorToInt(maxVisitedY)) {
                int yOffset = Mathf.FloorToInt(activePlayer.gameObject.transform.position.y) - Mathf.FloorToInt(maxVisitedY);
                AddComboDistance(yOffset);
            }

            maxVisitedY = activePlayer.gameObject.transform.position.y;
        }

        // Runs after maxVisitedY is updated, so districts see this frame's height.
        HandleDistricts();
    }

    private void FixedUpdate() {
        gameTime += Time.fixedDeltaTime;
    }

    /// <summary>
    /// Replaces any existing ball and gives the new one's BallController and Explosive this
    /// manager.
    /// </summary>
    public void NewBallPlease() {
        if (activeBall) {
            Destroy(activeBall);
        }

        activeBall = Instantiate(ballPrefab);
        activeBall.GetComponent<BallController>().gameManager = this;
        activeBall.GetComponent<Explosive>().gameManager = this;
    }

    /// <summary>
    /// Full alpha marks the user player; its controller is added at runtime and uses the generated
    /// constants.
    /// </summary>
    public GameObject SpawnUserPlayer(Vector2 position) {
        GameObject player = Instantiate(playerPrefab, position, Quaternion.identity);
        player.name = "Player (user)";
        Color color = player.GetComponent<SpriteRenderer>().color;
        color.a = 1f;
        player.GetComponent<SpriteRenderer>().color = color;

        player.AddComponent(typeof(PlayerUserController));
        player.GetComponent<PlayerUserController>().gameManager = this;
        player.GetComponent<PlayerUserController>().playerConstants = playerConstants_generated;
        player.GetComponent<Explosive>().gameManager = this;
        return player;
    }

    /// <summary>
    /// Computer players are half transparent, always use the min constants whatever the stats, and
    /// get the offset they should keep from the active player.
    /// </summary>
    public GameObject SpawnComputerPlayer(Vector2 position, Vector2 supportOffset) {
        GameObject player = Instantiate(playerPrefab, position, Quaternion.identity);
        player.name = "Player (computer)";
        Color color = player.GetComponent<SpriteRenderer>().color;
        color.a = 0.5f;
        player.GetComponent<SpriteRenderer>().color = color;

        player.AddComponent(typeof(PlayerComputerController));
        player.GetComponent<PlayerComputerController>().gameManager = this;
        player.GetComponent<PlayerComputerController>().supportOffset = supportOffset;
        player.GetComponent<PlayerComputerController>().playerConstants = playerConstants_min;
        player.GetComponent<Explosive>().gameManager = this;
        return player;
    }

    /// <summary>
    /// The old player turns translucent, loses its controller and is set to explode after 0.5
    /// seconds; the chosen support player is promoted to user control with the generated constants
    /// and becomes the camera subject, and a new support player is spawned at the full offset on
    /// the same side, while the other support player is kept.
    /// </summary>
    public void KillActivePlayerAndActivateSupportPlayer(WhichSupportPlayer playerToActivate) {
        var color = activePlayer.GetComponent<SpriteRenderer>().color;
        color.a = 0.5f;
        activePlayer.GetComponent<SpriteRenderer>().color = color;
        
        activePlayer.GetComponent<Explosive>().Explode(0.5f);
        Destroy(activePlayer.GetComponent<PlayerUserController>());

        activePlayer = playerToActivate == WhichSupportPlayer.Left ? supportLeftPlayer : supportRightPlayer;
        activePlayer.name = "Player (user)";
        Destroy(activePlayer.GetComponent<PlayerComputerController>());
        color = activePlayer.GetComponent<SpriteRenderer>().color;
        color.a = 1f;
        activePlayer.GetComponent<SpriteRenderer>().color = color;

        activePlayer.AddComponent<PlayerUserController>();
        activePlayer.GetComponent<PlayerUserController>().gameManager = this;
        activePlayer.GetComponent<PlayerUserController>().playerConstants = playerConstants_generated;

        gameCamera.GetComponent<FollowObject>().subject = activePlayer;

        if (playerToActivate == WhichSupportPlayer.Left) {
            supportLeftPlayer = SpawnComputerPlayer((Vector2)activePlayer.transform.position + supportOffset * new Vector2(-1, 1), supportOffset * new Vector2(-1, 1));
        } else {
            supportRightPlayer = SpawnComputerPlayer((Vector2)activePlayer.transform.position + supportOffset * new Vector2(1, 1), supportOffset * new Vector2(1, 1));
        }
    }

    /// <summary>
    /// Clears districts, height and difficulty, destroys the current players and ball, zeroes the
    /// stats with one constants pass, respawns the players and zeroes score and combo.
    /// </summary>
    void ResetEverything() {
        foreach (var district in activeDistricts) {
            Destroy(district.district.gameObject);
        }
        activeDistricts.Clear();
        maxVisitedY = 0f;
        difficultyFactor = 0f;
        
        Destroy(activeBall);
        Destroy(activePlayer);
        Destroy(supportLeftPlayer);
        Destroy(supportRightPlayer);

        SetPlayerStat(PlayerStatTypes.Velocity, 0f, false);
        SetPlayerStat(PlayerStatTypes.Agility, 0f, false);
        SetPlayerStat(PlayerStatTypes.BallControl, 0f, false);
        GeneratePlayerConstants();

        SpawnPlayers();

        SetScore(0);
        SetComboDistance(0);
        SetComboMultiplier(0);

        hudDataManager.DisplayPopupMessage("DRIBBLE UPWARDS,\nPASS TO CASH COMBO", new Color(0.5f, 1f, 1f));
    }

    /// <summary>
    /// Support players start at 20% of their offset, e.g. (-2.4, -0.4) on the left, while the
    /// offset they are given to keep is the full (-12, -2).
    /// </summary>
    void SpawnPlayers() {
        activePlayer = SpawnUserPlayer(Vector2.zero);
        supportLeftPlayer = SpawnComputerPlayer(
            (Vector2)activePlayer.transform.position + supportOffset * new Vector2(-1,1) * 0.2f,
            supportOffset * new Vector2(-1, 1)
        );
        supportRightPlayer = SpawnComputerPlayer(
            (Vector2)activePlayer.transform.position + supportOffset * new Vector2(1, 1) * 0.2f,
            supportOffset * new Vector2(1, 1)
        );
        gameCamera.GetComponent<FollowObject>().subject = activePlayer;
    }

    /// <summary>
    /// At most one district is added per frame: when there is none, or the highest has all sections
    /// visited, a new one starts at that district's highest section top, or at 0 for the first.
    /// </summary>
    void HandleDistricts() {
        bool hasDistricts = activeDistricts.Count > 0;
        if (!hasDistricts || activeDistricts[activeDistricts.Count - 1].district.AllSectionsVisited()) {
            float startY = hasDistricts ? activeDistricts[activeDistricts.Count - 1].district.CalculateHighestSectionTopY() : 0f;

            District spawnedDistrict = Instantiate(testDistrictPrefab, transform);
            spawnedDistrict.transform.localPosition = new Vector2(0, startY);
            spawnedDistrict.gameManager = this;
            spawnedDistrict.startPositionY = startY;
            spawnedDistrict.difficultyFactor = difficultyFactor;
            difficultyFactor = Mathf.Clamp01(difficultyFactor + 0.1f);

            District.LoadedDistrict loadedDistrict = new District.LoadedDistrict(spawnedDistrict, startY);
            activeDistricts.Add(loadedDistrict);
        }

        for (int i = 0; i < activeDistricts.Count; i++) {
            District.LoadedDistrict district = activeDistricts[i];
            // A district is removed only when all its sections are visited and the player is more
            // than 16 above its top, e.g. a top at 40 goes once maxVisitedY passes 56; i-- keeps
            // the loop on the entry that shifts into the freed slot.
            if (district.district.AllSectionsVisited() && district.district.CalculateHighestSectionTopY() + removeDistrictAtOffsetY < maxVisitedY) {
                Destroy(district.district.gameObject);
                activeDistricts.RemoveAt(i);
                i--;
                continue;
            }
            activeDistricts[i].district.HandleSections(maxVisitedY);
        }
    }

    /// <summary>
    /// The combo pays distance times multiplier, e.g. 50 * 3 = 150, which is added to the score,
    /// resets both values and plays the second cash-in sound; a product of 0 cashes nothing and
    /// keeps the distance, and products up to 10 play no sound.
    /// </summary>
    public void CashInCombo() {
        int score = comboDistance * comboMultiplier;
        
        if (score > 0) {
            AddScore(score);
            OnCashInCombo(score);
            SetComboDistance(0);
            SetComboMultiplier(0);

            AudioClip sound = null;
            if (score > 100000) { sound = comboCashIn5Sound; }
            else if (score > 10000) { sound = comboCashIn4Sound; }
            else if (score > 1000) { sound = comboCashIn3Sound; }
            else if (score > 100) { sound = comboCashIn2Sound; }
            else if (score > 10) { sound = comboCashIn1Sound; }
            if (sound) {
                audioSourceSFX.PlayOneShot(sound, 0.5f);
            }
        }
    }

    /// <summary>
    /// Both values are zeroed only when their product is positive, so distance gathered with a
    /// multiplier of 0 survives.
    /// </summary>
    public void LoseCombo() {
        int score = comboDistance * comboMultiplier;

        if (score > 0) {
            SetComboDistance(0);
            SetComboMultiplier(0);
            OnLoseCombo(score);
            audioSourceSFX.PlayOneShot(comboLoseSound, 0.6f);
        }
    }


    /// <summary>
    /// Each score and combo setter below raises its change event with the new value.
    /// </summary>
    public void AddScore(int offset) {
        score += offset;
        OnScoreChange(score);
    }

    public void SetScore(int score) {
        this.score = score;
        OnScoreChange(score);
    }

    public void AddComboDistance(int offset) {
        comboDistance += offset;
        OnComboDistanceChange(comboDistance);
        audioSourceSFX.PlayOneShot(comboDistanceSound, 0.1f);
    }

    /// <summary>
    /// Integer division rounds the loss down, e.g. a distance of 7 reports and removes 3, leaving
    /// 4, while a distance of 1 loses nothing.
    /// </summary>
    public void LoseHalfComboDistance() {
        if (comboDistance > 0) {
            OnLoseHalfCombo(comboDistance / 2);
            RemoveComboDistance(comboDistance / 2);
        }
    }

    public void RemoveComboDistance(int offset) {
        comboDistance -= offset;
        // Distance never drops below 0, even when the offset exceeds it.
        comboDistance = Mathf.Max(comboDistance, 0);
        OnComboDistanceChange(comboDistance);
    }

    public void SetComboDistance(int distance) {
        comboDistance = distance;
        OnComboDistanceChange(comboDistance);
    }

    /// <summary>
    /// Unlike SetComboMultiplier, adding plays the multiplier sound.
    /// </summary>
    public void AddComboMultiplier(int offset) {
        comboMultiplier += offset;
        OnComboMultiplierChange(comboMultiplier);
        audioSourceSFX.PlayOneShot(comboMultiplierSound, 0.1f);
    }

    public void SetComboMultiplier(int multiplier) {
        comboMultiplier = multiplier;
        OnComboMultiplierChange(comboMultiplier);
    }
}
