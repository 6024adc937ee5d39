/*
 * Plays the example game end to end: each test loads a scene, types commands such as waits, key
 * holds, mouse moves and scene changes into Program.Run, then checks positions, velocities, tags,
 * saved values and panels. A load goes through SceneManager.LoadScene and then one Engine.Frame,
 * because a queued load only becomes the active scene at the end of a frame. The constructor
 * clears saved values and centres the mouse before every test, so no test inherits progress or aim
 * from another. Helpers turn level points into mouse positions, spawn a soldier's bullet directly,
 * and find the creature, its body and the hunger system by name.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's scenes and types commands as a player would. Before 3 s in the
/// Level no soldier has made a random pick, so the paths below do not depend on one.
/// </summary>
public class GameTests
{
    // From the start behind the low wall: onto the ceiling, along it and down onto s1's head.
    static readonly string[] ToS1 = { "wait 0.1", "hold Space 1", "wait 0.5", "hold D 0.8", "hold Space 0.02", "wait 0.3" };

    /// <summary>
    /// Runs once, before the first test, so the scene builders are registered in Engine before any
    /// Load asks for a scene by name.
    /// </summary>
    static GameTests()
    {
        Scenes.Register();
    }

    public GameTests()
    {
        // DeleteAll clears only the values in memory, not the file, so checkpoint, satiety and
        // dead-soldier keys from an earlier test are gone even though PlayerPrefs loaded its file
        // just once.
        PlayerPrefs.DeleteAll();
        // The screen centre, which ScreenToWorldPoint maps to the camera's own position, so the
        // aim starts neutral in every test.
        Engine.mouse = new Vector3(400, 300, 0);
    }

    static void Load(string scene)
    {
        // LoadScene only records the name in Engine.sceneToLoad; without the Frame that follows,
        // Scene would still report the old scene and the first command would run in it.
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    static void Play(params string[] commands)
    {
        foreach (var command in commands)
        {
            // Commands run strictly in order, so each one starts from the state the previous one
            // left.
            Program.Run(command);
        }
    }

    static void Ride()
    {
        // Always starts from a fresh Level, so the ToS1 path begins at the creature's start behind
        // the low wall.
        Load("Level");
        Play(ToS1);
    }

    // Puts the mouse over a point of the level, as seen through the camera now.
    static void Aim(float x, float y)
    {
        // Uses the camera's position at the moment of the call; the camera follows its target, so
        // a later move leaves the mouse pointing at a different level point.
        var camera = Camera.main.transform.position;
        // The inverse of Camera.ScreenToWorldPoint at 60 pixels a unit: with the camera at (0, 0),
        // Aim(6, 6) puts the mouse at (760, 660).
        Engine.mouse = new Vector3(400 + (x - camera.x) * 60, 300 + (y - camera.y) * 60, 0);
    }

    // A soldier's bullet flying left at that point.
    static void EnemyShot(float x, float y)
    {
        // Borrows the bullet of whichever soldier is found first; at least one object tagged enemy
        // must still exist, or indexing the empty array throws.
        var soldier = GameObject.FindGameObjectsWithTag("enemy")[0].GetComponent<EnemyController>();
        Object.Instantiate(soldier.bullet, new Vector3(x, y, 0), Quaternion.Euler(0, 0, -90));
    }

    /// <summary>
    /// GameObject.Find is by name, so once an object has been removed this helper cannot be used on
    /// it; the tests check removal with Assert.Null(GameObject.Find(...)) instead.
    /// </summary>
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// The creature is the first child of the player object, not the player object itself.
    /// </summary>
    static PlayerMovement Creature => GameObject.Find("player").transform.GetChild(0).GetComponent<PlayerMovement>();
    static Rigidbody2D Body => Creature.GetComponent<Rigidbody2D>();
    static HungerSystem Hunger => Get<HungerSystem>("Canvas");
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void IntroMovesOnAfterElevenSecondsOrOnSpace()
    {
        Load("Intro");
        Play("wait 10.9");
        Assert.Equal("Intro", Scene);
        Play("wait 0.2");
        Assert.Equal("Level", Scene);
        Load("Intro");
        // 0.02 s is one Time.deltaTime step, so this is a single tap of Space.
        Play("hold Space 0.02");
        Assert.Equal("Level", Scene);
    }

    [Fact]
    public void MenuButtonLoadsTheSceneItNames()
    {
        Load("Menu");
        Play("scene Intro");
        Assert.Equal("Intro", Scene);
    }

    [Fact]
    public void CreatureCrawlsOnFloorWallAndCeilingAndOnlyDriftsInTheAir()
    {
        Load("Level");
        Play("wait 0.1", "hold A 0.2");
        Assert.True(Creature.isGrounded);
        Assert.Equal(-5, Creature.transform.position.x, 0.05f);
        Assert.Equal(0.25f, Creature.transform.position.y, 0.01f);

        Play("hold Space 0.02", "hold A 0.2");
        Assert.False(Creature.isGrounded);
        Assert.InRange(Creature.transform.position.x, -5.3f, -5.05f);

        Play("wait 1", "hold A 1.5");
        Assert.Equal(-7.75f, Creature.transform.position.x, 0.05f);
        Assert.True(Creature.transform.position.y > 1);
        Assert.Equal(new Vector2(1, 0), Creature.surfaceNormal);
        Assert.Equal(270, Creature.transform.eulerAngles.z, 0.5f);

        Load("Level");
        Play("wait 0.1", "hold Space 1", "wait 0.5", "hold D 0.4");
        Assert.Equal(-2, Creature.transform.position.x, 0.05f);
        Assert.Equal(3.25f, Creature.transform.position.y, 0.01f);
        Assert.Equal(new Vector2(0, -1), Creature.surfaceNormal);
        Assert.Equal(0, Body.gravityScale);
    }

    [Fact]
    public void JumpForceGrowsWithTheHoldUpToTheMaximum()
    {
        Load("Level");
        Play("wait 0.1", "hold Space 1");
        // A 1 s hold gives 9.4, below the 16 reached after a 5 s hold, which shows the force grows
        // with the hold and then stops at its maximum.
        Assert.Equal(9.4f, Body.velocity.y, 0.05f);
        Load("Level");
        Play("wait 0.1", "hold Space 5");
        Assert.Equal(16, Body.velocity.y, 0.05f);

        // A hold from the ceiling let go in the air, then a press in the air let go on the wall: no jump.
        Load("Level");
        Play("wait 0.1", "hold Space 1", "wait 0.5", "hold Space+A 0.5", "hold Space 0.5");
        Assert.True(Creature.isGrounded);
    }

    [Fact]
    public void SlamPushesDownOncePerAirtime()
    {
        Load("Level");
        Play("wait 0.1", "hold Space 2");
        float before = Body.velocity.y;
        Play("hold S 0.02");
        // The first press drops the upward velocity by about 12; the second press changes it only
        // slightly, showing the push is not applied again during the same airtime.
        Assert.InRange(before - Body.velocity.y, 12, 12.5f);
        before = Body.velocity.y;
        Play("hold S 0.02");
        Assert.InRange(before - Body.velocity.y, 0.3f, 0.5f);
    }

    [Fact]
    public void LandingOnAHeadTakesControlOfTheSoldier()
    {
        Ride();
        var mind = Get<MindControl>("s1");
        Assert.True(Get<EnemyController>("s1").isPlayerControlled);
        Assert.False(Creature.gameObject.activeSelf);
        Assert.True(mind.playerHead.activeSelf);
        Assert.False(mind.originalHead.activeSelf);
        Assert.Same(mind.transform, Get<CameraMove>("Main Camera").target);
        Assert.True(GameObject.Find("ShootMouse").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Get<NaturalIntellegent>("s1").enabled);
    }

    [Fact]
    public void RiddenSoldierWalksAimsAtTheCrosshairAndShoots()
    {
        Ride();
        Play("hold D 0.5", "wait 0.5");
        var soldier = Get<EnemyController>("s1");
        Assert.Equal(0.5f, soldier.transform.position.x, 0.05f);
        Aim(6, 6);
        Play("wait 0.5");
        Vector2 toCrosshair = GameObject.Find("crosshair").transform.position - soldier.gun.position;
        Assert.InRange(Vector2.SignedAngle(-soldier.gun.up, toCrosshair), -3, 3);
        Play("hold Mouse0 0.1");
        Assert.NotNull(GameObject.Find("bullet"));
        Assert.Equal("playerBullet", GameObject.Find("bullet").tag);
    }

    [Fact]
    public void EmptyClipRefillsWithTheRechargeAdded()
    {
        Ride();
        Aim(-2, 1);
        Play("hold Mouse0 1.1");
        var soldier = Get<EnemyController>("s1");
        // Holding fire for 1.1 s empties the clip; the count is back at 5 and the fire timer holds
        // a wait above 0.5 s, the refill with its recharge added.
        Assert.Equal(5, soldier.currentBulletCount);
        Assert.True(soldier.fireTimer > 0.5f);
    }

    [Fact]
    public void JumpingOffThrowsTheCreatureUpAndLeavesTheSoldierExposed()
    {
        Ride();
        Play("hold Space 0.02");
        var soldier = Get<EnemyController>("s1");
        Assert.True(Creature.gameObject.activeSelf);
        Assert.True(Body.velocity.y > 0);
        Assert.False(soldier.isPlayerControlled);
        Assert.True(soldier.sensableForBullets);
    }

    [Fact]
    public void EatingRestoresSatietyLeavesACorpseAndRemovesTheSoldier()
    {
        Ride();
        float before = Hunger.satietyScore;
        Play("hold E 0.02");
        // Eating adds 30 to satiety.
        Assert.Equal(before + 30, Hunger.satietyScore, 0.1f);
        Assert.Null(GameObject.Find("s1"));
        Assert.Single(GameObject.FindGameObjectsWithTag("deadbody"));
        Assert.True(Creature.gameObject.activeSelf);
        Assert.False(Hunger.isOver);
    }

    [Fact]
    public void DeadSoldierStaysDeadAndEatingTheLastWinsWithSatietyCapped()
    {
        // Saved values set before the scene loads act as progress from an earlier run: s2 marked 0
        // is absent from the level, and satiety starts at 90.
        PlayerPrefs.SetInt("s2", 0);
        PlayerPrefs.SetFloat("satiety", 90);
        Ride();
        Assert.Null(GameObject.Find("s2"));
        Play("hold E 0.02");
        // 90 plus the 30 from eating would be 120, so 100 shows the cap.
        Assert.Equal(100, Hunger.satietyScore);
        Assert.True(Hunger.wonPanel.activeSelf);
    }

    [Fact]
    public void SoldierFightsOnSightAndHisBulletsStopOnGroundOrEndTheRound()
    {
        // Down from the ceiling in front of s1, on his side of the low wall.
        Load("Level");
        Play("wait 0.1", "hold Space 1", "wait 0.5", "hold D 0.5", "hold Space 0.02", "wait 0.5");
        var soldier = Get<EnemyController>("s1");
        Assert.Same(Creature.transform, soldier.target);
        Assert.Equal(1, soldier.moveDirection);
        var bullet = GameObject.Find("bullet");
        Assert.Equal("Untagged", bullet.tag);
        // A stopped, untagged bullet is one that has hit the ground.
        Assert.Equal(Vector2.zero, bullet.GetComponent<Rigidbody2D>().velocity);
        Assert.NotNull(GameObject.Find("dust"));
        Assert.True(Hunger.gameOverPanel.activeSelf);

        // Once the round is over he shoots no more.
        int left = soldier.currentBulletCount;
        Play("wait 1");
        Assert.Equal(left, soldier.currentBulletCount);
    }

    [Fact]
    public void LowWallHidesTheCreatureAndTheSoldierTurnsOrPatrols()
    {
        Load("Level");
        Play("wait 3.1");
        var soldier = Get<EnemyController>("s1");
        Assert.False(Get<NaturalIntellegent>("s1").isPlayerVisibleThisFrame);
        Assert.Equal(5, soldier.currentBulletCount);
        Assert.True(soldier.isFaceRight || soldier.moveDirection != 0);

        // s2 sees the ridden s1's head, not the creature thrown up from it; once s1 is eaten he idles again.
        Ride();
        GameObject.Find("s1").transform.position = new Vector3(2.22f, 0.9f, 0);
        Play("wait 0.02", "hold E 0.02", "wait 0.5");
        soldier = Get<EnemyController>("s2");
        Assert.True(soldier.isFaceRight || soldier.moveDirection != 0);
    }

    [Fact]
    public void PlayerBulletLeavesARagdollAndTheLastSoldierDeadWins()
    {
        Ride();
        Play("wait 0.5");
        Aim(9, 1.4f);
        Play("wait 0.3", "hold Mouse0 0.1", "wait 0.6");
        Assert.Null(GameObject.Find("s2"));
        Assert.Equal("s2", GameObject.Find("ragdoll").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(Hunger.isOver);

        EnemyShot(1.5f, 1);
        Play("wait 0.2");
        Assert.Null(GameObject.Find("s1"));
        Assert.True(Creature.gameObject.activeSelf);
        Assert.True(Hunger.wonPanel.activeSelf);
    }

    [Fact]
    public void EnemyBulletsSpareAnUnriddenSoldierKillOneJustLeftEndTheRoundOnTheRiddenHeadAndStopOnCorpses()
    {
        Load("Level");
        Play("wait 0.1");
        EnemyShot(1.5f, 1);
        Play("wait 0.3");
        Assert.NotNull(GameObject.Find("s1"));

        Ride();
        Play("hold Space 0.02");
        EnemyShot(1.5f, 1);
        Play("wait 0.2");
        Assert.Null(GameObject.Find("s1"));

        Ride();
        EnemyShot(1.5f, 1.9f);
        Play("wait 0.2");
        Assert.True(Hunger.gameOverPanel.activeSelf);

        Ride();
        Play("hold E 0.02");
        EnemyShot(2, 0.2f);
        Play("wait 0.2");
        Assert.Null(GameObject.Find("bullet"));
        Assert.NotNull(GameObject.Find("shotBlood"));
        Assert.False(Hunger.isOver);
    }

    [Fact]
    public void CrateLosesOneHpABulletAndBreaksAtZero()
    {
        Ride();
        Play("wait 0.5");
        Aim(4, 0.5f);
        Play("wait 0.3", "hold Mouse0 0.02", "wait 0.3");
        Assert.Equal(2, Get<CrushableByBullets>("crate").hp);
        Assert.Null(GameObject.Find("bullet"));
        Play("hold Mouse0 0.5", "wait 0.3");
        Assert.Null(GameObject.Find("crate"));
        Assert.NotNull(GameObject.Find("debris"));
    }

    [Fact]
    public void SatietyFallsOneASecondAndRunsOutIntoAGameOver()
    {
        Load("Level");
        Play("wait 2");
        // 58 after 2 s at one a second means the level starts at 60; the bar shows 58 of a 100
        // maximum as 0.58.
        Assert.Equal(58, Hunger.satietyScore, 0.05f);
        Assert.Equal(0.58f, Hunger.satietyBar.fillAmount, 0.005f);
        // Half a second of satiety left, so the 1 s wait is enough to run out.
        PlayerPrefs.SetFloat("satiety", 0.5f);
        Load("Level");
        Play("wait 1");
        Assert.True(Hunger.gameOverPanel.activeSelf);
    }

    [Fact]
    public void AfterTheRoundTheCreatureStopsRRestartsAndEscapeWipesProgressForTheMenu()
    {
        // Satiety of 0.3 runs out within the first 0.5 s wait, so the round is already over when D
        // and Space are held and the creature must stay where it stands.
        PlayerPrefs.SetFloat("satiety", 0.3f);
        Load("Level");
        Play("wait 0.5", "hold D+Space 0.5", "wait 0.1");
        Assert.Equal(-4, Creature.transform.position.x, 0.01f);
        Assert.Equal(0.25f, Creature.transform.position.y, 0.01f);
        Play("hold R 0.02");
        Assert.False(Hunger.isOver);
        Play("wait 0.5", "hold Escape 0.02");
        Assert.Equal("Menu", Scene);
        Assert.False(PlayerPrefs.HasKey("satiety"));
    }

    [Fact]
    public void CheckpointSavesProgressAndANewRunStartsThere()
    {
        // Deleting the file first means the text checked below can only come from a Save made
        // during this test, since SetFloat alone changes only memory.
        File.Delete("playerprefs.txt");
        Load("Level");
        // The 1 s wait puts the checkpoint touch past the first second; the next test touches it
        // after 0.1 s and expects nothing saved.
        Play("wait 1", "hold A 0.5");
        Assert.Null(GameObject.Find("checkpoint"));
        Assert.Contains("checkPointPosX=-6.5", File.ReadAllText("playerprefs.txt"));
        Assert.Equal(-6.5f, PlayerPrefs.GetFloat("checkPointPosX"));
        Assert.Equal(1, PlayerPrefs.GetInt("s1"));
        Assert.Equal(1, PlayerPrefs.GetInt("s2"));
        float saved = PlayerPrefs.GetFloat("satiety");

        // A reload through the scene command starts a new run that reads the saved checkpoint
        // position and satiety.
        Play("scene Level", "wait 0.02");
        Assert.Equal(-6.5f, Creature.transform.position.x);
        Assert.Equal(1.5f, Creature.transform.position.y, 0.01f);
        Assert.Equal(saved, Hunger.satietyScore, 0.05f);
    }

    [Fact]
    public void CheckpointTouchedInTheFirstSecondSavesNothing()
    {
        Load("Level");
        Play("wait 0.1", "hold A 0.5");
        Assert.Null(GameObject.Find("checkpoint"));
        Assert.False(PlayerPrefs.HasKey("checkPointPosX"));
    }

    [Fact]
    public void CameraFollowsAndLeansTowardTheMouseByAtMostItsLimit()
    {
        Load("Level");
        // Screen x 800 is the right edge, so the camera leans right of the creature by at most its
        // limit, 2.5 units as the later check shows.
        Play("mouse 800 300", "wait 0.02");
        Assert.InRange(Camera.main.transform.position.x, -3.99f, -3);
        Play("hold D 0.2", "wait 1");
        var camera = Camera.main.transform.position;
        Assert.Equal(Creature.transform.position.x + 2.5f, camera.x, 0.05f);
        Assert.Equal(Creature.transform.position.y, camera.y, 0.05f);
        Assert.False(Cursor.visible);
    }
}
