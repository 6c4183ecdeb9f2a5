using System;
using UnityEngine;

/// <summary>
/// The new-enemy card shown after the enemy's close-up; a click closes it and raises Finish.
/// </summary>
public class Branch : MonoBehaviour
{
    public static event Action Finish;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    void OnClick()
    {
        gameObject.SetActive(false);
        if (Finish != null)
            Finish();
    }
}
