/*
 * Tests the game's rules by building objects or starting a level, driving frames, time and input
 * through the GameTest harness, and then checking component state and captured output. The score
 * test calls ScoreManager directly. The combat tests freeze the level's enemies, place the player
 * or a new enemy, and let held input and elapsed time move the controller and weapons.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests : GameTest
{
    /// <summary>
    /// Sits on the parent so the test can count the death notice that the child's Health passes
    /// upward.
    /// </summary>
    private class DeathReceiver : MonoBehaviour
    {
        public int Deaths;

        private void OnDeath()
        {
            Deaths++;
        }
    }

    [Fact]
    public void ComboCountsOnlyWhileRecordingAndBanksOnlyAWonLevel()
    {
        ScoreManager score = new GameObject("Managers").AddComponent<ScoreManager>();
        // Runs one frame so the new manager starts up before any combo calls.
        Engine.Frame();

        // This hit comes before StartCombo, so it must not count. The combo is 100 + 50 + 25 =
        // 175, doubled to 350.
        score.HitComboStep();
        score.StartCombo();
        score.HitComboStep();
        score.BounceComboStep();
        score.SlideComboStep();
        Assert.Equal((100 + 50 + 25) * 2, score.ComboScore);
        score.EndCombo();
        // This hit comes after EndCombo and must not count. LevelScore 350 shows that ending the
        // combo banked it.
        score.HitComboStep();
        Assert.Equal(350, score.LevelScore);

        // Passing true moves 350 into TotalScore. The next level's combo is cleared with false, so
        // it never reaches the total.
        score.ClearLevelScore(true);
        score.StartCombo();
        score.SlideComboStep();
        score.EndCombo();
        score.ClearLevelScore(false);
        Assert.Equal((0, 350), (score.LevelScore, score.TotalScore));
    }

    [Fact]
    public void FadeEndsAfterItsSecondsInUnscaledTime()
    {
        GameObject gameObject = new GameObject("Fader");
        Fader fader = gameObject.AddComponent<Fader>();
        fader.FadeImage = gameObject.AddComponent<Image>();
        Engine.Frame();
        int completed = 0;
        fader.OnComplete += () => completed++;

        // At a time scale of 0.1, a fade on scaled time would take 5 s. Finishing by 0.55 s proves
        // it runs on unscaled time.
        Time.timeScale = 0.1f;
        fader.FadeOut(0.5f);
        Engine.Run(0.45f);
        Assert.True(fader.IsFading);
        Engine.Run(0.1f);
        Assert.Equal((1, false, 1f), (completed, fader.IsFading, fader.FadeImage.color.a));
    }

    [Fact]
    public void HealthSendsDeathUpwardsAtZero()
    {
        GameObject parent = new GameObject("Parent");
        DeathReceiver receiver = parent.AddComponent<DeathReceiver>();
        GameObject child = new GameObject("Child");
        child.transform.parent = parent.transform;
        Health health = child.AddComponent<Health>();
        // Two points: the first hit leaves 1 with no death, and the second reaches zero.
        health.health = 2;

        health.OnTakeDamage(1);
        Assert.Equal(0, receiver.Deaths);
        health.OnTakeDamage(1);
        Assert.Equal(1, receiver.Deaths);
    }

    [Theory]
    [InlineData(2.5f, 50)]
    [InlineData(1.6f, 25)]
    public void WalkStopsAtAPillarAndADashBouncesOffItHeadOnOrSlidesAlong(float x, int score)
    {
        StartLevel();
        FreezeEnemies();
        Player player = Find<Player>("Player");
        PlayerController controller = player.GetComponent<PlayerController>();
        // x = 2.5 is the head-on case, which bounces for 50 and ends facing -z. x = 1.6 slides for
        // 25 and ends more than 0.5 left of its start.
        player.transform.position = new Vector3(x, 0, 0);

        Input.Axes["Vertical"] = 1;
        Engine.Run(1);
        Input.Axes.Clear();
        Assert.InRange(player.transform.position.z, 1, 3);

        Input.Buttons.Add("Attack");
        // Holding Attack for 0.3 s charges. Releasing it starts the dash with the weapon out, and
        // the dash is over 0.3 s later.
        Engine.Run(0.3f);
        Assert.True(controller.isCharging);
        Input.Buttons.Clear();
        Engine.Run(0.1f);
        Assert.True(player.Weapon.gameObject.activeSelf);
        Engine.Run(0.3f);

        Assert.False(player.Weapon.gameObject.activeSelf);
        Assert.Equal(score, ScoreManager.Instance.LevelScore);
        Assert.True(x == 2.5f ? player.transform.forward.z < -0.9f : player.transform.position.x < x - 0.5f);
    }

    [Fact]
    public void EnemyL2BlocksAFrontalStrikeAndKnocksThePlayerBackButNotOneFromBehind()
    {
        StartLevel();
        FreezeEnemies();
        Player player = Find<Player>("Player");
        EnemyL2 enemy = Scenes.MakeEnemy<EnemyL2>("Guard", new Vector3(0, 0, 4), 180);
        Engine.Frame();

        // The enemy is rotated 180 to face the player, so the strike is blocked, its health stays
        // 3 and the player is pushed back.
        Hold("Attack", 0.5f);
        Engine.Run(0.3f);
        Assert.Equal(3, enemy.HealthPoints);
        Assert.Contains("EnemySwordBlock", Output.ToString());
        Assert.InRange(player.transform.position.z, -1, 0.5f);
        Assert.False(player.Weapon.gameObject.activeSelf);

        // Identity rotation turns the enemy away, and DebugNoMove stops it turning back, so the
        // strike lands.
        enemy.transform.rotation = Quaternion.identity;
        enemy.DebugNoMove = true;
        Hold("Attack", 0.5f);
        Engine.Run(0.3f);
        Assert.Equal(2, enemy.HealthPoints);
    }

    [Fact]
    public void WeaponsThatMeetParryBothOwnersAndTheEnemyStaggers()
    {
        StartLevel();
        FreezeEnemies();
        Player player = Find<Player>("Player");
        EnemyL1 enemy = Scenes.MakeEnemy<EnemyL1>("Duelist", new Vector3(0, 0, 2.5f), 180);
        Engine.Frame();

        // The two weapons are 2.5 apart and both active in the same frame, so they meet. Both
        // owners keep full health, 5 and 3.
        player.Weapon.Activate();
        enemy.Weapon.Activate();
        Engine.Frame();

        Assert.Contains("EnemyParry", Output.ToString());
        Assert.Contains("Duelist (EnemyL1) : Stagger", Output.ToString());
        Assert.False(enemy.Weapon.gameObject.activeSelf);
        Assert.Equal((5, 3), (player.HealthPoints, enemy.HealthPoints));
    }
}
