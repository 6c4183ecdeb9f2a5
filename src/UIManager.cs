using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The UI root: loads a window from its prefab under it and hands the window to the caller on the next frame.
/// </summary>
public class UIManager : MonoBehaviour {
    private static UIManager instance;
    public static UIManager Instance {
        get {
            if (instance == null) {
                instance = new GameObject("UIRoot").AddComponent<UIManager>();
            }
            return instance;
        }
    }

    public void LoadUI(string path, Action<UIBase> callback) {
        StartCoroutine(Load(path, callback));
    }

    private IEnumerator Load(string path, Action<UIBase> callback) {
        yield return null;
        callback(Instantiate(Resources.Load<GameObject>(path), transform).GetComponent<UIBase>());
    }
}
