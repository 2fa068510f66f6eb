/*
 * Turns the listed optional objects off while the frame-rate service reports LOW and back on for
 * any other status, applying each new status to every object in the list.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class PerformanceManager : MonoBehaviour {

    public List<GameObject> optionalObjects;

    [Inject] private FrameRateService frameRateService;

	/// <summary>
	/// The subscription ends when this component is destroyed.
	/// </summary>
	void Start () 
    {
        frameRateService.Status
            .Subscribe(AdjustEnabledRenderersByPerformance)
            .AddTo(this);
	}

    private void AdjustEnabledRenderersByPerformance(FrameRateStatus frameRateStatus)
    {
        if (frameRateStatus == FrameRateStatus.LOW)
        {
            DisableOptionalRenderers();
        }
        else
        {
            EnableOptionalRenderers();
        }
	}

	void EnableOptionalRenderers()
	{
		foreach(GameObject gameObject in optionalObjects)
		{
			gameObject.SetActive(true);
		}
	}

	void DisableOptionalRenderers()
	{		
		foreach(GameObject gameObject in optionalObjects)
		{
			gameObject.SetActive(false);
		}
	}
}
