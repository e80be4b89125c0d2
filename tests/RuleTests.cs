/*
 * Calls the game's helpers directly with chosen inputs and checks exact numbers and boundary
 * cases. The helpers covered are drag, motion limits, direction snapping, the ball's prediction
 * queue, combo and score arithmetic, stat blending, section streaming and explosive arming. Most
 * tests start a game only so the managers and prefabs exist. They then set values by hand and play
 * short frames so the game reacts.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void DragSlowsByItsModeAndNeverReversesTheMovement()
    {
        Vector2 movement = new Vector2(3, 0);

        // The inputs are a speed of 3, a coefficient of 2 and a step of 0.1. None leaves the
        // movement as it is. Linear takes 0.2 off, giving 2.8. Exponential keeps 0.8 of the speed,
        // giving 2.4. DoubleExp leaves 1.2.
        Assert.Equal(movement, PhysicsUtils.CalculateDraggedMovement(movement, 2, PhysicsUtils.DragMode.None, 0.1f));
        Game.Near(new Vector2(2.8f, 0), PhysicsUtils.CalculateDraggedMovement(movement, 2, PhysicsUtils.DragMode.Linear, 0.1f));
        Game.Near(new Vector2(2.4f, 0), PhysicsUtils.CalculateDraggedMovement(movement, 2, PhysicsUtils.DragMode.Exponential, 0.1f));
        Game.Near(new Vector2(1.2f, 0), PhysicsUtils.CalculateDraggedMovement(movement, 2, PhysicsUtils.DragMode.DoubleExp, 0.1f));
        // A linear loss of 100 × 1 is far beyond the speed of 3. The result must be zero, not a
        // reversed (-97, 0).
        Game.Near(Vector2.zero, PhysicsUtils.CalculateDraggedMovement(movement, 100, PhysicsUtils.DragMode.Linear, 1));
    }

    [Fact]
    public void MotionChangesAtMostByItsLimitAndDirectionsSnapToTheNearestAllowedOne()
    {
        // A change limit of 4 per second over 0.5 s allows 2, so the motion goes from zero to (2,
        // 0), not all the way to (10, 0).
        Game.Near(new Vector2(2, 0), PhysicsUtils.CalculatePhysicsMotion(Vector2.zero, new Vector2(10, 0), 4, 0.5f));
        // A target only 0.0005 away leaves the motion at (1, 1), within the check's 0.01.
        Game.Near(new Vector2(1, 1), PhysicsUtils.CalculatePhysicsMotion(new Vector2(1, 1), new Vector2(1.0005f, 1), 4, 0.5f));

        Vector2 at50Degrees = PhysicsUtils.GetRotated(Vector2.up * 2, 50 * Mathf.Deg2Rad);
        // A length-2 vector at 50 degrees snaps to 45 degrees when 8 directions are allowed and to
        // 90 degrees with 4. It keeps its length of 2; a zero vector stays zero.
        Game.Near(PhysicsUtils.GetRotated(Vector2.up * 2, 45 * Mathf.Deg2Rad), PhysicsUtils.GetQuantizedDirection(at50Degrees, 1, 8));
        Game.Near(PhysicsUtils.GetRotated(Vector2.up * 2, 90 * Mathf.Deg2Rad), PhysicsUtils.GetQuantizedDirection(at50Degrees, 1, 4));
        Game.Near(Vector2.zero, PhysicsUtils.GetQuantizedDirection(Vector2.zero, 1, 8));
    }

    [Fact]
    public void ThePredictionQueueKeeps4000StepsRebuiltFromItsHeadAndClampsLookups()
    {
        GameManager game = Game.Start("0.1");
        BallController ball = game.activeBall.GetComponent<BallController>();

        ball.SetPosition(new Vector2(5, 5));
        ball.SetMotion(new Vector2(0, 10));
        // The second SetMotion, with false, adds to the motion just set, so the first step holds
        // (0, 10) + (3, 0) = (3, 10).
        ball.SetMotion(new Vector2(3, 0), false);
        var steps = ball.predictions.ToList();
        Assert.Equal(4000, steps.Count);
        // No frame has run yet, so the ball is still at (5, 5).
        Game.Near(new Vector2(5, 5), ball.transform.position);
        Game.Near(new Vector2(3, 10), steps[0].motion);
        // Each step moves by its own motion times 0.02, and the motion shrinks from step to step.
        Game.Near(steps[0].position + steps[1].motion * 0.02f, steps[1].position);
        Assert.True(steps[1].motion.magnitude < steps[0].motion.magnitude);
        // Lookups outside the queue clamp to its ends. At -1 s the first step is returned. At 1000
        // s, far past the 80 s that 4000 steps of 0.02 cover, the last step is returned.
        Assert.Equal(steps[0].position, ball.GetPredictedPosition(-1));
        Assert.Equal(steps[3999].position, ball.GetPredictedPosition(1000));

        // After one frame the queue must still hold 4000 steps. Its head must be the old second
        // step, so the ball followed its own prediction.
        Game.Play(game, "0.02");
        Assert.Equal(4000, ball.predictions.Count);
        Assert.Equal(steps[1].position, ball.predictions.Peek().position);
    }

    [Fact]
    public void ComboDistanceCountsOnlyNewWholeUnitsOfHeight()
    {
        GameManager game = Game.Start("0.1");
        int DistanceAt(float y)
        {
            game.activePlayer.transform.position = new Vector2(0, y);
            Game.Play(game, "0.02");
            return game.comboDistance;
        }

        // The distance follows the highest whole unit reached. Going 3.5 then 6.5 adds three units
        // at once; 2.5 and 6.6 add nothing; 7.5 adds one.
        Assert.Equal(3, DistanceAt(3.5f));
        Assert.Equal(6, DistanceAt(6.5f));
        Assert.Equal(6, DistanceAt(2.5f));
        Assert.Equal(6, DistanceAt(6.6f));
        Assert.Equal(7, DistanceAt(7.5f));
    }

    [Fact]
    public void HalvingTheComboDistanceRoundsTheLossDown()
    {
        GameManager game = Game.Start("0.02");

        game.SetComboDistance(7);
        // Halving 7 loses 3.5 rounded down to 3, leaving 4. Halving 1 loses 0 but still prints
        // COMBO HALVED.
        game.LoseHalfComboDistance();
        Assert.Equal(4, game.comboDistance);
        game.SetComboDistance(1);
        game.LoseHalfComboDistance();
        Assert.Equal(1, game.comboDistance);
        Assert.Equal(2, Game.Times("COMBO HALVED").Count);
        // A distance of 0 prints no popup, so the count stays at 2.
        game.SetComboDistance(0);
        game.LoseHalfComboDistance();
        Assert.Equal(2, Game.Times("COMBO HALVED").Count);
    }

    [Fact]
    public void CashingInScoresDistanceTimesMultiplierWithASoundByTier()
    {
        GameManager game = Game.Start("0.02");
        int Cash(int distance, int multiplier)
        {
            game.SetComboDistance(distance);
            game.SetComboMultiplier(multiplier);
            int before = game.score;
            game.CashInCombo();
            return game.score - before;
        }

        // A multiplier of 0 scores nothing, keeps the distance of 50 and shows no CASHED popup.
        Assert.Equal(0, Cash(50, 0));
        Assert.Equal(50, game.comboDistance);
        Assert.Empty(Game.Times("CASHED"));
        // A distance of 5 times a multiplier of 2 scores 10 and plays no cash-in sound.
        Assert.Equal(10, Cash(5, 2));
        Assert.Empty(Game.Times("sound comboCashIn"));
        // Scores of 11, 101, 1001, 10001 and 100001 each play the sound of tier 1 to 5. Single
        // over the whole output means each tier sounded exactly once.
        for (int tier = 1; tier <= 5; tier++)
        {
            Cash((int)System.Math.Pow(10, tier) + 1, 1);
            Assert.Single(Game.Times($"sound comboCashIn{tier}Sound"));
        }
        // After each cash-in both the distance and the multiplier are back to 0.
        Assert.Equal(0, game.comboDistance + game.comboMultiplier);
    }

    [Fact]
    public void PlayerConstantsBlendMinToMaxByStatWithDragFromMax()
    {
        GameManager game = Game.Start("0.02");
        // Changing the maximum constants before setting the stats shows that the generated set is
        // rebuilt from them.
        game.playerConstants_max.dragCoefficient_linear = 7;

        game.SetPlayerStat(PlayerStatTypes.Velocity, 0.25f);
        game.SetPlayerStat(PlayerStatTypes.Agility, 1.5f);
        PlayerConstants constants = game.playerConstants_generated;
        // A velocity stat of 0.25 blends walk speed from 8 to 12 as 6 + 3 = 9 and sprint speed
        // from 10 to 15 as 7.5 + 3.75 = 11.25.
        Assert.Equal(8 * 0.75f + 12 * 0.25f, constants.walkVelocity, 4);
        Assert.Equal(10 * 0.75f + 15 * 0.25f, constants.sprintVelocity, 4);
        // An agility of 1.5 is clamped to 1, which gives the full maximum change rate of 30.
        Assert.Equal(1f, game.GetPlayerStat(PlayerStatTypes.Agility));
        Assert.Equal(30f, constants.maxChangeMPS, 4);
        // The linear drag comes straight from the maximum set, 7, even though velocity is only
        // 0.25.
        Assert.Equal(7f, constants.dragCoefficient_linear);
        Assert.Equal(0.12f, constants.ballTouchWeight_walk);
        // Each SetPlayerStat call plays the upgrade sound once.
        Assert.Equal(2, Game.Times("sound upgradeStatSound").Count);
    }

    [Fact]
    public void AStatAboveEightTenthsIsNotOffered()
    {
        GameManager game = Game.Start("0.02");

        game.SetPlayerStat(PlayerStatTypes.Velocity, 0.9f);
        game.SetPlayerStat(PlayerStatTypes.Agility, 0.8f);
        Game.Play(game, "0.02");
        var stations = Game.All<UpgradeScript>(game.transform);
        // A stat at 0.9 is greyed to 0.5 red on its station. A stat of exactly 0.8 is still
        // offered at full red, so only values above 0.8 are excluded.
        Assert.Equal(0.5f, stations.Single(s => s.statType == PlayerStatTypes.Velocity).caption.color.r);
        Assert.Equal(1f, stations.Single(s => s.statType == PlayerStatTypes.Agility).caption.color.r);
    }

    [Fact]
    public void ADistrictSpawnsSixSectionsAheadThenRemovesThemBehind()
    {
        GameManager game = Game.Start("0.02");
        TestDistrict district = Object.Instantiate(game.testDistrictPrefab);
        district.gameManager = game;
        district.startPositionY = 1000;

        // At height 1000, the district's start, only the upgrade section exists.
        district.HandleSections(1000);
        Assert.IsType<UpgradeSection>(Game.All<ISection>(district.transform).Single());
        // The second section appears between heights 1036 and 1037 and is placed at 1048.
        district.HandleSections(1036);
        Assert.Single(Game.All<ISection>(district.transform));
        district.HandleSections(1037);
        Assert.Equal(2, Game.All<ISection>(district.transform).Count);
        Assert.Equal(1048f, Game.All<ISection>(district.transform)[1].transform.position.y);
        // The upgrade section survives at 1057.5 and goes at 1058.5. Removal goes through the
        // queued Destroy, so a frame is played before each check.
        district.HandleSections(1057.5f);
        Game.Play(game, "0.02");
        Assert.Single(Game.All<UpgradeSection>(district.transform));
        district.HandleSections(1058.5f);
        Game.Play(game, "0.02");
        Assert.Empty(Game.All<UpgradeSection>(district.transform));
        Assert.False(district.AllSectionsVisited());

        // A jump to 5000 leaves five sections and every section marked visited.
        district.HandleSections(5000);
        Assert.Equal(5, Game.All<ISection>(district.transform).Count);
        Assert.True(district.AllSectionsVisited());
        Game.Play(game, "0.02");
        // At 10000 every section is removed. The highest section top falls back to the district's
        // start of 1000.
        district.HandleSections(10000);
        Assert.Empty(Game.All<ISection>(district.transform));
        Assert.Equal(1000f, district.CalculateHighestSectionTopY());
    }

    [Fact]
    public void EachNewDistrictIsHarderByATenthUpToOne()
    {
        GameManager game = Game.Start("0.02");

        // Twelve jumps of 500 units upward, with a frame after each, must produce enough new
        // districts that a tenth per district would pass 1. The last one is held at 1.
        for (int i = 1; i <= 12; i++)
        {
            game.activePlayer.transform.position = new Vector2(0, 500 * i);
            Game.Play(game, "0.02");
        }
        Assert.Equal(1f, Game.All<TestDistrict>(game.transform).Last().difficultyFactor);
    }

    [Fact]
    public void ALatticeSpawnsItsWholeGridAndAGravitonAtEveryDifficulty()
    {
        GameManager game = Game.Start("0.02");
        // The grid size is private, so it is read by reflection after each spawn.
        FieldInfo amountX = typeof(LatticeSection).GetField("amountX", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo amountY = typeof(LatticeSection).GetField("amountY", BindingFlags.Instance | BindingFlags.NonPublic);

        for (int draw = 0; draw < 300; draw++)
        {
            LatticeSection lattice = Object.Instantiate(game.testDistrictPrefab.latticeSectionPrefab);
            lattice.gameManager = game;
            // The difficulty cycles through 0, 0.05 and so on up to 1 over the 300 draws. Every
            // spawn must add the whole grid, amountX × amountY, plus one graviton.
            lattice.SetDifficulty(draw % 21 / 20f);
            int before = game.enemyContainer.transform.childCount;
            lattice.SpawnObjects();
            Assert.Equal((int)amountX.GetValue(lattice) * (int)amountY.GetValue(lattice) + 1, game.enemyContainer.transform.childCount - before);
        }
    }

    [Fact]
    public void APlayerTouchesTheBallAgainOnlyAfterTheCooldown()
    {
        GameManager game = Game.UntilFirstTouch("up");
        void KeepBallAtPlayer(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                game.activeBall.GetComponent<BallController>().SetPosition(game.activePlayer.transform.position);
                Game.Play(game, "0.02 up");
            }
        }

        // The ball is kept on the player for 16 frames, 0.32 s after the first touch, and no
        // second touch must occur. By 19 frames, 0.38 s, a second touch must have happened, so the
        // cooldown ends between the two.
        KeepBallAtPlayer(16);
        Assert.Single(Game.Times("sound playerTouchSound"));
        KeepBallAtPlayer(3);
        Assert.Equal(2, Game.Times("sound playerTouchSound").Count);
    }

    [Fact]
    public void APlayerTouchDisarmsABallThatAnEnemyHit()
    {
        GameManager game = Game.Start("0.5 up");
        GameObject ball = game.activeBall;
        // A projectile 0.6 above the ball, moving right at 10, crosses the ball within the next
        // frames.
        Game.Spawn(game, game.testDistrictPrefab.diagonalRainSectionPrefab.projectileEnemyPrefab, ball.transform.position + new Vector3(0, 0.6f, 0))
            .desiredMovement = new Vector2(10, 0);

        Game.Play(game, "0.04 up");
        // The hit turns the ball red, with red 1 and green 0, and halves the combo once.
        Assert.Equal(new[] { 1f, 0f }, new[] { ball.GetComponent<SpriteRenderer>().color.r, ball.GetComponent<SpriteRenderer>().color.g });
        Assert.Single(Game.Times("COMBO HALVED"));
        Game.Play(game, "1 up");
        // A second of dribbling up must disarm the ball: green returns to 1, every progress radial
        // is hidden and the same ball is still the active one.
        Assert.Equal(1f, ball.GetComponent<SpriteRenderer>().color.g);
        Assert.All(ball.GetComponent<BallController>().radialProgressBar.GetComponent<BallRadialProgressBar>().progressRadials, radial => Assert.False(radial.activeSelf));
        Assert.Same(ball, game.activeBall);
    }

    [Fact]
    public void AnExplosiveIsArmedOnlyByItsFirstCall()
    {
        GameManager game = Game.Start("0.02");
        ProjectileEnemy prefab = game.testDistrictPrefab.diagonalRainSectionPrefab.projectileEnemyPrefab;
        ProjectileEnemy enemy = Game.Spawn(game, prefab, new Vector2(20, 5));
        ProjectileEnemy other = Game.Spawn(game, prefab, new Vector2(25, 5));

        // The second call, with no delay and a value of 20, must change nothing. The enemy lasts
        // beyond 0.4 s and is gone by 0.6. The neighbour 5 units away keeps its colliders.
        enemy.GetComponent<Explosive>().Explode(0.5f, 3);
        enemy.GetComponent<Explosive>().Explode(0, 20);
        Game.Play(game, "0.4");
        Assert.True(enemy);
        Game.Play(game, "0.2");
        Assert.False(enemy);
        Assert.NotEmpty(other.GetComponents<Collider2D>());
    }
}
