using System.Collections;
using UnityEngine;

/// <summary>
/// A window that UIManager loads; Close hides it at once and destroys it after the given delay.
/// </summary>
public class UIBase : MonoBehaviour {
    protected void Awake() {
    }

    protected void Start() {
    }

    protected void OnDestroy() {
    }

    public void Close(float delay = 0f) {
        gameObject.SetActive(false);
        UIManager.Instance.StartCoroutine(DestroyLater(delay));
    }

    private IEnumerator DestroyLater(float delay) {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
}
