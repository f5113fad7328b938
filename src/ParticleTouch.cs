/*
 * Emits particles at the point where the player clicks or taps this object, and raises a
 * UnityEvent first. After emitting, it reads back every live particle, finds the newly emitted
 * ones and moves them to the click position.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ParticleTouch : MonoBehaviour, IPointerClickHandler
{
	public ParticleSystem _particleSystem;
	public int emitAmount = 1;
	public UnityEvent onClick;
	public bool useParticleSystemTransform;

	ParticleSystem.Particle[] _particles;

	void Awake()
	{
		// Sized to the system's particle cap, so one GetParticles call can read back every live
		// particle.
		_particles = new ParticleSystem.Particle[_particleSystem.main.maxParticles];
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Events
		onClick.Invoke();

		// Emit
		_particleSystem.Emit(emitAmount);
		var currParticles = _particleSystem.GetParticles(_particles);

		// Set
		int done = 0;
		for (int i = 0; i < currParticles; i++)
		{
			// A particle whose remaining lifetime still equals its start lifetime has not aged
			// yet, so it counts as one of the particles just emitted.
			if (_particles[i].remainingLifetime == _particles[i].startLifetime)
			{
				// Takes x and y from the raycast hit and keeps this object's own z depth.
				Vector3 pos = new Vector3(eventData.pointerCurrentRaycast.worldPosition.x, eventData.pointerCurrentRaycast.worldPosition.y, transform.position.z);

				if (useParticleSystemTransform)
				{
					// Converts the point into the particle system's local space for systems that
					// simulate in local space.
					pos = _particleSystem.transform.InverseTransformPoint(pos);
				}

				_particles[i].position = pos;
				_particleSystem.SetParticles(_particles, currParticles);

				done++;
				if (done == emitAmount)
				{
					break;
				}
			}
		}

		if (done < emitAmount)
		{
			for (int i = 0; i < emitAmount - done; i++)
			{
				_particles[i].position = eventData.pointerCurrentRaycast.worldPosition;
				_particleSystem.SetParticles(_particles, currParticles);
			}
		}
	}
}
