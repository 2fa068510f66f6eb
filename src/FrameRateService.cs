/*
 * Counts frames and elapsed time on every update. Once a second or more has passed, it sets Status
 * to LOW or NORMAL and starts a new window.
 */
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Measures the frame rate each second; under LOW_FRAME_RATE the status is LOW.
/// </summary>
public class FrameRateService : IInitializable {
    public const float LOW_FRAME_RATE = 20f;

    public ReactiveProperty<FrameRateStatus> Status = new ReactiveProperty<FrameRateStatus>(FrameRateStatus.NORMAL);

    private int frames;
    private float elapsed;

    public void Initialize() {
        Observable.EveryUpdate().Subscribe(_ => {
            frames++;
            elapsed += Time.deltaTime;
            if (elapsed >= 1f) {
                // 18 frames in 1.02 s is about 17.6 per second, under 20, so LOW.
                Status.Value = frames / elapsed < LOW_FRAME_RATE ? FrameRateStatus.LOW : FrameRateStatus.NORMAL;
                frames = 0;
                elapsed = 0;
            }
        });
    }
}
