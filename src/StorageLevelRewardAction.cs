/*
 * Stores each event's state, and the state and completion count of each of its missions, in
 * ObscuredPrefs. The model key holds the number of records. Record n lives under that key followed
 * by n, as a flat list: event id, event state, then three values per mission. AddLocalData appends
 * a new numbered record with every mission at zero. The getters and setters find the record by
 * event id, change it, and write the whole record back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// One event's state and its missions (id, state, completion count), stored as joined values under the model key followed by its 1-based id.
/// </summary>
public class StorageLevelRewardActionData {
    public class Mission {
        public ObscuredInt ID;
        public ObscuredInt State;
        public ObscuredInt Complate;
    }

    public ObscuredString Key { get; private set; }
    public ObscuredInt UniqueID { get; private set; }
    public ObscuredInt ActiveID;
    public ObscuredInt State;
    public List<Mission> Missions = new List<Mission>();
    public void SetKeyAndUniqueID(ObscuredString key, ObscuredInt uniqueID) {
        UniqueID = uniqueID;
        Key = key;
    }
    public void Load(ObscuredString key, ObscuredInt uniqueID) {
        SetKeyAndUniqueID(key, uniqueID);
        var sLine = LocalStorageHelper.StringToArray(ObscuredPrefs.GetString(key + UniqueID.ToString()));
        ActiveID = int.Parse(sLine[0]);
        State = int.Parse(sLine[1]);
        // Values after the first two are read in groups of three, and a trailing group of fewer
        // than three is ignored. For example, 8 values give missions from indexes 2–4 and 5–7,
        // while 7 values give only the first.
        for (int i = 2; i + 2 < sLine.Length; i += 3) {
            Missions.Add(new Mission { ID = int.Parse(sLine[i]), State = int.Parse(sLine[i + 1]), Complate = int.Parse(sLine[i + 2]) });
        }
    }
    public void Save() {
        // Builds the same layout Load reads: event id, event state, then id, state and completion
        // for each mission in list order.
        var values = new List<object> { ActiveID, State };
        foreach (var mission in Missions) {
            values.AddRange(new object[] { mission.ID, mission.State, mission.Complate });
        }
        ObscuredPrefs.SetString(Key + UniqueID.ToString(), LocalStorageHelper.ArrayToString(values.ToArray()));
    }
    public Mission GetMission(int missionID) {
        return Missions.Find(m => m.ID == missionID);
    }
}

public class StorageLevelRewardActionModel : StorageModel {
    public enum ActiveState {
        Permanent = 1,
    }

    public enum MissionState {
        NoGet,
        CanGet,
        GetData,
    }

    public ObscuredInt SaveCount;
    public List<StorageLevelRewardActionData> Datas = new List<StorageLevelRewardActionData>();

    public override void Load(string key) {
        IsLoad = true;
        SaveKey = key;
        SaveCount = ObscuredPrefs.GetInt(SaveKey);
        for (int i = 0; i < SaveCount; i++) {
            var item = new StorageLevelRewardActionData();
            item.Load(SaveKey, i + 1);
            Datas.Add(item);
        }
    }
    public override void Save() {
        ObscuredPrefs.SetInt(SaveKey, Datas.Count);
    }

    /// <summary>
    /// Always appends a new record, even when the event already has one. The record is written
    /// before the count is.
    /// </summary>
    public StorageLevelRewardActionData AddLocalData(int activeID, int state, ObscuredInt[] missionIDs) {
        SaveCount++;
        var item = new StorageLevelRewardActionData();
        item.SetKeyAndUniqueID(SaveKey, SaveCount);
        item.ActiveID = activeID;
        item.State = state;
        foreach (var id in missionIDs) {
            // New missions start at state 0, which is NoGet, and completion 0.
            item.Missions.Add(new StorageLevelRewardActionData.Mission { ID = id });
        }
        item.Save();
        Datas.Add(item);
        Save();
        return item;
    }

    public StorageLevelRewardActionData GetLocalData(int activeID) {
        // FindLast means that when an event has several records, the most recently added one is
        // used.
        return Datas.FindLast(d => d.ActiveID == activeID);
    }

    public ObscuredInt GetLocalDataMissionState(int activeID, int missionID) {
        // The event must have a record that holds this mission.
        return GetLocalData(activeID).GetMission(missionID).State;
    }

    public ObscuredInt GetLocalDataMissionComplate(int activeID, int missionID) {
        return GetLocalData(activeID).GetMission(missionID).Complate;
    }

    public void SetLocalData(int activeID, int activeState, int missionID, int missionState) {
        var item = GetLocalData(activeID);
        item.State = activeState;
        item.GetMission(missionID).State = missionState;
        item.Save();
    }

    public void AddLocalComplateData(int activeID, int missionID, int complate) {
        var item = GetLocalData(activeID);
        // Adds to the stored completion count and rewrites the whole record, missions included.
        item.GetMission(missionID).Complate += complate;
        item.Save();
    }
}
