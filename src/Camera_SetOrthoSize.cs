/*
 * Sets the main camera's orthographic size below a target derived from the screen aspect ratio,
 * then eases it up to that target over zoomOutTime seconds along zoomOutCurve.
 */
using UniRx;
using UnityEngine;

public class Camera_SetOrthoSize : MonoBehaviour
{

    [SerializeField]
    public AnimationCurve zoomOutCurve;
    public float zoomOutTime = 5f;
    public float zoomOutOrthoDistance = 1.3f;

    void Start()
    {
        Vector3 anchorPos = new Vector3(-7.6f, 0f, 7.6f);
        float doNotChange = 0.4522f;
        float startTime = Time.time;
        float sizeX = Screen.width;
        float sizeY = Screen.height;

        // Wider screens give a smaller size; at 1920x1080 this is 0.9522 * 10.748 / 1.778, about
        // 5.76.
        float endOrthoSize = (0.5f + doNotChange) * anchorPos.magnitude / (sizeX / sizeY);


        float startOrthoSize = endOrthoSize - zoomOutOrthoDistance;
        Camera.main.orthographicSize = startOrthoSize;
        // TakeWhile completes on the first value not below endOrthoSize without applying it.
        Observable.EveryUpdate()
            .Select(_ => (Time.time - startTime) / zoomOutTime)
            .Select(t => Mathf.Lerp(startOrthoSize, endOrthoSize, zoomOutCurve.Evaluate(t)))
            .TakeWhile(camSize => camSize < endOrthoSize)
            .Subscribe(camSize =>
        {
            Camera.main.orthographicSize = camSize;

        }).AddTo(this);

    }


}
