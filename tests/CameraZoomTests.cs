using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CameraZoomTests
{
    [Fact]
    public void ZoomEasesOutToTheFitSizeAndStops()
    {
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        var camera = cameraObject.AddComponent<Camera>();
        var zoom = cameraObject.AddComponent<Camera_SetOrthoSize>();
        zoom.zoomOutCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        float fit = 0.9522f * new Vector3(-7.6f, 0f, 7.6f).magnitude / (Screen.width / (float)Screen.height);

        EngineLoop.Tick(0.1f);
        Assert.Equal(fit - zoom.zoomOutOrthoDistance, camera.orthographicSize, 3);
        float previous = camera.orthographicSize;
        for (int i = 0; i < 24; i++) EngineLoop.Tick(0.1f);
        Assert.InRange(camera.orthographicSize, previous + 0.01f, fit);
        for (int i = 0; i < 40; i++) EngineLoop.Tick(0.1f);
        float settled = camera.orthographicSize;
        EngineLoop.Tick(0.1f);
        Assert.Equal(settled, camera.orthographicSize);
        Assert.InRange(settled, fit - 0.01f, fit);
        Object.Destroy(cameraObject);
    }
}
