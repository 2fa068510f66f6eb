using UniRx;
using UnityEngine;

/// <summary>
/// Flies an icon from a point on the screen to the HUD, to show something collected going there.
/// </summary>
public class SlerpManager : MonoBehaviour {
    [SerializeField] private GameObject iconPrefab;
    [SerializeField] private Transform hudTarget;
    [SerializeField] private float duration = 0.5f;

    public void SlerpFromHud(Vector3 position) {
        GameObject icon = Instantiate(iconPrefab);
        icon.transform.SetParent(transform, false);
        icon.transform.position = position;
        float startTime = Time.time;
        Observable.EveryUpdate()
            .Select(_ => (Time.time - startTime) / duration)
            .TakeWhile(t => t < 1f)
            .Subscribe(t => icon.transform.position = Vector3.Slerp(position, hudTarget.position, t),
                       () => Destroy(icon))
            .AddTo(icon.transform);
    }
}
