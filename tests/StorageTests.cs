/*
 * Tests the local storage models. Each test writes through a model from LocalStorageMgr, calls
 * Restart, and reads back a new model instance to check what was kept. Models are fetched by goods
 * type, and several of them share TFire_Item.
 */
using System.Linq;
using Xunit;

public class StorageTests : GameTest {
    [Fact]
    public void ItemCountsAddUpAndReload() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageItemModel>(GoodsFactory.Types.TFire_Item);
        // Adding the same id adds up the numbers: 3 + 2 = 5. A call with no number counts as 1.
        model.AddLocalData(2001, 3);
        model.AddLocalData(2002);
        model.AddLocalData(2001, 2);
        Assert.Equal(5, (int)model.GetLocalData(2001).Number);
        Assert.Null(model.GetLocalData(9999));
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageItemModel>(GoodsFactory.Types.TFire_Item);
        // Since the model is a different object, the values read back come from storage.
        Assert.NotSame(model, loaded);
        Assert.Equal(2, loaded.Datas.Count);
        Assert.Equal(5, (int)loaded.GetLocalData(2001).Number);
        Assert.Equal(1, (int)loaded.GetLocalData(2002).Number);
    }

    [Fact]
    public void GunsAndBackpacksReload() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun);
        // Backpacks 0 and 1 exist from the start, each with gun 1101 in slot 0.
        Assert.Equal(new[] { 0, 1 }, model.Backpack.Select(b => (int)b.BackpackId));
        Assert.All(model.Backpack, b => Assert.Equal(1101, (int)b.Backpack.Single(s => s.Id == 0).Value));
        model.AddLocalData(1101, 1, 0, 0);
        model.AddLocalData(1203, 1, 0, 0);
        model.SetLocalData(2, 4, 2, 1);
        model.SetLocalData(1, true);
        model.SetBackpack(1, 2, 2);
        model.SetBackpack(1, 1, 1);
        // The arguments are backpack, slot and gun. Slot 1 of backpack 1 is set twice, and the
        // later value, 1, is the one kept.
        model.SetBackpack(0, 3, 2);                                 // a slot and a backpack out of sequence
        model.SetBackpack(4, 0, 1);
        model.SetUseBackpack(1);
        model.SetAddisArchive();
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageGunModel>(GoodsFactory.Types.TFire_Gun);
        Assert.Equal(2, loaded.Datas.Count);
        var upgraded = loaded.Datas[1];
        // The entry at position 1 is gun 1203, with level 4, quality 2, grade 1 and state false.
        // The entry at position 0 has state true.
        Assert.Equal((1203, 4, 2, 1, false), ((int)upgraded.WeaponID, (int)upgraded.Level, (int)upgraded.Quality, (int)upgraded.QualityGrade, (bool)upgraded.State));
        Assert.True(loaded.Datas[0].State);
        // Backpack 4 was added by SetBackpack, after 0 and 1.
        Assert.Equal(new[] { 0, 1, 4 }, loaded.Backpack.Select(b => (int)b.BackpackId));
        loaded.IsExist(1, out StorageBackpackData pack);
        // The slots are sorted first because their stored order is not checked.
        Assert.Equal(new[] { (0, 1101), (1, 1), (2, 2) }, pack.Backpack.Select(s => ((int)s.Id, (int)s.Value)).OrderBy(s => s));
        loaded.IsExist(0, out pack);
        Assert.Equal(new[] { (0, 1101), (3, 2) }, pack.Backpack.Select(s => ((int)s.Id, (int)s.Value)).OrderBy(s => s));
        loaded.IsExist(4, out pack);
        // Backpack 4 holds only the slot that was set. It gets no default 1101.
        Assert.Equal(new[] { (0, 1) }, pack.Backpack.Select(s => ((int)s.Id, (int)s.Value)));
        Assert.Equal(1, (int)loaded.curUseBackpack);
        Assert.True(loaded.isArchive);
    }

    [Fact]
    public void LevelBoxKeepsOneRecordPerLevel() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageLevelBoxModel>(GoodsFactory.Types.TFire_Item);
        model.SetLocalData(101, 1);
        model.SetLocalData(102, 1);
        model.SetLocalData(101, 2);
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageLevelBoxModel>(GoodsFactory.Types.TFire_Item);
        Assert.Equal(2, loaded.Datas.Count);
        // Setting level 101 again replaces its record rather than adding one, so there are 2
        // records and 101's state is 2.
        Assert.Equal(2, (int)loaded.GetLocalData(101).State);
    }

    [Fact]
    public void ChapterFoundByChapterAndDifficulty() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageLevelChapterModel>(GoodsFactory.Types.TFire_Item);
        model.AddLocalData(1, 0, 1);
        model.AddLocalData(1, 1, 2);
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageLevelChapterModel>(GoodsFactory.Types.TFire_Item);
        // Records are found by the pair of chapter and difficulty. A pair that was never added
        // gives null.
        Assert.Equal(2, (int)loaded.GetLocalData(1, 1).CompoleteState);
        Assert.Null(loaded.GetLocalData(2, 0));
    }

    [Fact]
    public void InvestRecordsListedByActivity() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageInvestRecordModel>(GoodsFactory.Types.TFire_Item);
        model.AddLocalData(7, 100, 150);
        model.AddLocalData(8, 200, 300);
        model.AddLocalData(7, 50, 80);
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageInvestRecordModel>(GoodsFactory.Types.TFire_Item);
        // Activity 7 lists both of its records in the order they were added.
        Assert.Equal(new[] { 150, 80 }, loaded.GetLocalData(7).Select(r => (int)r.MoneyGet));
    }

    [Fact]
    public void LevelTaskRecordRoundTrips() {
        var data = new StorageLevelData { levelID = 101, taskID1 = 1, taskID2 = 2, taskID3 = 3, levelState = 4 };
        data.SetKeyAndUniqueID("LevelData", 5);
        data.Save();
        var loaded = new StorageLevelData();
        // Load with the same key and id gives back all five fields.
        loaded.Load("LevelData", 5);
        Assert.Equal(new[] { 101, 1, 2, 3, 4 }, new int[] { loaded.levelID, loaded.taskID1, loaded.taskID2, loaded.taskID3, loaded.levelState });
    }

    [Fact]
    public void ExchangeRecordsKeptPerEvent() {
        var model = LocalStorageMgr.Instance.GetLocalData<StorageSorceExchangeRecordModel>(GoodsFactory.Types.TFire_ActiveSorceExchange);
        model.SaveValue = "31";
        model.Save();
        model.actId = "31";
        model.SaveInfo("task", "1", "2");
        model.actId = "32";
        // SaveInfo is scoped by actId, so under "32" the key saved under "31" reads 0.
        Assert.Equal(0, model.LoadInfo("task", "1"));
        Restart();
        var loaded = LocalStorageMgr.Instance.GetLocalData<StorageSorceExchangeRecordModel>(GoodsFactory.Types.TFire_ActiveSorceExchange);
        Assert.Equal("31", loaded.SaveValue);
        loaded.actId = "31";
        // Both SaveValue and the value saved under event "31" survive the restart.
        Assert.Equal(2, loaded.LoadInfo("task", "1"));
    }
}
