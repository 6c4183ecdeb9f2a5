using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Loads a level's data from its file under SUB_LEVEL_BIN_PATH.
/// </summary>
public class LevelBatchDataCenter {
    public static LevelDataInfo CreateLevelObjectWithFile(string fileName) {
        var asset = Resources.Load<TextAsset>(LevelDefine.SUB_LEVEL_BIN_PATH + fileName);
        if (asset == null) {
            return null;
        }
        using (var reader = new StringReader(asset.text)) {
            return (LevelDataInfo)new XmlSerializer(typeof(LevelDataInfo)).Deserialize(reader);
        }
    }
}
