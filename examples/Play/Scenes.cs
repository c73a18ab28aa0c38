// The host's part: the game's six scenes, built in code from the game's own classes with their
// fields set as Unity's scene files would set them. Art is blank: sprites are empty placeholders.
using System;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const int ObstacleLayer = 8;
    public const int PlayerLayer = 9;
    public const int EnemyLayer = 10;

    /// <summary>
    /// In build-index order.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("IntroMenu", IntroMenu);
        Engine.RegisterScene("Game", Game);
        Engine.RegisterScene("Level1", Level<EnemyL1>);
        Engine.RegisterScene("Level2", Level<EnemyL2>);
        Engine.RegisterScene("Level3", Level<EnemyL3>);
        Engine.RegisterScene("EndGame", EndGame);
    }

    public static void Managers()
    {
        GameObject managers = Make("Managers");
        managers.AddComponent<ScoreManager>();
        managers.AddComponent<DontDestroy>();
    }

    private static void IntroMenu()
    {
        Managers();
        MakeFader();

        GameObject cutsceneObject = Make("Cutscene");
        Cutscene cutscene = cutsceneObject.AddComponent<Cutscene>();
        Set(cutscene, "DisplayTarget", Make("CutsceneImage", cutsceneObject).AddComponent<Image>());
        Set(cutscene, "DisplayTarget2", Make("CutsceneImage2", cutsceneObject).AddComponent<Image>());
        cutscene.backgroundImage = Make("Background", cutsceneObject).AddComponent<Image>();
        // Panel is private to Cutscene, so it is made as Unity's loader would make it.
        Type panelType = typeof(Cutscene).GetNestedType("Panel", BindingFlags.NonPublic);
        Array panels = Array.CreateInstance(panelType, 5);
        for (int i = 0; i < panels.Length; i++)
        {
            object panel = Activator.CreateInstance(panelType);
            Set(panel, "Image", new Sprite { name = "Panel" + (i + 1) });
            panels.SetValue(panel, i);
        }
        Set(cutscene, "Panels", panels);

        GameObject titleScreen = Make("TitleScreen");
        Text("PressAnyKey", titleScreen, "Press any key");
        IntroMenuHelpRotate help = titleScreen.AddComponent<IntroMenuHelpRotate>();
        help.panels = new[]
        {
            HelpPanel(titleScreen, "Walk with the Horizontal and Vertical axes"),
            HelpPanel(titleScreen, "Hold Attack to charge, release it to dash"),
            HelpPanel(titleScreen, "Bounce and slide off pillars to build the combo")
        };

        IntroMenuController menu = Make("IntroMenu").AddComponent<IntroMenuController>();
        menu.Cutscene = cutscene;
        menu.TitleScreen = titleScreen;
        menu.DollyCart = Make("DollyCart").AddComponent<CinemachineDollyCart>();
    }

    private static RectTransform HelpPanel(GameObject titleScreen, string help)
    {
        GameObject panel = Make("HelpPanel", titleScreen);
        Text("Help", panel, help);
        return panel.AddComponent<RectTransform>();
    }

    private static void Game()
    {
        MakeFader();

        GameObject hud = Make("HUD");
        HUDController controller = hud.AddComponent<HUDController>();
        GameObject combo = Make("ComboPanel", hud);
        combo.SetActive(false);
        controller.ComboPanel = combo.AddComponent<RectTransform>();
        controller.PotentialScoreText = Text("PotentialScore", combo);
        controller.MultiplierText = Text("Multiplier", combo);
        controller.ComboText = Text("Combo", combo);
        controller.ScoreText = Text("Score", hud);
        GameObject scorePanel = Make("PostStagePanel", hud);
        controller.PostStagePanel = scorePanel.AddComponent<RectTransform>();
        controller.Goals = new[] { Text("GoalC", scorePanel), Text("GoalB", scorePanel), Text("GoalA", scorePanel), Text("GoalS", scorePanel) };
        controller.RankLetter = Text("Rank", scorePanel);
        controller.ScoreNumber = Text("LevelScore", scorePanel);
        GameObject losePanel = Make("PostStagePanelLose", hud);
        controller.PostStagePanelLose = losePanel.AddComponent<RectTransform>();
        controller.LoseLabel = Text("LoseLabel", losePanel);
        controller.health = new Image[5];
        for (int i = 0; i < controller.health.Length; i++)
        {
            controller.health[i] = Make("HealthIcon" + (i + 1), hud).AddComponent<Image>();
        }

        LevelController levels = Make("LevelController").AddComponent<LevelController>();
        levels.ScorePanelAnim = scorePanel.AddComponent<Animation>();
        levels.LosePanelAnim = losePanel.AddComponent<Animation>();
        levels.LosePanelAnim.clip = new AnimationClip { length = 1 };
        for (int i = 1; i <= 3; i++)
        {
            levels.LevelList.Add(new LevelController.LevelDesc { Name = "Level" + i, BuildIndex = i + 1, ScoreGoals = new[] { 200, 600, 1200, 2000 } });
        }
    }

    private static void Level<T>() where T : Enemy, new()
    {
        MakePlayer(Vector3.zero);
        MakeEnemy<T>(typeof(T).Name + "A", new Vector3(-4, 0, 8), 180);
        MakeEnemy<T>(typeof(T).Name + "B", new Vector3(4, 0, 8), 180);
        Sphere(Place("Pillar", new Vector3(-2.5f, 0, 4), ObstacleLayer), 1, Vector3.up);
        Sphere(Place("Pillar", new Vector3(2.5f, 0, 4), ObstacleLayer), 1, Vector3.up);

        GameObject exit = Place("Exit", new Vector3(0, 0, 14), ObstacleLayer);
        LevelEndTrigger trigger = exit.AddComponent<LevelEndTrigger>();
        trigger.triggerCollider = Sphere(exit, 1, Vector3.up, true);
        trigger.triggerCollider.enabled = false;
        trigger.blocker = Sphere(exit, 1.5f, Vector3.up);
        trigger.renderer = exit.AddComponent<Renderer>();
    }

    /// <summary>
    /// The player, with the camera that bobs over it.
    /// </summary>
    public static Player MakePlayer(Vector3 position)
    {
        Player player = Arm(Place("Player", position, PlayerLayer).AddComponent<Player>(), 5);
        PlayerController controller = player.gameObject.AddComponent<PlayerController>();
        controller.ObstacleLayers = 1 << ObstacleLayer;

        FollowCam camera = Place("Camera", position + new Vector3(0, 8, -8), 0).AddComponent<FollowCam>();
        camera.controller = controller;
        camera.idleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.5f, 0.2f), new Keyframe(3, 0));
        camera.chargeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -0.5f));
        camera.hitCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, -0.3f), new Keyframe(0.5f, 0));
        controller.Camera = camera;
        return player;
    }

    public static T MakeEnemy<T>(string name, Vector3 position, float yaw) where T : Enemy, new()
    {
        GameObject body = Place(name, position, EnemyLayer);
        body.transform.rotation = Quaternion.Euler(0, yaw, 0);
        T enemy = Arm(body.AddComponent<T>(), 3);
        enemy.TargetLayers = 1 << PlayerLayer;
        enemy.ObstacleLayers = 1 << ObstacleLayer;
        enemy.animator = body.AddComponent<Animator>();
        enemy.SparksSystem = Make("Sparks", body).AddComponent<ParticleSystem>();
        enemy.GoopSystem = Make("Goop", body).AddComponent<ParticleSystem>();
        return enemy;
    }

    /// <summary>
    /// A body collider, a nameplate, and a weapon ahead that is off until it strikes.
    /// </summary>
    private static T Arm<T>(T entity, float health) where T : Entity
    {
        Sphere(entity.gameObject, 0.5f, Vector3.up);
        entity.HealthPoints = health;
        entity.Nameplate = Text(entity.name + "Nameplate", entity.gameObject);
        GameObject weapon = Make("Weapon", entity.gameObject);
        weapon.SetActive(false);
        weapon.transform.localPosition = new Vector3(0, 1, 1);
        Sphere(weapon, 0.75f, Vector3.zero, true);
        entity.Weapon = weapon.AddComponent<Weapon>();
        return entity;
    }

    private static void EndGame()
    {
        MakeFader();
        EndGameController end = Make("EndGame").AddComponent<EndGameController>();
        end.Title = Text("Title", end.gameObject, "Game Over");
        end.Score = Text("TotalScore", end.gameObject);
        end.WinColor = new Color(1, 0.8f, 0, 1);
        end.LoseColor = new Color(0.6f, 0, 0, 1);
    }

    private static void MakeFader()
    {
        GameObject fader = Make("Fader");
        fader.AddComponent<Fader>().FadeImage = fader.AddComponent<Image>();
    }

    private static GameObject Make(string name, GameObject parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        return gameObject;
    }

    private static GameObject Place(string name, Vector3 position, int layer)
    {
        GameObject gameObject = Make(name);
        gameObject.transform.position = position;
        gameObject.layer = layer;
        return gameObject;
    }

    private static SphereCollider Sphere(GameObject owner, float radius, Vector3 center, bool isTrigger = false)
    {
        SphereCollider collider = owner.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.center = center;
        collider.isTrigger = isTrigger;
        return collider;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
