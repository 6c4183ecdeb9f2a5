/*
 * Tests the level data containers. These are LevelDataInfo's lists, which keep separate counts,
 * LevelFlock2's enemy array, and the shared Remove helper. The tests also cover the depth of an
 * enemy clone, the editor object names, the ordering of FlockIndex, and loading a level file by
 * name.
 */
using UnityEngine;
using Xunit;

public class LevelDataTests : GameTest {
    [Fact]
    public void ListsGrowAndAreReplaced() {
        var level = new LevelDataInfo();
        var first = level.AddBirth();
        var second = level.AddBirth();
        Assert.Equal(2, level.birthCount);
        Assert.Same(second, level.birth[1]);
        level.SetBirth(new[] { first });
        Assert.Equal(1, level.birthCount);
        // Passing null empties the list and sets the count to 0.
        level.SetBirth(null);
        Assert.Equal(0, level.birthCount);

        var flock = level.AddFlock(new LevelFlock());
        Assert.Same(flock, level.GetFlock(0));
        // An index past the end and a negative index both give null rather than throwing.
        Assert.Null(level.GetFlock(1));
        Assert.Null(level.GetFlock(-1));

        level.AddSceneSwitch().switchID = 4;
        level.AddSceneSwitch().switchID = 9;
        // Scene switches are looked up by switchID, not by position, so 9 finds the second one and
        // 5 finds none.
        Assert.Equal(9, level.GetSceneSwitch(9).switchID);
        Assert.Null(level.GetSceneSwitch(5));
    }

    [Fact]
    public void RemoveShiftsLaterItemsDown() {
        var items = new[] { 1, 2, 3 };
        var count = 3;
        // Removing index 0 shifts 2 and 3 down and trims the array to the new count.
        LevelDataCommFunc.Remove(0, ref items, ref count);
        Assert.Equal(new[] { 2, 3 }, items);
        // An index outside the count is ignored, and the count stays 2.
        LevelDataCommFunc.Remove(5, ref items, ref count);
        Assert.Equal(2, count);
    }

    [Fact]
    public void FlockEnemiesAddDeleteAndSet() {
        var flock = new LevelFlock2();
        // A new flock starts with one placeholder enemy, and the first AddEnemy takes its place.
        var placeholder = flock.Enemy[0];
        var a = flock.AddEnemy(new LevelEnemy2 { RoleID = 1 });
        var b = flock.AddEnemy(new LevelEnemy2 { RoleID = 2 });
        Assert.Equal(new[] { a, b }, flock.Enemy);
        Assert.NotSame(placeholder, a);
        flock.DeleteEnemy(0);
        Assert.Equal(new[] { b }, flock.Enemy);
        flock.SetEnemy(null);
        Assert.Equal(0, flock.EnemyCount);
        // After SetEnemy(null) the count is 0, but the array keeps a single element.
        Assert.Single(flock.Enemy);

        var enemy = new LevelEnemy2 { RoleID = 3, normalAttr = new NormalAttr(), patrolPoints = new[] { Vector3.one }, patrolRadius = 4 };
        // Clone gives the copy its own normalAttr and patrolPoints. Writing through the copy
        // leaves the original at zero and one.
        var copy = enemy.Clone();
        copy.normalAttr.Position = copy.patrolPoints[0] = Vector3.up;
        Assert.Equal((3, 4f, Vector3.zero, Vector3.one), (copy.RoleID, copy.patrolRadius, enemy.normalAttr.Position, enemy.patrolPoints[0]));
    }

    [Fact]
    public void NamesAndIndexOrder() {
        Assert.Equal("Player", LevelEditDataAttr.GetObjectName(LevelEditDataAttr.EditType.Player));
        Assert.Equal("SparePoint_", LevelEditDataAttr.GetObjectName(LevelEditDataAttr.EditType.SparePoint));
        Assert.Equal(("SceneFlock_", "SceneBlock_"), (LevelEditDataAttr.GetObjectName(LevelEditDataAttr.EditType.SceneFlock), LevelEditDataAttr.GetObjectName(LevelEditDataAttr.EditType.SceneBlock)));
        // A type with no name mapped gives "UNKNOW".
        Assert.Equal("UNKNOW", LevelEditDataAttr.GetObjectName(LevelEditDataAttr.EditType.SafeArea));
        // FlockIndex orders by its first value, then its second. A third value does not affect the
        // comparison.
        Assert.True(new FlockIndex(1, 5).CompareTo(new FlockIndex(2, 0)) < 0);
        Assert.True(new FlockIndex(2, 3).CompareTo(new FlockIndex(2, 1)) > 0);
        Assert.Equal(0, new FlockIndex(2, 1, 7).CompareTo(new FlockIndex(2, 1)));
    }

    [Fact]
    public void LevelFileLoads() {
        var level = LevelBatchDataCenter.CreateLevelObjectWithFile("Level_1001");
        Assert.Equal(1001, level.LevelID);
        Assert.Equal(new Vector3(0, 0, 0), level.birth[0].Position);
        Assert.Equal(2, level.Flock[0].Enemy.Length);
        Assert.Equal(4, level.sparePoints.Length);
        Assert.Equal(new Vector3(20, 0, 20), level.sparePoints[1].Position);
        // A level file that does not exist gives null.
        Assert.Null(LevelBatchDataCenter.CreateLevelObjectWithFile("Missing"));
    }
}
