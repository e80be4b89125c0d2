/*
 * Each test builds the example scene with Game.Start and drives it with an input script. Each
 * script line gives a duration in seconds followed by the inputs held during it. The test then
 * checks object state and the printed lines. Each printed line starts with the game time to two
 * decimals, followed by either a sound name or a text object's name and its new text. Tests match
 * these lines with Contains, or recover their times through Game.Times. Game.Start replaces the
 * shared output, so after a second Start only that game's lines are read. Game.Play returns
 * everything printed since the last Start, not just the new lines.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, each run through the example's scene and an input script.
/// </summary>
public class JobTests
{
    [Fact]
    public void ARoundStartsWithThreePlayersZeroedStatsAndTheOpeningPopup()
    {
        // One 0.02 s frame lets the scene run its start-up before anything is checked.
        GameManager game = Game.Start("0.02");

        Game.Near(new Vector2(0, 0), game.activePlayer.transform.position);
        Game.Near(new Vector2(-2.4f, -0.4f), game.supportLeftPlayer.transform.position);
        Game.Near(new Vector2(2.4f, -0.4f), game.supportRightPlayer.transform.position);
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { PlayerStatTypes.Velocity, PlayerStatTypes.Agility, PlayerStatTypes.BallControl }.Select(game.GetPlayerStat));
        // With every stat at zero, each public field of the generated constants must equal the
        // minimum set, so any field added to PlayerConstants is checked as well.
        foreach (var field in typeof(PlayerConstants).GetFields())
        {
            Assert.Equal(field.GetValue(game.playerConstants_min), field.GetValue(game.playerConstants_generated));
        }
        string output = Game.Output.ToString();
        Assert.Contains("text ScoreText: SCORE: 0", output);
        Assert.Contains("text ComboDistanceText: 0", output);
        Assert.Contains("text ComboMultiplierText: 0", output);
        // The TMP_Text stub prints newlines as a backslash and n, which is why the expected popup
        // text holds that pair rather than a line break.
        Assert.Contains("text Popup(Clone): DRIBBLE UPWARDS,\\nPASS TO CASH COMBO", output);
    }

    [Fact]
    public void TheBallStartsAheadOfThePlayerSlowsAlongItsPredictionAndIsReplacedWhenDestroyed()
    {
        GameManager game = Game.Start("0.04");
        GameObject ball = game.activeBall;
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();

        // The expected y of 1.34 is the 1.25 start above the player plus one 0.02 s step at 4.5
        // per second.
        Game.Near(new Vector2(0, 1.25f + 4.5f * 0.02f), ball.transform.position);
        Game.Near(new Vector2(0, 4.5f), body.velocity);
        // The position predicted now for 0.2 s ahead must match where the ball actually is after
        // playing 0.2 s. A speed below the starting 4.5 shows that drag slowed it on the way.
        Vector2 predicted = ball.GetComponent<BallController>().GetPredictedPosition(0.2f);
        Game.Play(game, "0.2");
        Game.Near(predicted, ball.transform.position);
        Assert.True(body.velocity.magnitude < 4.4f);

        // Destroy only queues the ball, so frames must run before it is gone. The != comparison
        // treats a destroyed ball as missing, so a fresh live ball must have replaced it.
        Object.Destroy(ball);
        Game.Play(game, "0.04");
        Assert.True(game.activeBall && game.activeBall != ball);
    }

    [Fact]
    public void TheUserPlayerDribblesTheBallInTheInputDirectionWithACooldown()
    {
        GameManager game = Game.Start("3 up right");

        // Each touch prints a playerTouchSound line. Consecutive pairs from Zip must be over 0.35
        // s apart; touches at 0.10, 0.50 and 0.90 would give gaps of 0.40 and pass.
        var touches = Game.Times("sound playerTouchSound");
        Assert.True(touches.Count >= 4);
        Assert.All(touches.Zip(touches.Skip(1)), pair => Assert.True(pair.Second - pair.First > 0.35f));
        // Three seconds of up-right must carry the ball past 5 on both axes while it stays within
        // 3 units of the player, so the player keeps dribbling rather than kicking it away.
        Assert.True(game.activeBall.transform.position.x > 5 && game.activeBall.transform.position.y > 5);
        Assert.True((game.activeBall.transform.position - game.activePlayer.transform.position).magnitude < 3);
        // With sprint held, the first touch must send the ball at 10 × 1.18 = 11.8 per second,
        // compared to three decimals. Without sprint the speed must differ, so sprint alone
        // changes the kick.
        Assert.Equal(10 * 1.18f, Game.UntilFirstTouch("up sprint").activeBall.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Assert.NotEqual(10 * 1.18f, Game.UntilFirstTouch("up").activeBall.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
    }

    [Fact]
    public void EachNewWholeUnitOfHeightAddsOneToTheComboDistance()
    {
        GameManager game = Game.Start("3 up");

        // Climbing straight up, the combo distance must equal the floor of the player's height,
        // e.g. 7.8 gives 7. The last ComboDistanceText line printed must show that same value.
        Assert.Equal(Mathf.FloorToInt(game.activePlayer.transform.position.y), game.comboDistance);
        Assert.EndsWith("text ComboDistanceText: " + game.comboDistance, Game.Output.ToString().Split('\n').Last(line => line.Contains("ComboDistanceText")));
    }

    [Fact]
    public void PassedEnemiesRaiseTheComboMultiplier()
    {
        GameManager game = Game.Start("1");
        TestDistrict district = game.testDistrictPrefab;
        // Enemies 5 units below the player already lie behind it. This lets them count as passed
        // within the 0.04 s played.
        Vector2 below = (Vector2)game.activePlayer.transform.position + new Vector2(0, -5);

        // Game.Spawn sets only the position and the game managers, so the homebound enemy's
        // centerPoint is also set to the spot where it was placed.
        Game.Spawn(game, district.latticeSectionPrefab.homeboundEnemyPrefab, below).centerPoint = below;
        Game.Spawn(game, district.diagonalRainSectionPrefab.projectileEnemyPrefab, below);
        Game.Spawn(game, district.seekerSectionPrefab.simpleSeekerEnemy4wayPrefab, below);
        Game.Spawn(game, district.dasherSectionPrefab.simpleDasherEnemy8wayPrefab, below);
        Game.Play(game, "0.04");

        // Together the four enemy kinds must take the multiplier from 0 to 12, and the HUD must
        // print that value.
        Assert.Equal(12, game.comboMultiplier);
        Assert.Contains("text ComboMultiplierText: 12", Game.Output.ToString());
    }

    [Fact]
    public void APassCashesTheComboAndHandsControlToTheSupportOnThatSide()
    {
        // Ten seconds of climbing build up a combo, then fire1 is pressed.
        GameManager game = Game.Start("1\n4 up\n2 up right\n4 up\n0.2 up fire1");
        GameObject user = game.activePlayer;
        GameObject support = game.supportRightPlayer;
        // The next three seconds of up-right give the pass time to play out before the checks.
        string output = Game.Play(game, "3 up right");

        // Single requires exactly one pass in the whole output. The cash popup, cash sound, score
        // text and reset multiplier text must all carry that same time stamp, so cashing happens
        // in the pass's frame. The popup shows the whole score because the score was 0 before this
        // pass.
        float passedAt = Game.Times("sound playerPassSound").Single();
        Assert.Contains($"{passedAt:0.00} text Popup(Clone): CASHED +{game.score}", output);
        Assert.Contains($"{passedAt:0.00} sound comboCashIn2Sound", output);
        Assert.Contains($"{passedAt:0.00} text ScoreText: SCORE: {game.score}", output);
        Assert.Contains($"{passedAt:0.00} text ComboMultiplierText: 0", output);
        // An explosion must sound 0.5 s after the pass, within 0.03 s. The old user player must
        // then be gone.
        Assert.Contains(Game.Times("sound explosionSound"), time => System.Math.Abs(time - passedAt - 0.5f) < 0.03f);
        // The right support becomes the user-controlled active player, and the camera now follows
        // it. A new computer-controlled player fills the right support slot.
        Assert.Same(game.activePlayer, game.gameCamera.GetComponent<FollowObject>().subject);
        Assert.False(user);
        Assert.Same(support, game.activePlayer);
        Assert.NotNull(game.activePlayer.GetComponent<PlayerUserController>());
        Assert.NotSame(support, game.supportRightPlayer);
        Assert.NotNull(game.supportRightPlayer.GetComponent<PlayerComputerController>());
    }

    [Fact]
    public void AnEnemyHitLightsTheFuseAndAnUnreachedBallExplodesAndFailsTheCombo()
    {
        // The script climbs, sprints, then turns left with fire1. The following two idle seconds
        // leave the ball unreached after the enemy hit.
        GameManager game = Game.Start("6 up\n1 up sprint\n1 up left fire1\n0.3 up");
        GameObject ball = game.activeBall;
        GameObject user = game.activePlayer;
        Game.Play(game, "2");

        // The enemy hit prints COMBO HALVED between 1.59 and 2 s before the FAILED popup, which is
        // the length of the fuse. At the FAILED time the combo-lose and explosion sounds play, the
        // old ball is gone, a new ball exists and another player is active.
        float failedAt = Game.Times("text Popup(Clone): FAILED -").Single();
        Assert.Contains(Game.Times("text Popup(Clone): COMBO HALVED"), time => time > failedAt - 2f && time < failedAt - 1.59f);
        Assert.Contains($"{failedAt:0.00} sound comboLoseSound", Game.Output.ToString());
        Assert.Contains($"{failedAt:0.00} sound explosionSound", Game.Output.ToString());
        Assert.False(ball);
        Assert.True(game.activeBall);
        Assert.NotSame(user, game.activePlayer);
    }

    [Fact]
    public void AnExplosionSoundsPushesAndArmsNearbyEnemiesAndLeavesFadingDebris()
    {
        GameManager game = Game.Start("0.1");
        HomeboundEnemy prefab = game.testDistrictPrefab.latticeSectionPrefab.homeboundEnemyPrefab;
        HomeboundEnemy first = Game.Spawn(game, prefab, new Vector2(10, 5));
        HomeboundEnemy near = Game.Spawn(game, prefab, new Vector2(15, 5));
        HomeboundEnemy far = Game.Spawn(game, prefab, new Vector2(40, 5));

        // Explode with its default arguments is called at game time 0.10. The explosion sound line
        // must carry 0.10, not a time after the 0.04 s played, and the exploded enemy must be
        // gone.
        first.GetComponent<Explosive>().Explode();
        Game.Play(game, "0.04");
        Assert.Contains("0.10 sound explosionSound 0.35", Game.Output.ToString());
        Assert.False(first);
        var debris = Game.All<SpriteRenderer>(game.debrisContainer.transform);
        // The debris count is taken from the SpriteRenderers under the debris container: exactly
        // seven pieces.
        Assert.Equal(7, debris.Count);
        // The near enemy, 5 units to the right, must be pushed right at over 3 per second.
        // GetComponents skips destroyed components, so an empty collider list means its colliders
        // were removed.
        Assert.True(near.GetComponent<Rigidbody2D>().velocity.x > 3);
        Assert.Empty(near.GetComponents<Collider2D>());

        // Within another half second the armed near enemy must have exploded too, while the one 30
        // units away is untouched. The debris still present must have faded below 0.6 alpha.
        Game.Play(game, "0.5");
        Assert.False(near);
        Assert.True(far);
        Assert.All(debris.Where(piece => piece), piece => Assert.True(piece.color.a < 0.6f));
        // By about 2.1 s after the explosion every piece of debris must have left the container.
        Game.Play(game, "1.5");
        Assert.Equal(0, game.debrisContainer.transform.childCount);
    }

    [Fact]
    public void EnteringAnUpgradeStationRaisesItsStatAndForfeitsTheOthers()
    {
        // Climbing for 3 s passes through the upgrade stations.
        GameManager game = Game.Start("3 up");
        var stations = Game.All<UpgradeScript>(game.transform);

        // The captions print in the first frame, at 0.02, so the stations are created with the
        // scene.
        Assert.Contains("0.02 text Caption: VELOCITY", Game.Output.ToString());
        Assert.Contains("0.02 text Caption: AGILITY", Game.Output.ToString());
        Assert.Contains("0.02 text Caption: BALL CONTROL", Game.Output.ToString());
        // Exactly one upgrade is taken. Agility becomes 0.2 and the other two stats stay at 0.
        Assert.Single(Game.Times("sound upgradeStatSound"));
        Assert.Equal(0.2f, game.GetPlayerStat(PlayerStatTypes.Agility));
        Assert.Equal(0f, game.GetPlayerStat(PlayerStatTypes.Velocity) + game.GetPlayerStat(PlayerStatTypes.BallControl));
        // maxChangeMPS blends its minimum 18 toward its maximum 30 by the 0.2 agility: 14.4 + 6 =
        // 20.4.
        Assert.Equal(18f * 0.8f + 30f * 0.2f, game.playerConstants_generated.maxChangeMPS, 4);
        // The two stations not entered are greyed to 0.5 red and green.
        Assert.Equal(2, stations.Count(station => station.GetComponent<SpriteRenderer>().color.r == 0.5f && station.GetComponent<SpriteRenderer>().color.g == 0.5f));
    }

    [Fact]
    public void DistrictsStreamSectionsAheadOfThePlayerOverATintedBackground()
    {
        GameManager game = Game.Start("0.04");
        TestDistrict district = Game.All<TestDistrict>(game.transform).Single();

        // At the start the district holds only its upgrade section.
        Assert.IsType<UpgradeSection>(Game.All<ISection>(district.transform).Single());
        Game.Play(game, "6 up");
        var sections = Game.All<ISection>(district.transform);
        // After 6 s of climbing a second section must exist, of lattice or diagonal-rain kind,
        // placed at y 48.
        Assert.Equal(2, sections.Count);
        Assert.True(sections[1] is LatticeSection || sections[1] is DiagonalRainSection);
        Assert.Equal(48f, sections[1].transform.position.y);
        Color tint = district.background.GetComponent<SpriteRenderer>().color;
        // The background tint keeps full alpha with no colour channel above 0.5.
        Assert.True(tint.r <= 0.5f && tint.g <= 0.5f && tint.b <= 0.5f && tint.a == 1);
        // The background follows the camera's height rounded to a whole unit, never below 60. A
        // camera at y 30 gives 60; a camera at 72.4 gives 72.
        Assert.Equal(Mathf.Round(Mathf.Max(60, game.gameCamera.transform.position.y)), district.background.transform.position.y);
    }

    [Fact]
    public void EachSectionSpawnsItsObjectsIntoTheEnemyContainer()
    {
        GameManager game = Game.Start("0.04");
        TestDistrict district = game.testDistrictPrefab;
        // Counts the children that SpawnObjects adds to the enemy container. It also asserts that
        // no enemy ends up under the section itself.
        int Spawned(ISection section)
        {
            int before = game.enemyContainer.transform.childCount;
            section.gameManager = game;
            section.SpawnObjects();
            Assert.Empty(Game.All<Enemy>(section.transform));
            return game.enemyContainer.transform.childCount - before;
        }

        Assert.Equal(2, Spawned(Object.Instantiate(district.seekerSectionPrefab)));
        Assert.Equal(2, Spawned(Object.Instantiate(district.dasherSectionPrefab)));
        Assert.Equal(3, Spawned(Object.Instantiate(district.gravitonSectionPrefab)));
        Assert.Equal(0, Spawned(Object.Instantiate(district.emptySectionPrefab)));
        DiagonalRainSection rain = Object.Instantiate(district.diagonalRainSectionPrefab);
        rain.SetDifficulty(1);
        // At difficulty 1 the rain section must spawn 25 objects, 2 × 12 + 1.
        Assert.Equal(2 * 12 + 1, Spawned(rain));
        UpgradeSection upgrades = Object.Instantiate(district.upgradeSectionPrefab);
        Assert.Equal(0, Spawned(upgrades));
        // The upgrade section spawns nothing into the enemy container. Its three stations stay
        // under the section itself.
        Assert.Equal(3, Game.All<UpgradeScript>(upgrades.transform).Count);
    }

    [Fact]
    public void EnemiesMoveKeepApartAndAreRemovedFarBelowPlayerAndBall()
    {
        GameManager game = Game.Start("0.1");
        TestDistrict district = game.testDistrictPrefab;
        ProjectileEnemy projectile = Game.Spawn(game, district.diagonalRainSectionPrefab.projectileEnemyPrefab, new Vector2(20, 10));
        // desiredMovement set by hand must become the projectile's velocity unchanged, (-3, -3).
        projectile.desiredMovement = new Vector2(-3, -3);
        GravitonEnemy graviton1 = Game.Spawn(game, district.gravitonSectionPrefab.gravitonEnemyPrefab, new Vector2(-20, 10));
        // Two gravitons start 1 unit apart; after 0.2 s they must have been pushed more than 1.1
        // apart.
        GravitonEnemy graviton2 = Game.Spawn(game, district.gravitonSectionPrefab.gravitonEnemyPrefab, new Vector2(-20, 11));
        GravitonEnemy below = Game.Spawn(game, district.gravitonSectionPrefab.gravitonEnemyPrefab, new Vector2(0, -16));
        // Gravitons at y -16 and y -14 bracket the removal cut-off below the player and ball. Only
        // the lower one must be removed.
        GravitonEnemy closer = Game.Spawn(game, district.gravitonSectionPrefab.gravitonEnemyPrefab, new Vector2(0, -14));
        Vector2 ball = game.activeBall.transform.position;
        HomeboundEnemy homebound = Game.Spawn(game, district.latticeSectionPrefab.homeboundEnemyPrefab, ball + new Vector2(1.5f, 0));
        Game.Play(game, "0.02");
        Vector2 hint = homebound.debugHint.transform.position;
        // After one frame the homebound enemy's debug hint must lie nearer the ball than the
        // enemy's spawn point, 1.5 to the right of it.
        Assert.True((hint - ball).magnitude < (hint - ball - new Vector2(1.5f, 0)).magnitude);
        Game.Play(game, "0.2");

        Game.Near(new Vector2(-3, -3), projectile.GetComponent<Rigidbody2D>().velocity);
        Assert.True(graviton2.transform.position.y - graviton1.transform.position.y > 1.1f);
        Assert.False(below);
        Assert.True(closer);
    }

    [Fact]
    public void SupportPlayersFollowTheActivePlayerAtTheirOffset()
    {
        GameManager game = Game.Start("4 up");

        // Each support must be within 2 units of the active player's position plus 12 to its own
        // side and 2 down.
        Game.Near((Vector2)game.activePlayer.transform.position + new Vector2(-12, -2), game.supportLeftPlayer.transform.position, 2);
        Game.Near((Vector2)game.activePlayer.transform.position + new Vector2(12, -2), game.supportRightPlayer.transform.position, 2);
    }

    [Fact]
    public void PopupsFadeAndSinkThenGo()
    {
        GameManager game = Game.Start("1");
        // The popup is found under the HUD by the name the Instantiate stub gives copies.
        Transform popup = game.hudDataManager.transform.Find("Popup(Clone)");

        // By 1 s the popup has started fading below full alpha and has sunk below y 0.
        Assert.True(popup.GetComponent<TextMeshProUGUI>().color.a < 1);
        Assert.True(popup.position.y < 0);
        // It must still exist at game time 5.9 and be gone by 6.1, which brackets its lifetime.
        Game.Play(game, "4.9");
        Assert.True(popup);
        Game.Play(game, "0.2");
        Assert.False(popup);
    }

    [Fact]
    public void TheCameraFollowsAheadOfTheActivePlayerWithAFieldOfViewFromTheScreenRatio()
    {
        GameManager game = Game.Start("3 up");
        Transform player = game.activePlayer.transform;
        // The expected camera target is 4 above the player plus a quarter second of the player's
        // velocity. It is checked within 2 units.
        Vector2 target = (Vector2)player.position + new Vector2(0, 4) + player.GetComponent<Rigidbody2D>().velocity * 0.25f;

        Game.Near(target, game.gameCamera.transform.position, 2);
        Assert.Equal(-10f, game.gameCamera.transform.position.z);
        // For a 1920 by 1080 screen the field of view is 80 + 60 / 1.778 × 0.2 = 80 + 6.75 =
        // 86.75.
        Assert.Equal(80f + 60f / (1920f / 1080f) * 0.2f, game.gameCamera.fieldOfView, 3);
    }

    [Fact]
    public void TheTouchPadSteersLikeTheKeysAndTheButtonsSprintAndPass()
    {
        GameManager keys = Game.Start("3 up left");
        Vector2 byKeys = keys.activeBall.transform.position;
        // A touch held at (150, 300) for 3 s must carry the ball to where three seconds of up-left
        // keys put it. The ball must end up more than 3 units to the left.
        GameManager pad = Game.Start("3 touch 150 300");
        Game.Near(byKeys, pad.activeBall.transform.position);
        Assert.True(byKeys.x < -3);

        // A touch at (1550, 150) acts as sprint: the first kick must reach the same 11.8 as the
        // sprint key.
        Assert.Equal(10 * 1.18f, Game.UntilFirstTouch("touch 1550 150").activeBall.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        // A 0.1 s touch at (1800, 150) after 1.5 s must pass exactly once. Times reads only this
        // game's output, because Start reset it.
        GameManager buttons = Game.Start("1.5\n0.1 touch 1800 150\n1");
        Assert.Single(Game.Times("sound playerPassSound"));
    }

    [Fact]
    public void AnObjectFartherThanItsMaximumDistanceFromItsSubjectIsDestroyed()
    {
        GameManager game = Game.Start("0.1");
        GameObject debrisPrefab = game.playerPrefab.GetComponent<Explosive>().debrisPrefab;
        GameObject near = Object.Instantiate(debrisPrefab, new Vector2(0, 20), Quaternion.identity);
        // The debris pieces are placed 20 and 35 units above the start, with the player near the
        // origin. After 0.04 s only the one at 35 must be gone, so the maximum distance lies
        // between 20 and 35.
        GameObject far = Object.Instantiate(debrisPrefab, new Vector2(0, 35), Quaternion.identity);
        Game.Play(game, "0.04");

        Assert.True(near);
        Assert.False(far);
    }
}
