/*
 * Shows one player-stat upgrade pad: a caption, a row of ten pips for the stat's current level,
 * and a green tint on the two pips an upgrade would add. Touching it with the user-controlled
 * player raises the stat by 0.2, which is two pips, through the game manager. The same touch
 * forfeits each pad in entangledUpgrades, so only one pad of a group can be taken. A pad whose
 * stat is already above 8 pips is forfeited on Start. Either outcome sets disabled, after which
 * later triggers do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UpgradeScript : MonoBehaviour
{
    [HideInInspector]
    public GameManager gameManager;
    public PlayerStatTypes statType;
    public TextMeshPro caption;
    public GameObject statPointSpritePrefab;
    /// <summary>
    /// Filled in Awake; the loops index it from 0 to 9, so it must hold at least ten entries.
    /// </summary>
    public GameObject[] statPointSprites = new GameObject[10];
    bool disabled = false;
    [HideInInspector]
    public IList<UpgradeScript> entangledUpgrades = new List<UpgradeScript>();

    void Awake()
    {
        float width = 3.0f;
        // Runs in Awake so the pips exist before Start colours them.
        for(int i = 0; i < 10; i++)
        {
            statPointSprites[i] = Instantiate(statPointSpritePrefab, transform);
            // Spaces the pips 0.3 apart from x = -1.5 for i = 0 to x = 1.2 for i = 9.
            float x = (i/10.0f - 0.5f) * width;
            statPointSprites[i].transform.localPosition = new Vector2(x, 0.3f);
        }
    }

    void Start()
    {
        switch(statType)
        {
            case PlayerStatTypes.Velocity: caption.SetText("VELOCITY"); break;
            case PlayerStatTypes.Agility: caption.SetText("AGILITY"); break;
            case PlayerStatTypes.BallControl: caption.SetText("BALL CONTROL"); break;
        }

        GetComponent<SpriteRenderer>().color = new Color(0.5f, 1.0f, 0.0f, 1.0f);
        SetStatPointSprites(GetStatPoints(), true, 1.0f);

        // 9 or 10 pips leave no room for a two-pip upgrade within ten.
        if(GetStatPoints() > 8)
        {
            Forfeit();
        }
    }

    int GetStatPoints()
    {
        // Maps the stat to whole pips: 0.46 becomes 5.
        return Mathf.RoundToInt((gameManager.GetPlayerStat(statType)) * 10.0f);
    }

    void SetStatPointSprites(int amount, bool includePotentialPoints = true, float alpha = 1.0f)
    {
        for(int i = 0; i < 10; i++)
        {
            if(i < amount)
            {
                statPointSprites[i].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f * alpha);
            }
            else
            {
                // For amount 4, pips 0–3 are solid white, 4 and 5 green, and the rest faint; at 10
                // or more, nothing is previewed.
                if(includePotentialPoints && (i == amount || i == amount + 1))
                {
                    statPointSprites[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 1.0f, 0.0f, 1.0f * alpha);
                }
                else
                {
                    statPointSprites[i].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.25f * alpha);
                }
            }
        }
    }

    public void Forfeit()
    {
        disabled = true;
        caption.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
        GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
        // Drops the green preview and dims the whole row.
        SetStatPointSprites(GetStatPoints(), false, 0.75f);
    }

    void Upgrade()
    {
        disabled = true;
        gameManager.SetPlayerStat(statType, gameManager.GetPlayerStat(statType) + 0.2f, generatePlayerConstants:true);
        caption.color = new Color(0.5f, 1.0f, 1.0f, 0.75f);
        GetComponent<SpriteRenderer>().color = new Color(0.5f, 1.0f, 1.0f, 0.75f);
        // Reads the stat back after the update, so the two previewed pips now show as solid.
        SetStatPointSprites(GetStatPoints(), false, 1.0f);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(disabled) return;

        // Only a collider carrying a PlayerUserController triggers the pad; everything else is
        // ignored.
        if(collider.GetComponent<PlayerUserController>() != null)
        {
            foreach(UpgradeScript upg in entangledUpgrades)
            {
                // Forfeit sets disabled on each entangled pad, so they ignore later touches.
                upg.Forfeit();
            }

            Upgrade();
        }
    }
}
