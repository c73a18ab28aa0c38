/*
 * Drives the example's scenes through whole play sequences by pressing virtual buttons and axes
 * and running the engine for set spans of game time, then checks the loaded scenes, the printed
 * log and sound lines, the text labels and component state. Each test starts from the engine that
 * GameTest resets, most with StartLevel, which leaves Game and Level1 loaded. Many call
 * FreezeEnemies so that only the enemies a test places or moves will act. Some checks read the
 * order of Output, so a change to what the game prints can break them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs, over the example's scenes.
/// </summary>
public class JobsTests : GameTest
{
    [Fact]
    public void IntroRotatesHelpThenAKeyPlaysTheCutsceneIntoTheGame()
    {
        SceneManager.LoadScene("IntroMenu");
        Engine.Run(1.2f);
        Assert.Equal("Walk with the Horizontal and Vertical axes", Text("Help"));
        // The help line changes within these ten further seconds of running.
        Engine.Run(10);
        Assert.Equal("Hold Attack to charge, release it to dash", Text("Help"));

        Hold("Submit", 0.1f);
        Engine.Run(3.5f);
        Assert.Equal("Panel2", Find<Image>("CutsceneImage").sprite.name);
        // The SwordStinger event is not printed within 3.6 seconds of the key press (0.1 held plus
        // 3.5 run), but it is by 5.6 seconds.
        Assert.DoesNotContain("SwordStinger", Output.ToString());
        Engine.Run(2);
        Assert.Contains("SwordStinger", Output.ToString());
        Engine.Run(3);
        Assert.Equal("Game,Level1", LoadedScenes());
    }

    [Fact]
    public void AKeyDuringTheCutsceneSkipsStraightToTheGame()
    {
        SceneManager.LoadScene("IntroMenu");
        Engine.Run(1.2f);
        Hold("Submit", 0.1f);
        Engine.Run(2.5f);
        // A second press during the cutscene must reach the game before SwordStinger is ever
        // printed, as the last assert checks.
        Hold("Submit", 0.1f);
        Engine.Run(1.2f);

        Assert.Equal("Game,Level1", LoadedScenes());
        Assert.DoesNotContain("SwordStinger", Output.ToString());
    }

    [Fact]
    public void GameLoadsLevel1BesideItAndItsEnemiesWander()
    {
        StartLevel();
        Assert.Equal("Game,Level1", LoadedScenes());
        Assert.Contains("Scene_01", Output.ToString());
        Assert.Equal(2, LevelController.Instance.Enemies.Count);

        LevelController live = LevelController.Instance;
        // Destroy takes effect at the frame's end, so Engine.Frame runs before the check that the
        // spare controller has not replaced the live Instance.
        Object.Destroy(new GameObject("Spare").AddComponent<LevelController>().gameObject);
        Engine.Frame();
        Assert.Same(live, LevelController.Instance);

        Vector3 start = Find<Enemy>("EnemyL1B").transform.position;
        Engine.Run(6);
        // The "name (Type)" prefix matches Object.ToString, since EnemyL1 is in the global
        // namespace and its FullName is just "EnemyL1".
        Assert.Contains("EnemyL1B (EnemyL1) : LookAround", Output.ToString());
        Assert.NotEqual(start, Find<Enemy>("EnemyL1B").transform.position);
    }

    [Theory]
    [InlineData(1, 4, "EnemySwordSwing")]
    [InlineData(3, 9, "EnemyDash")]
    public void AnEnemyThatSeesThePlayerAimsAndStrikesAndTheHUDHidesAHealthIcon(int kind, float distance, string sound)
    {
        StartLevel();
        FreezeEnemies();
        Vector3 position = new Vector3(0, 0, distance);
        Enemy enemy = kind == 1 ? Scenes.MakeEnemy<EnemyL1>("Hunter", position, 180) : Scenes.MakeEnemy<EnemyL3>("Hunter", position, 180);
        Engine.Run(6);

        Assert.Contains("Hunter (EnemyL" + kind + ") : Aim", Output.ToString());
        Assert.Contains(sound, Output.ToString());
        // One strike costs one point here: the player starts at 5, as the losing test shows, so it
        // ends at 4, with the first HUD icon hidden and the second still shown.
        Assert.Equal(4, Find<Player>("Player").HealthPoints);
        Assert.False(HUDController.Instance.health[0].enabled);
        Assert.True(HUDController.Instance.health[1].enabled);
    }

    [Fact]
    public void AnEnemyThatBreaksOffItsAttackAtAnObstaclePutsItsWeaponAway()
    {
        StartLevel();
        FreezeEnemies();
        Enemy enemy = Scenes.MakeEnemy<EnemyL1>("Hunter", new Vector3(0, 0, 4), 180);
        // Bounded at ten seconds of frames, so an enemy that never attacks fails the test.
        for (int frame = 0; frame < 600 && !Output.ToString().Contains("Hunter (EnemyL1) : Attacking"); frame++)
        {
            Engine.Frame();
        }
        GameObject rock = new GameObject("Rock");
        rock.layer = Scenes.ObstacleLayer;
        // The rock sits one unit ahead of the attacking enemy and one unit up, on the obstacle
        // layer, so a single frame should make it break off.
        rock.transform.position = enemy.transform.position + enemy.transform.forward + Vector3.up;
        rock.AddComponent<SphereCollider>().radius = 0.2f;
        Engine.Frame();

        // TrimEnd drops the newline after the last printed line, so EndsWith checks that
        // LookAround was the very last thing logged.
        Assert.EndsWith("Hunter (EnemyL1) : LookAround", Output.ToString().TrimEnd());
        Assert.False(enemy.Weapon.gameObject.activeSelf);
    }

    [Fact]
    public void ADashThatHitsAnEnemyBuildsACombo()
    {
        StartLevel();
        FreezeEnemies();
        Enemy enemy = Find<Enemy>("EnemyL1A");
        enemy.transform.position = new Vector3(0, 0, 5);
        enemy.transform.rotation = Quaternion.identity;

        // The button is released after half a second of charge, which sets off the dash at the
        // enemy placed straight ahead at z 5.
        Hold("Attack", 0.5f);
        Engine.Run(0.3f);
        Assert.Equal(2, enemy.HealthPoints);
        // The exact float compare expects the slow-down to be precisely 0.1 just after the hit,
        // and a full 1 again two seconds later.
        Assert.Equal(0.1f, Time.timeScale);
        // Comparing tuples checks both labels in one assert and shows both values if it fails.
        Assert.Equal(("x2", "200"), (Text("Multiplier"), Text("PotentialScore")));

        Engine.Run(2);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("200", Text("Score"));
    }

    [Fact]
    public void CameraBobsIdleAndDipsWhileThePlayerCharges()
    {
        StartLevel();
        FreezeEnemies();
        Transform camera = Find<FollowCam>().Single().transform;
        Assert.InRange(camera.position.y, 8.05f, 8.2f);

        Hold("Attack", 0.9f);
        Assert.InRange(camera.position.y, 7.5f, 7.8f);

        // Two keys over four seconds play to the last key's time.
        camera.GetComponent<FollowCam>().chargeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(4, -0.8f));
        Engine.Run(1);
        Hold("Attack", 3.5f);
        // With the stub's straight-line curve, Evaluate(3.5) gives Lerp(0, -0.8, 3.5/4) = -0.7.
        Assert.InRange(camera.position.y, 7.25f, 7.35f);
    }

    [Fact]
    public void WinningEachLevelOpensItsExitAndAfterLevel3TheEndScreenLeadsBackToTheMenu()
    {
        StartLevel();
        for (int level = 1; level <= 3; level++)
        {
            // Every level is given the same 700 points, so the total is 3 × 700 = 2100 on the end
            // screen.
            ScoreManager.Instance.LevelScore = 700;
            foreach (Enemy enemy in Find<Enemy>())
            {
                enemy.Damage(3, Vector3.forward);
            }
            Engine.Run(3.5f);
            Assert.Equal(("B", "700"), (Text("Rank"), Text("LevelScore")));
            Assert.True(Find<LevelEndTrigger>().Single().triggerCollider.enabled);

            // Holds Vertical at 1 for four seconds, then clears every axis before the scene change
            // is awaited.
            Input.Axes["Vertical"] = 1;
            Engine.Run(4);
            Input.Axes.Clear();
            Engine.Run(1.1f);
            // Levels 1 and 2 lead to "Game,Level2" and "Game,Level3". Level 3 leads to "EndGame"
            // alone.
            Assert.Equal(level < 3 ? "Game,Level" + (level + 1) : "EndGame", LoadedScenes());
        }

        Assert.Equal(("You Win!", "2100"), (Text("Title"), Text("TotalScore")));
        Engine.Run(1);
        Hold("Submit", 0.1f);
        Engine.Run(3.1f);
        Assert.Equal("IntroMenu", LoadedScenes());
        // Single also checks that going back to the menu leaves exactly one active ScoreManager,
        // with its total reset to 0.
        Assert.Equal(0, Find<ScoreManager>().Single().TotalScore);
    }

    [Fact]
    public void LosingShowsTheLosePanelAndReleasingAttackRestartsTheLevel()
    {
        StartLevel();
        // Five points of damage take the player's full health of 5.
        Find<Player>("Player").Damage(5, Vector3.forward);
        Engine.Frame();
        Assert.Contains(Text("LoseLabel"), HUDController.Instance.LoseMessages);

        Hold("Attack", 4.5f);
        Engine.Run(2.2f);
        Assert.Equal("Game,Level1", LoadedScenes());
        Assert.Equal(5, Find<Player>("Player").HealthPoints);
        Assert.All(HUDController.Instance.health, icon => Assert.True(icon.enabled));
        // Find only returns components on objects active in the hierarchy, so this passes whether
        // the label was destroyed or only deactivated.
        Assert.DoesNotContain(Find<TMPro.TextMeshProUGUI>(), text => text.name == "LoseLabel");
    }
}
