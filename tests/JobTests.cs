using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game's scripts do, on the level test scene of the example.</summary>
public class JobTests
{
    /// <summary>
    /// Tests that take element 0 rely on the order FindObjectsOfType gives.
    /// </summary>
    private static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    /// <summary>
    /// First throws InvalidOperationException when no object has exactly that name.
    /// </summary>
    private static Transform Item(string name) => All<Transform>().First(t => t.gameObject.name == name);

    /// <summary>
    /// Checks until before each frame, so a condition that already holds runs no frame; Frames(300,
    /// body.IsSleeping) ends at the first check after the body has come to rest on something, or
    /// after 300 frames.
    /// </summary>
    private static void Frames(int count, Func<bool> until = null)
    {
        for (int i = 0; i < count && (until == null || !until()); i++) Engine.RunFrame();
    }

    [Fact]
    public void StartBuildsEveryItemWithBlocksHangingFromLines()
    {
        LevelTestScene.Play(new[] { "100101" });
        // The obstacles must come back in this order, and each block's point child must lie within
        // 1e-4 of some hanging line's point, so every block hangs from one of the three lines.
        Assert.Equal(new[] { "ground", "pillar", "ice" }, All<Zhangaiwu>().Select(z => z.gameObject.name));
        Assert.Equal(25, All<Ice_ForceBreak>()[0].breakForce);
        Assert.Equal(new[] { 1f, 2f, 3f }, All<Block>().Select(b => b.massCache));
        var points = All<LineForHang>().Select(l => l.point.position).ToList();
        Assert.Equal(3, points.Count);
        Assert.All(All<Block>(), b => Assert.Contains(points, p => Vector2.Distance(p, b.transform.Find("point").position) < 1e-4));
    }

    [Fact]
    public void ShippedLevelLoadsFromResources()
    {
        LevelTestScene.Build("100101");
        GameManager.I.LoadLevel("1", true);
        var items = DataUtil.LoadLevelDataOnMainGame(1).levelGameItemData;
        Assert.Equal(3, items.Count);
        // Each item read from level 1 must exist by its exact name at its saved position.
        Assert.All(items, i => Assert.Contains(All<Transform>(), t => t.gameObject.name == i.itemName && t.position.Equals((Vector3)i.pos)));
    }

    [Fact]
    public void SavedLevelReadsBackWithItsTypeData()
    {
        var ice = new GameItemData { itemName = "ice", pos = new Vector2(1, 2.5f), mass = 4 };
        ice.SetGameType(GameObjType.ForceBreak);
        ice.gameItemData_ForceBreak.BreakForce = 30;
        // Setting the same type a second time must keep the break force set in between, because
        // the read-back below expects 30.
        ice.SetGameType(GameObjType.ForceBreak);
        var block = new GameItemData { itemName = "block", isCtrlObj = true };
        block.SetGameType(GameObjType.Normal);
        Assert.True(block.gameItemData_ForceBreak == null && block.gameItemData_SpringItem == null && block.gameItemData_SeesawData == null);
        var level = new LevelData { levelId = "4242", levelGameItemData = new List<GameItemDataForJson> { new GameItemDataForJson(ice), new GameItemDataForJson(block) } };
        // The level is written under id 4242 and read back through the creator path, so
        // GameItemDataForJson is covered in both directions.
        DataUtil.SaveLevelData("4242", JsonUtility.ToJson(level));
        var read = DataUtil.LoadLevelDataOnCreator(4242).levelGameItemData.Select(GameItemDataForJson.toGameItemData).ToList();
        Assert.Equal((GameObjType.ForceBreak, 30, new Vector2(1, 2.5f), 4), (read[0].type, read[0].gameItemData_ForceBreak.BreakForce, read[0].pos, read[0].mass));
        Assert.Equal((GameObjType.Normal, true, "block"), (read[1].type, read[1].isCtrlObj, read[1].itemName));
    }

    [Fact]
    public void DragSnapsToTheGridOneUnitUpWithinItsClamps()
    {
        LevelTestScene.Build("100101");
        var block = All<Block>()[0];
        var drag = block.GetComponent<QuickDrag>();
        var marker = GameManager.I.rectTransformDragFlag;
        drag.StartDrag();
        // Each entry is (target x, target y, expected x, expected y). The expected values round x
        // to the nearest unit and hold it within -15..15, and they round y, add one and hold it
        // within 3..5. For example, (2.4, 2.6) gives 2 and 3 + 1 = 4, (-2.6, 3.2) gives -3 and 4,
        // and (20, -9) gives 15 and -8, which is raised to 3.
        var moves = new[] { (2.4f, 2.6f, 2, 4), (-2.6f, 3.2f, -3, 4), (-20, 9, -15, 5), (20, -9, 15, 3), (6, 2, 6, 3) };
        foreach (var (x, y, snappedX, snappedY) in moves)
        {
            drag.DragTo(new Vector3(x, y));
            Engine.RunFrame();
            Assert.Equal(new Vector3(snappedX, snappedY), block.transform.localPosition);
        }
        // At (6, 3) the marker is red. Moving to (2, 2), which snaps to (2, 3), turns it green and
        // fits it to the block collider's centre and size.
        Assert.Equal(Color.red, marker.GetComponent<Image>().color);
        drag.DragTo(new Vector3(2, 2));
        Engine.RunFrame();
        var bounds = block.GetComponent<BoxCollider2D>().bounds;
        Assert.Equal((Color.green, bounds.center, (Vector2)bounds.size), (marker.GetComponent<Image>().color, marker.transform.position, marker.sizeDelta));
        drag.EndDrag();
    }

    [Fact]
    public void DropOverAPlacedColliderIsSentBackElseTheBlockFalls()
    {
        LevelTestScene.Build("100101");
        var start = All<Block>()[0].transform.localPosition;
        foreach (var (x, y) in new[] { (6f, 2f), (0f, 2f) })
        {
            // Both drops are sent back to the start position at scale 0.6, with dragging enabled
            // again.
            var back = LevelTestScene.Drag(x, y);
            Assert.Equal((start, 0.6f, true), (back.transform.localPosition, back.transform.localScale.x, back.GetComponent<QuickDrag>().enabled));
        }
        // At (-6, 4) the block covers the last hanging block, which is not placed.
        foreach (var (x, y) in new[] { (3f, 2f), (-6f, 4f) })
        {
            // These drops stay where they are as a falling dynamic body with mass 0 and dragging
            // off.
            var body = LevelTestScene.Drag(x, y).GetComponent<Rigidbody2D>();
            Assert.Equal((RigidbodyType2D.Dynamic, 0f, false), (body.bodyType, body.mass, body.GetComponent<QuickDrag>().enabled));
        }
    }

    [Fact]
    public void LandingPlacesTheBlockThenGivesItsMassAndPuffsFog()
    {
        LevelTestScene.Build("100101");
        var ground = Item("ground").GetComponentInChildren<SpriteRenderer>().transform;
        foreach (var (x, width) in new[] { (3f, 1), (9f, 2) })
        {
            var fogs = LevelTestScene.Count("fog");
            var block = LevelTestScene.Drag(x, 2);
            var body = block.GetComponent<Rigidbody2D>();
            Frames(300, body.IsSleeping);
            // On the frame the block comes to rest, the ground is not yet at y -6 and one fog is
            // added per unit of width. The collider joins c2dInGame, sized width by 1, and the
            // mass stays 0 until the next frame copies massCache.
            Assert.NotEqual(-6, ground.position.y);
            Assert.Equal(width, LevelTestScene.Count("fog") - fogs);
            Assert.Contains(block.GetComponent<BoxCollider2D>(), GameManager.I.c2dInGame);
            Assert.Equal(new Vector2(width, 1), block.GetComponent<BoxCollider2D>().size);
            Assert.Equal(0, body.mass);
            Engine.RunFrame();
            Assert.Equal(block.massCache, body.mass);
        }
        var puff = All<Transform>().First(t => t.gameObject.name == "fog").position;
        // The fog found first is expected under the first landing, at x 3, y -5.5 and z -2.
        Assert.True(Vector2.Distance(new Vector2(3, -5.5f), puff) < 1e-4 && puff.z == -2);
        Frames(10);
        // Ten more frames bring the ground down to y -6.
        Assert.Equal(-6, ground.position.y);
    }

    [Fact]
    public void TouchingPlacedItemsFlashGreenForOneSecond()
    {
        LevelTestScene.Build("100101");
        var sprites = new[] { "block", "ground", "pillar", "ice" }.Select(n => Item(n).GetComponentInChildren<SpriteRenderer>()).ToList();
        LevelTestScene.Drag(3, 2);
        Engine.RunFrame();
        // One frame after the drop the game starts checking for rest. Once that ends, the block,
        // ground and pillar flash green while the ice stays white; the block is still green 45
        // frames later and everything is white again after 10 more.
        Assert.True(GameManager.I.isCheckSleep);
        Frames(300, () => !GameManager.I.isCheckSleep);
        Assert.Equal(new[] { Color.green, Color.green, Color.green, Color.white }, sprites.Select(s => s.color));
        Frames(45);
        Assert.Equal(Color.green, sprites[0].color);
        Frames(10);
        Assert.All(sprites, s => Assert.Equal(Color.white, s.color));
    }

    [Fact]
    public void IceBreaksUnderASmoothedLoadOverItsBreakForce()
    {
        LevelTestScene.Build("100101");
        var broken = All<Ice_ForceBreak>()[0];
        // A break force of 5 lies below the load the stub reports, which is the weight of the body
        // and of all that rests on it, so the ice breaks in the first frame.
        broken.GetComponent<Joint2D>().breakForce = 5;
        Engine.RunFrame();
        Assert.False(broken.gameObject.activeSelf || broken.GetComponent<Collider2D>().enabled);
        LevelTestScene.Play(new[] { "100101", "0,3", "9,2" });
        var ice = All<Ice_ForceBreak>()[0];
        Frames(100);
        Assert.True(ice.gameObject.activeSelf);
        // The block is dragged and frames run until it gets its mass.
        var body = LevelTestScene.Drag(0, 4).GetComponent<Rigidbody2D>();
        Frames(300, () => body.mass > 0);
        // The load is already over breakForce, yet the ice survives the next frame and is gone
        // within 20 more, so the break follows a value that builds up over frames rather than the
        // load of a single frame.
        Assert.True(ice.GetComponent<Joint2D>().reactionForce.magnitude > ice.breakForce);
        Engine.RunFrame();
        Assert.True(ice.gameObject.activeSelf);
        Frames(20);
        Assert.False(ice.gameObject.activeSelf);
        Assert.All(ice.GetComponents<Collider2D>(), c => Assert.False(c.enabled));
        Assert.Equal(1, LevelTestScene.Count("fangkuaisuipian"));
    }

    [Fact]
    public void SpringTakesItsRestDistanceAndStiffnessAndStretchesItsSprite()
    {
        LevelTestScene.Build("100101");
        var spring = All<Item_spring>()[0];
        var sprite = spring.transform.Find("spring");
        // Expected values: the moving body sits 2 up and the joint frequency is 3, with the sprite
        // stretched to 1.25 in y and centred at 1.75.
        Assert.Equal((2f, 3f), (spring.MoveR2d.transform.localPosition.y, spring.sj2d.frequency));
        Assert.Equal((1.25f, 1.75f), (sprite.localScale.y, sprite.localPosition.y));
    }

    [Fact]
    public void SeesawTakesItsAngleLimits()
    {
        LevelTestScene.Build("100101");
        var hinge = All<Seesaw>()[0].GetComponent<HingeJoint2D>();
        Assert.Equal((true, -20f, 20f), (hinge.useLimits, hinge.limits.min, hinge.limits.max));
    }

    [Fact]
    public void CameraDrawsTheGridOrLogsAnErrorWithoutMaterial()
    {
        LevelTestScene.Build("100101");
        // Two vertices per grid line, 15 + 27 lines. The first vertex is (82.5, 67.5) pixels
        // divided by 1920 and 1080, a point in the 0 to 1 space that LoadOrtho uses.
        Assert.Equal(2 * (15 + 27), GL.vertices.Count);
        Assert.True(Vector2.Distance(new Vector2(82.5f / 1920, 67.5f / 1080), GL.vertices[0]) < 1e-5);
        All<DrawLine>()[0].material = null;
        var errors = new List<string>();
        // Catches error messages that Debug raises through logMessageReceived. The listener is
        // removed right after the frame so other tests don't collect into it.
        Application.LogCallback log = (message, trace, type) => { if (type == LogType.Error) errors.Add(message); };
        Application.logMessageReceived += log;
        Engine.RunFrame();
        Application.logMessageReceived -= log;
        // Without a material the next frame draws no vertex and logs exactly one error.
        Assert.Empty(GL.vertices);
        Assert.Single(errors);
    }

    [Fact]
    public void LogFileTakesEveryMessageTheFirstTruncatingIt()
    {
        LevelTestScene.Build("100101");
        File.WriteAllText("log.txt", "an earlier run\n");
        // Resetting FileUtil's private logIndex to 0 makes the next message count as the first, so
        // it truncates the file and drops the earlier run's line.
        typeof(FileUtil).GetField("logIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Debug.Log("first");
        Debug.LogError("second");
        Debug.Log("third");
        var log = File.ReadAllText("log.txt");
        // Only the error gets a stack trace, and only one stackTrace line appears. Later messages
        // are appended after a newline and a space.
        Assert.StartsWith("{Log} first\n{Error} second\nstackTrace =\n", log);
        Assert.EndsWith("\n {Log} third\n", log);
        Assert.Single(log.Split('\n'), l => l.StartsWith("stackTrace"));
    }

    [Fact]
    public void BackToCreatorClosesTheTestScene()
    {
        // Main is expected to leave the active scene at Creator with no GameManager or hanging
        // lines left alive.
        LevelTestScene.Main(new[] { "100101" });
        Assert.Equal("Creator", SceneManager.GetActiveScene().name);
        Assert.Empty(All<GameManager>());
        Assert.Empty(All<LineForHang>());
    }

    [Fact]
    public void ForceGizmoIsTheJointReactionFromTheObstacle()
    {
        LevelTestScene.Build("100101");
        var ice = All<Ice_ForceBreak>()[0];
        ice.DrawForce();
        var from = ice.transform.position;
        // The stub's Gizmos stores the one ray DrawForce draws as its start and end points, so the
        // list must hold exactly those two.
        Assert.Equal(new[] { from, from + (Vector3)ice.GetComponent<Joint2D>().reactionForce }, Gizmos.vertices);
    }
}
