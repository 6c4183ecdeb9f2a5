using System;
using UnityEngine;

/// <summary>
/// Helpers for the UI scripts.
/// </summary>
public static class UIHelper {
    public static string Num(int value) {
        return value.ToString();
    }

    // The child at this path under parent, or else under the first descendant that holds it.
    public static Transform Child(Transform parent, string path) {
        Transform child = parent.Find(path);
        for (int i = 0; child == null && i < parent.childCount; i++) {
            child = Child(parent.GetChild(i), path);
        }
        return child;
    }

    public static GameObject ChildObj(Transform parent, string path) {
        return Child(parent, path).gameObject;
    }

    public static T SubComponentGet<T>(Transform parent, string path) {
        return Child(parent, path).GetComponent<T>();
    }

    public static void AddClickCallback(Transform parent, string path, UIEventListener.VoidDelegate callback) {
        AddClickCallbackSelf(Child(parent, path), callback);
    }

    public static void AddClickCallbackSelf(Transform target, UIEventListener.VoidDelegate callback) {
        UIEventListener.Get(target.gameObject).onClick += callback;
    }

    // Hands the texture of that name (a blank placeholder here) to the callback.
    public static void LoadTexture(string name, Action<Texture> callback) {
        callback(Resources.Load<Texture>(name));
    }
}
