/*
 * Offers three upgrades, for velocity, agility and ball control, side by side 5 units apart.
 * SpawnObjects creates them and entangles each with the other two. The fixed step then drifts all
 * three together toward a point 10 units above the player, while the player and all three upgrades
 * exist.
 */
using UnityEngine;

public class UpgradeSection : ISection
{
    public GameObject upgradePrefab;

    private GameObject upgrade1;
    private GameObject upgrade2;
    private GameObject upgrade3;

    private void FixedUpdate()
    {
        if (gameManager.activePlayer && upgrade1 && upgrade2 && upgrade3)
        {
            // The middle upgrade is the reference, and moving all three by the same delta keeps
            // their 5-unit spacing.
            float deltaPosX = gameManager.activePlayer.transform.position.x - upgrade2.transform.position.x;
            float deltaPosY = gameManager.activePlayer.transform.position.y + 10 - upgrade2.transform.position.y;
            float maxPos = 10;
            float maxPosY = 3;
            // Speed is a fifth of the distance, capped at 10 units/s sideways and 3 units/s
            // vertically. For example, 20 units off sideways gives 4 units/s, and 60 units gives
            // the cap of 10.
            float deltaX = Mathf.Clamp(deltaPosX * 0.2f, -maxPos, maxPos) * Time.fixedDeltaTime;
            float deltaY = Mathf.Clamp(deltaPosY * 0.2f, -maxPosY, maxPosY) * Time.fixedDeltaTime;
            Vector2 deltaMovement = new Vector2(deltaX, deltaY);

            upgrade1.transform.position = (Vector2) upgrade1.transform.position + deltaMovement;
            upgrade2.transform.position = (Vector2) upgrade2.transform.position + deltaMovement;
            upgrade3.transform.position = (Vector2) upgrade3.transform.position + deltaMovement;
        }
    }

    public override float GetHeight()
    {
        return 48;
    }

    public override void SpawnObjects()
    {
        upgrade1 = Instantiate(upgradePrefab, transform);
        upgrade1.GetComponent<UpgradeScript>().gameManager = gameManager;
        upgrade1.GetComponent<UpgradeScript>().statType = PlayerStatTypes.Velocity;
        // At a third of the 48-unit height, 16 units above the section bottom.
        upgrade1.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + -5,
            GetHeight() / 3);

        upgrade2 = Instantiate(upgradePrefab, transform);
        upgrade2.GetComponent<UpgradeScript>().gameManager = gameManager;
        upgrade2.GetComponent<UpgradeScript>().statType = PlayerStatTypes.Agility;
        upgrade2.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x,
            GetHeight() / 3);

        upgrade3 = Instantiate(upgradePrefab, transform);
        upgrade3.GetComponent<UpgradeScript>().gameManager = gameManager;
        upgrade3.GetComponent<UpgradeScript>().statType = PlayerStatTypes.BallControl;
        upgrade3.transform.localPosition = new Vector2(gameManager.activePlayer.transform.position.x + 5,
            GetHeight() / 3);

        upgrade1.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade2.GetComponent<UpgradeScript>());
        upgrade1.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade3.GetComponent<UpgradeScript>());
        upgrade2.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade1.GetComponent<UpgradeScript>());
        upgrade2.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade3.GetComponent<UpgradeScript>());
        upgrade3.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade1.GetComponent<UpgradeScript>());
        upgrade3.GetComponent<UpgradeScript>().entangledUpgrades.Add(upgrade2.GetComponent<UpgradeScript>());
    }
}
