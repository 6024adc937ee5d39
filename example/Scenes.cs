// The scenes the scripts name, built in code with the values an inspector would hold: engine scenes
// are not written, and the art is blank placeholders.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Ground goes on this layer, and each soldier's EnemyView gets 1 &lt;&lt; 8 = 256 as
    /// obstacleMask, so Physics2D.Raycast with that mask tests only the ground boxes.
    /// </summary>
    public const int ObstacleLayer = 8;

    public static void Register()
    {
        // The Menu holds only a Canvas with a ScenChanger, the object Program's scene command
        // finds by name.
        Engine.scenes["Menu"] = () => Add("Canvas", null, 0, 0).AddComponent<ScenChanger>();
        Engine.scenes["Intro"] = () => Add("intro", null, 0, 0).AddComponent<SceneLoader>().sceneName = "Level";
        Engine.scenes["Level"] = Level;
    }

    /// <summary>
    /// x and y are local to the parent, or world coordinates when it is null; z is always 0.
    /// </summary>
    static GameObject Add(string name, Transform parent, float x, float y, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    static BoxCollider2D Box(GameObject o, float width, float height, bool trigger)
    {
        var box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Solids with no Rigidbody: a body that overlaps one is pushed back out and loses its speed
    /// into it.
    /// </summary>
    static void Ground(float x, float y, float width, float height)
    {
        var o = Add("ground", null, x, y, "ground");
        o.layer = ObstacleLayer;
        Box(o, width, height, false);
    }

    /// <summary>
    /// Taken out of the scene by Engine.Prefab, so effects exist only as templates for Instantiate.
    /// </summary>
    static GameObject Effect(string name) => Engine.Prefab(Add(name, null, 0, 0));

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static void Level()
    {
        // The floor's top is y = 0; walls at both ends, a low wall that hides, a ceiling to crawl on.
        Ground(3, -0.5f, 24, 1);
        // Centers with full sizes: the floor spans x -9 to 15, the left wall x -9 to -8 and y 0 to
        // 10, the right wall x 14 to 15.
        Ground(-8.5f, 5, 1, 10);
        Ground(14.5f, 5, 1, 10);
        // The low wall spans x -2.75 to -2.25 and y 0 to 2.5, between the creature's start at x -4
        // and soldier s1 at x 0; the ceiling spans x -6 to 2 and y 3.5 to 4.
        Ground(-2.5f, 1.25f, 0.5f, 2.5f);
        Ground(-2, 3.75f, 8, 0.5f);

        // Centered at y 0.5 with height 1, the crate rests on the floor top as a solid without a
        // Rigidbody.
        var crate = Add("crate", null, 4, 0.5f, "moveAndCrushable");
        Box(crate, 1, 1, false);
        var crushable = crate.AddComponent<CrushableByBullets>();
        crushable.hp = 3;
        crushable.damageEffect = Effect("splinters");
        crushable.deadEffect = Effect("debris");

        // Status finds this object by the name Canvas and needs its HungerSystem, so the Level
        // gets the full status line and the Menu the short one.
        var canvas = Add("Canvas", null, 0, 0);
        canvas.AddComponent<ScenChanger>();
        var hunger = canvas.AddComponent<HungerSystem>();
        hunger.satietyScore = 60;
        hunger.maxSatiety = 100;
        hunger.satietyBar = Add("satietyBar", canvas.transform, 0, 0).AddComponent<Image>();
        hunger.gameOverPanel = Add("gameOverPanel", canvas.transform, 0, 0);
        hunger.gameOverPanel.SetActive(false);
        hunger.wonPanel = Add("wonPanel", canvas.transform, 0, 0);
        hunger.wonPanel.SetActive(false);
        Add("AudioS", null, 0, 0).AddComponent<AudioSource>();

        // Its parent player sits at the origin, so the creature is at (-4, 0.25) and its 0.5 box
        // spans y 0 to 0.5, on the floor; hunger.move and move.hunger point at each other.
        var creature = Add("creature", Add("player", null, 0, 0).transform, -4, 0.25f, "Player");
        Box(creature, 0.5f, 0.5f, false);
        creature.AddComponent<Rigidbody2D>();
        creature.AddComponent<Animator>();
        hunger.move = creature.AddComponent<PlayerMovement>();
        hunger.move.hunger = hunger;
        hunger.move.maxJumpForce = 16;
        creature.AddComponent<PlayerHeadClinging>();
        Add("aim", creature.transform, 0, 0);

        // A trigger spanning x -7 to -6 and y 0 to 3, left of the creature's start;
        // generalSoldersCount is 2, the number of Soldier calls below.
        var checkpoint = Add("checkpoint", null, -6.5f, 1.5f).AddComponent<Checkpoint>();
        Box(checkpoint.gameObject, 1, 3, true);
        checkpoint.generalSoldersCount = 2;
        checkpoint.effect = Effect("checkpointEffect");
        checkpoint.sound = Clip("checkpoint");

        var camera = Add("Main Camera", null, 0, 0, "MainCamera");
        camera.transform.localPosition = new Vector3(-4, 0.25f, -10);
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraMove>();
        follow.target = creature.transform;
        follow.maxMouseOffset = 2.5f;

        var crosshair = Add("crosshair", Add("ShootMouse", null, 0, 0).transform, 0, 0);
        crosshair.AddComponent<FollowMouse>();
        crosshair.SetActive(false);

        var bullet = Add("bullet", null, 0, 0, "bullet");
        Box(bullet, 0.15f, 0.15f, true);
        // A gravityScale of 0 zeroes the gravity term in Physics2D.Step, so a bullet keeps its
        // velocity.
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        bullet.AddComponent<AudioSource>();
        var flight = bullet.AddComponent<Bullet>();
        flight.dustEffect = Effect("dust");
        flight.shotBloodEffect = Effect("shotBlood");
        flight.sound = Clip("ricochet");
        var ragdoll = Add("ragdoll", null, 0, 0);
        Add("ragdollSprite", ragdoll.transform, 0, 0).AddComponent<SpriteRenderer>();
        var corpse = Add("corpse", null, 0, 0, "deadbody");
        Box(corpse, 1.6f, 0.4f, true);

        // Prefab runs while s1's arguments are evaluated and returns the same objects, so s2 gets
        // the same bullet, ragdoll and corpse templates, already out of the scene.
        Soldier("s1", 0, Engine.Prefab(bullet), Engine.Prefab(ragdoll), Engine.Prefab(corpse));
        Soldier("s2", 9, bullet, ragdoll, corpse);
    }

    // Stands on the floor facing left; his parts are placed for that and mirror when he turns.
    static void Soldier(string name, float x, GameObject bullet, GameObject ragdoll, GameObject corpse)
    {
        // At y 0.9 the 1.8 high box spans y 0 to 1.8, standing on the floor.
        var soldier = Add(name, null, x, 0.9f, "enemy");
        soldier.AddComponent<Rigidbody2D>();
        Box(soldier, 0.8f, 1.8f, false);
        soldier.AddComponent<AudioSource>();
        var controller = soldier.AddComponent<EnemyController>();
        var mind = soldier.AddComponent<MindControl>();
        var ai = soldier.AddComponent<NaturalIntellegent>();
        Add("sprite", soldier.transform, 0, 0).AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        mind.head = Add("head", soldier.transform, 0, 1, "head").transform;
        Box(mind.head.gameObject, 0.6f, 0.4f, true);
        // Child colliders without their own Rigidbody resolve to the soldier's body, so the
        // physics never pairs them with each other or with the soldier's box.
        controller.bulletTrigger = Box(Add("bodyHitbox", soldier.transform, 0, -0.2f), 0.8f, 1.4f, true);
        controller.headBulletTrigger = Box(Add("headHitbox", soldier.transform, 0, 0.7f), 0.6f, 0.4f, true);
        controller.gun = Add("gun", soldier.transform, -0.3f, 0.3f).transform;
        controller.pointOfFire = Add("pointOfFire", controller.gun, 0, -0.6f).transform;
        controller.rightArm = Add("rightArm", soldier.transform, -0.1f, 0.4f).transform;
        controller.leftArm = Add("leftArm", soldier.transform, 0.1f, 0.4f).transform;
        controller.legsAnimator = Add("legs", soldier.transform, 0, -0.6f).AddComponent<Animator>();
        controller.defaultTarget = Add("defaultTarget", soldier.transform, -3, 0.3f).transform;
        mind.originalHead = Add("originalHead", soldier.transform, 0, 0.7f);
        mind.playerHead = Add("playerHead", soldier.transform, 0, 1, "playerHead");
        Box(mind.playerHead, 0.6f, 0.5f, true);
        Add("aim", mind.playerHead.transform, 0, 0);
        mind.playerHead.SetActive(false);
        mind.deathbodySpawnPoint = Add("deathbodySpawnPoint", soldier.transform, 0, -0.7f).transform;
        // Centered 3.5 ahead, the 6 by 2.4 trigger reaches from 0.5 to 6.5 ahead and from y 0 to
        // 2.4; for s1 it covers the creature's start and the low wall, whose top at 2.5 is above
        // originalHead at y 1.6.
        var view = Add("sight", soldier.transform, -3.5f, 0.3f).AddComponent<EnemyView>();
        Box(view.gameObject, 6, 2.4f, true);
        view.pointOfView = mind.originalHead.transform;
        view.obstacleMask = 1 << ObstacleLayer;
        view.ai = ai;

        controller.movementSpeed = 1;
        controller.satietyRegenScore = 30;
        controller.rotationGunSpeed = 15;
        controller.fireRate = 0.2f;
        controller.rechargeTime = 1;
        controller.cartridgeBulletCount = 5;
        controller.currentBulletCount = 5;
        controller.spread = 2;
        controller.bullet = bullet;
        controller.shotEffect = Effect("shotEffect");
        controller.ragdoll = ragdoll;
        controller.shotSound = Clip("shot");
        controller.getbulletSound = Clip("hit");
        mind.deathbody = corpse;
        mind.bloodEffect = Effect("blood");
        mind.tearSound = Clip("tear");
    }
}
