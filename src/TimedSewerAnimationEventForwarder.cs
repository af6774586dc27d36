/*
 * Exposes two serialized sound sources and two parameterless particle events.
 */
using UnityEngine;
using System;

public class TimedSewerAnimationEventForwarder : MonoBehaviour {
	#region MEMBERS

	[SerializeField]
	private AudioSource _shakeSoundSource;
	[SerializeField]
	private AudioSource _appearSoundSource;

	#endregion

	#region BASIC INTERFACE

	public event Action ExitParticles;
	public event Action EnterParticles;

	public AudioSource ShakeSoundSource
	{
		get { return _shakeSoundSource; } 
	}

	public AudioSource AppearSoundSource
	{
		get { return _appearSoundSource; } 
	}
  
	protected virtual void OnExitParticles() {
		// The delegate is copied to a local before the null check, so a handler removed between
		// the check and the call cannot leave a null to invoke.
		Action handler = ExitParticles;
		if (handler != null) {
			handler();
		}
	}
	protected virtual void OnEnterParticles() {
		Action handler = EnterParticles;
		if (handler != null) {
			handler();
		}
	}

	#endregion
}
