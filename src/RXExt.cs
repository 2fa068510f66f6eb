using System;
using UniRx;
using UnityEngine;

public static class RXExt {
    /// <summary>
    /// Shows the object while the source says true and hides it while it says false.
    /// </summary>
    public static IDisposable SubscribeToActive(this IObservable<bool> source, GameObject gameObject) {
        return source.Subscribe(gameObject.SetActive);
    }

    /// <summary>
    /// Hides the object, so that its active state is seen to end, then destroys it.
    /// </summary>
    public static void DestroyAndNotify(this GameObject gameObject) {
        gameObject.SetActive(false);
        UnityEngine.Object.Destroy(gameObject);
    }
}
