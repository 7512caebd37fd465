// The engine's part of the level test scene, which the Unity editor plays: the prefabs that the
// scripts load, the scene's objects, the frames and the player's finger. No game logic lives here.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Registers in its static constructor the prefabs that the level's items are cloned from, then
/// drives the scene by hand. Build opens the scene and runs its first frame. Play logs the loaded
/// items and calls Drop for each point, and Drop uses Drag and then runs frames until the bodies
/// settle, logging the link test and the ice. Main runs Play and then returns to the creator scene.
/// The ice field is shared: Build fills it after the level loads and Drop reads it, so Build has to
/// run before any Drop.
/// </summary>
public static class LevelTestScene
{
    private static Ice_ForceBreak[] ice;

    /// <summary>
    /// Runs once, before the class is first used, so every prefab is registered before Build's
    /// first frame loads a level. Register takes each prefab out of the scene list, which is why
    /// the LoadScene call in Build does not destroy them.
    /// </summary>
    static LevelTestScene()
    {
        var line = Prefab("line");
        line.AddComponent<LineForHang>();
        var rope = Child(line, "line");
        rope.AddComponent<Rigidbody2D>();
        rope.AddComponent<HingeJoint2D>();
        Child(rope, "point", 0, -2);
        Resources.Register("HelpPrefab/line", line);
        Resources.Register("HelpPrefab/fog", Prefab("fog"));
        Resources.Register("HelpPrefab/fangkuaisuipian", Prefab("fangkuaisuipian"));
        Resources.Register("GameItem/block", PlayerBlock("block", 1));
        Resources.Register("GameItem/block_long", PlayerBlock("block_long", 2));
        Resources.Register("GameItem/ground", Item<Zhangaiwu>("ground", 30, 1));
        Resources.Register("GameItem/pillar", Item<Zhangaiwu>("pillar", 1, 9));
        Resources.Register("GameItem/ice", Item<Ice_ForceBreak>("ice", 2, 1));
        var seesaw = Item<Seesaw>("seesaw", 4, 0.5f);
        seesaw.AddComponent<Rigidbody2D>();
        seesaw.AddComponent<HingeJoint2D>();
        Resources.Register("GameItem/seesaw", seesaw);
        // The spring is built by hand rather than through Item, so it gets no box collider or
        // ColliderStore. It has a body on the root, a child 'move' 1 unit up with its own body,
        // and a sprite child named 'spring' that Play later looks up by that name.
        var spring = Prefab("spring");
        spring.AddComponent<Rigidbody2D>();
        Child(spring, "base");
        Child(spring, "move", 0, 1).AddComponent<Rigidbody2D>();
        Child(spring, "spring").AddComponent<SpriteRenderer>();
        spring.AddComponent<Item_spring>();
        spring.AddComponent<item_spring_si>();
        Resources.Register("GameItem/spring", spring);
    }

    /// <summary>
    /// The template starts inactive so that AddComponent wakes nothing: the stub engine skips Awake
    /// for objects not active in the hierarchy, and children made by Child inherit that. Register
    /// later sets the root active but flags it as a prefab, so Awake first runs on each copy that
    /// Instantiate makes.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        return g;
    }

    private static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    private static GameObject Item<T>(string name, float width, float height) where T : Component, new()
    {
        var g = Prefab(name);
        g.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        g.AddComponent<ColliderStore>();
        Child(g, "image").AddComponent<SpriteRenderer>();
        g.AddComponent<T>();
        return g;
    }

    /// <summary>
    /// The solid box is width by 1 and is the one listed as the dynamic collider. The added
    /// trigger, used as the touch area, is one unit wider and 2 tall, so block_long gets a 2 by 1
    /// body and a 3 by 2 touch area. The body stays kinematic until other code makes it Dynamic.
    /// </summary>
    private static GameObject PlayerBlock(string name, float width)
    {
        var g = Item<Block>(name, width, 1);
        var store = g.GetComponent<ColliderStore>();
        store.dynamicColliderList = new List<BoxCollider2D> { g.GetComponent<BoxCollider2D>() };
        var touch = g.AddComponent<BoxCollider2D>();
        touch.size = new Vector2(width + 1, 2);
        touch.isTrigger = true;
        store.touchArea = touch;
        store.point = Child(g, "point", 0, 0.5f).transform;
        g.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        return g;
    }

    /// <summary>Opens the test scene as the editor would and runs its first frame, which loads the level.</summary>
    public static void Build(string levelId)
    {
        // Destroys whatever an earlier Build left, so Build can be called again in one process.
        SceneManager.LoadScene("GameItemTest");
        var camera = new GameObject("camera");
        camera.AddComponent<Camera>().orthographicSize = 8;
        camera.AddComponent<DrawLine>().material = new Material();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        var flag = new GameObject("dragFlag");
        flag.SetActive(false);
        flag.AddComponent<Image>();
        manager.rectTransformDragFlag = flag.AddComponent<RectTransform>();
        new GameObject("WorkFlow").AddComponent<WorkFlow>();
        var scene = new GameObject("GameItemTestScene");
        scene.AddComponent<GameItemTestScene>().readyLoadLevelId = levelId;
        scene.AddComponent<CreatorTest>();
        Engine.RunFrame();
        // Taken after the level has loaded, so only ice that the level placed is found. The array
        // keeps its references, so ice that is hidden later can still be checked through
        // activeSelf in Drop.
        ice = Object.FindObjectsOfType<Ice_ForceBreak>();
    }

    public static void Main(string[] args)
    {
        Play(args);
        Object.FindObjectsOfType<CreatorTest>()[0].backToCreator();
        Debug.Log("active scene after backToCreator: " + SceneManager.GetActiveScene().name);
    }

    /// <summary>Starts the scene with the level given, then drops the hanging blocks one by one at the points given.</summary>
    public static void Play(string[] args)
    {
        Build(args.Length > 0 ? args[0] : "100101");
        foreach (var z in Object.FindObjectsOfType<Zhangaiwu>()) Debug.Log($"{z.gameObject.name} at {z.transform.position}, break force {z.breakForce}");
        foreach (var s in Object.FindObjectsOfType<Item_spring>())
            Debug.Log($"spring at {s.transform.position}: move at height {s.MoveR2d.transform.localPosition.y}, frequency {s.sj2d.frequency}, sprite scale {s.transform.Find("spring").localScale}");
        foreach (var s in Object.FindObjectsOfType<Seesaw>())
        {
            var hinge = s.GetComponent<HingeJoint2D>();
            Debug.Log($"seesaw at {s.transform.position}: limits {hinge.limits.min} to {hinge.limits.max}, in use {hinge.useLimits}");
        }
        foreach (var b in Object.FindObjectsOfType<Block>()) Debug.Log($"{b.gameObject.name} of mass {b.massCache} hangs at {b.transform.position}");
        Debug.Log($"grid: the camera drew {GL.vertices.Count / 2} lines");
        // Each argument after the level id is a point 'x,y' parsed with the invariant culture, so
        // '3.5,-2' drops at (3.5, -2) whatever the machine's locale. Each argument needs at least
        // two numbers, or point[1] throws.
        foreach (var point in args.Skip(1).Select(a => a.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray()))
        {
            Drop(point[0], point[1]);
        }
    }

    /// <summary>Takes the next hanging block, drags it to the point and lets go.</summary>
    public static Block Drag(float x, float y)
    {
        // The next block is the first one, in scene order, whose QuickDrag is still enabled. First
        // throws when none is left, for example when more points are given than there are hanging
        // blocks.
        var block = Object.FindObjectsOfType<Block>().First(b => b.GetComponent<QuickDrag>().enabled);
        var drag = block.GetComponent<QuickDrag>();
        drag.StartDrag();
        drag.DragTo(new Vector3(x, y));
        // One frame runs between the move and the release so that the game's Update can react to
        // the new position before the block and the marker are read.
        Engine.RunFrame();
        var red = GameManager.I.rectTransformDragFlag.GetComponent<Image>().color.Equals(Color.red);
        Debug.Log($"drag {block.gameObject.name} to ({x}, {y}): snapped to {block.transform.position}, marker {(red ? "red" : "green")}");
        drag.EndDrag();
        var body = block.GetComponent<Rigidbody2D>();
        Debug.Log(body.bodyType == RigidbodyType2D.Dynamic ? $"drop accepted: falls with mass {body.mass}"
            : $"drop sent back to {block.transform.position} at scale {block.transform.localScale.x}");
        return block;
    }

    private static void Drop(float x, float y)
    {
        // Counted before the drag so that the difference logged below is the fog spawned by this
        // drop alone.
        var fogs = Count("fog");
        var body = Drag(x, y).GetComponent<Rigidbody2D>();
        if (body.bodyType == RigidbodyType2D.Dynamic)
        {
            // Capped at 500 frames, which is 10 seconds of game time at 0.02 s a frame, so a body
            // that never sleeps cannot hang the run.
            for (int i = 0; i < 500 && !body.IsSleeping(); i++) Engine.RunFrame();
            Debug.Log($"landed at {body.transform.position} with mass {body.mass}, {Count("fog") - fogs} fog puff(s)");
            Engine.RunFrame();
            Debug.Log($"mass one step later: {body.mass}");
        }
        // Keeps stepping while GameManager's isCheckSleep is set or any body in sleepingTestGroup
        // is awake, so a pending link test gets its Update before the tints are read; again capped
        // at 500 frames.
        for (int i = 0; i < 500 && (GameManager.I.isCheckSleep || GameManager.I.sleepingTestGroup.Exists(r => !r.IsSleeping())); i++) Engine.RunFrame();
        var green = Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.color.Equals(Color.green)).ToList();
        Debug.Log("link test tinted green: " + string.Join(", ", green.Select(s => s.transform.parent.gameObject.name)));
        foreach (var i in ice) Debug.Log($"ice load {i.GetComponent<Joint2D>().reactionForce.magnitude:F2}, break force {i.breakForce}");
        // 55 frames at 0.02 s give 1.1 seconds of game time.
        for (int i = 0; i < 55; i++) Engine.RunFrame();
        Debug.Log($"a second later {green.Count(s => s.color.Equals(Color.white))} of them are white again");
        foreach (var i in ice) Debug.Log(i.gameObject.activeSelf ? "the ice holds" : $"the ice broke: hidden, {Count("fangkuaisuipian")} shard effect(s)");
    }

    /// <summary>How many live objects of the scene bear the name.</summary>
    public static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == name);
}
