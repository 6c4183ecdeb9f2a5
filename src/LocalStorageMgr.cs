/*
 * Caches one save-data model per goods type, loading it under the type's name on first request.
 */
using System.Collections.Generic;

/// <summary>
/// Hands out the save-data models, each loaded once under its type's name.
/// </summary>
public class LocalStorageMgr {
    private static LocalStorageMgr instance;
    public static LocalStorageMgr Instance {
        // The constructor stores itself in instance, so later accesses reuse it.
        get { return instance ?? new LocalStorageMgr(); }
    }

    private readonly Dictionary<GoodsFactory.Types, StorageModel> models = new Dictionary<GoodsFactory.Types, StorageModel>();

    public LocalStorageMgr() {
        instance = this;
    }

    public T GetLocalData<T>(GoodsFactory.Types type) where T : StorageModel, new() {
        StorageModel model;
        if (!models.TryGetValue(type, out model)) {
            model = new T();
            model.Load(type.ToString());
            models[type] = model;
        }
        // Asking for a type with a different T than before makes this cast throw.
        return (T)model;
    }
}
