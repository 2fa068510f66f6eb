/*
 * Collects particles on screen. Each particle inside the trigger is killed and reported as a
 * collect with a sound, and every half second any particle with under a second to live is
 * auto-collected. Each collected particle starts a slerp from the HUD at its position and raises a
 * ParticleEvent on UIState.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class ParticleCollector : MonoBehaviour
{
    [Inject] private UIState uiState;

	[SerializeField] private ParticleSystem ps;
	[SerializeField] private SlerpManager slerp;
	[SerializeField] private ToolkitClip audioClip;

	private ParticleSystem.Particle[] m_particles;
	private List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();

	private void Start()
	{
		// The buffer is sized to the system's particle cap, so one GetParticles call can return
		// every live particle.
		m_particles = new ParticleSystem.Particle[ps.main.maxParticles];

	    bindAutoCollectParticles();
	}

	private void OnParticleTrigger()
	{
		// particles
		int numEnter = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Inside, enter);

		for (int i = 0; i < numEnter; i++)
		{
			ParticleSystem.Particle p = enter[i];
			// kill particle
			p.remainingLifetime = -1;
			// Particle is a struct, so the kill only takes effect once the copy is written back
			// here and SetTriggerParticles applies the list.
			enter[i] = p;

			slerp.SlerpFromHud(p.position);
			uiState.ParticleEvent.OnNext(ParticleEventType.COLLECT);
			audioClip.Play ();
		}

		// set the modified particles
		ps.SetTriggerParticles(ParticleSystemTriggerEventType.Inside, enter);
	}

    private void bindAutoCollectParticles()
    {
        Observable.Interval(TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => autoCollectParticles())
            .AddTo(this);
    }

    private void autoCollectParticles()
	{
		// Autocollect particles
		int numParticles = ps.GetParticles(m_particles);

		var collected = false;

		for (int i = 0; i < numParticles; i++)
		{
			ParticleSystem.Particle p = m_particles[i];

			// The lower bound skips particles already marked dead; the upper bound picks those in
			// their last second.
			if (p.remainingLifetime > -1 && p.remainingLifetime < 1)
			{
				p.remainingLifetime = -1;
				m_particles[i] = p;
				slerp.SlerpFromHud(p.position);
				collected = true;
			}
		}

		if (collected)
		{
			// Raises one AUTOCOLLECT event per pass, however many particles were taken.
			uiState.ParticleEvent.OnNext(ParticleEventType.AUTOCOLLECT);
		}

		// Only the first numParticles entries are live, so only they are written back.
		ps.SetParticles(m_particles, numParticles);
	}



}
