/*
 * Reads every config table once, when Instance is first read, into dictionaries keyed by each
 * row's first column parsed as an int. Each file's first line lists field names; later lines are
 * tab-separated values set on a new row object by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The config tables, each read by id from a tab-separated file under Resources/Config whose first line names the fields.
/// </summary>
public class DataCenter {
    private static DataCenter instance;
    public static DataCenter Instance {
        get { return instance ?? (instance = new DataCenter()); }
    }

    public Dictionary<int, Items> ItemsDB = Load<Items>("Items");
    public Dictionary<int, Goods> GoodsDB = Load<Goods>("Goods");
    public Dictionary<int, LevelAttr> LevelAttrDB = Load<LevelAttr>("LevelAttr");
    public Dictionary<int, WeaponConfig> WeaponDB = Load<WeaponConfig>("Weapon");
    public Dictionary<int, EnemyAttr> RoleDB = Load<EnemyAttr>("Role");

    private static Dictionary<int, T> Load<T>(string name) where T : new() {
        var table = new Dictionary<int, T>();
        string[] lines = Resources.Load<TextAsset>("Config/" + name).text.Split('\n');
        string[] fields = lines[0].Trim().Split('\t');
        for (int i = 1; i < lines.Length; i++) {
            string[] values = lines[i].TrimEnd('\r').Split('\t');
            // Rows with fewer values than header fields are skipped, such as a trailing empty
            // line.
            if (values.Length < fields.Length) {
                continue;
            }
            T row = new T();
            for (int j = 0; j < fields.Length; j++) {
                // Each header name must be a public field of T.
                var field = typeof(T).GetField(fields[j]);
                // Enum fields parse by name; the others convert with the invariant culture, so
                // "1.5" reads the same on any locale.
                field.SetValue(row, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, values[j]) : Convert.ChangeType(values[j], field.FieldType, CultureInfo.InvariantCulture));
            }
            // The first column must be the int id; when two rows share an id, the later one wins.
            table[int.Parse(values[0])] = row;
        }
        return table;
    }
}

public class Items {
    public int id;
    public string name;
    public string pic;
}

public class Goods {
    public int id;
    public int unit;
    public float price;
}

public class LevelAttr {
    public int id;
    public int id_sta;
    public string levelDataName;
    public string levelTrigger, triggerID;
    // The victory condition (a VictoryConditionType name, empty: none) with its comma-separated parameters.
    public string victory, victoryParam;
    public LevelType levelType;
}
