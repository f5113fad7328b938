using UnityEngine;
using System;

namespace Zenrovan.Particles
{
	[RequireComponent (typeof(ParticleSystem))]
	public class ParticlesMeshRenderer : MonoBehaviour
	{
		private ParticleSystem system;
		private ParticleSystem.EmitParams emission = new ParticleSystem.EmitParams ();
		private ParticleSystem.Particle[] particles;

		private int layer;
		private float lifetime;
		private Material material;
		private ParticleSystem.MainModule main;

		private ParticleReference[] particleReferences;

		public struct ParticleReference
		{
			public Mesh mesh;
			public float lifetime;

			public ParticleReference (Mesh mesh, float lifetime)
			{
				this.mesh = mesh;
				this.lifetime = lifetime;
			}
		}

		private void Awake ()
		{
			system = GetComponent<ParticleSystem> ();

			// Set up
			ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer> ();
			material = renderer.material;
			renderer.enabled = false;

			main = system.main;

			// Set up lifetime
			lifetime = main.startLifetime.constant;
			main.startLifetime = 100;

			// Create arrays
			particles = new ParticleSystem.Particle[main.maxParticles];
			particleReferences = new ParticleReference[main.maxParticles];

			// Set up layer
			layer = gameObject.layer;
		}

		private void Update ()
		{
			// If we should update the particles
			bool update = false;

			// Load the particles
			int particleCount = system.GetParticles (particles);

			for (int i = 0; i < particleCount; i++) {
				if (particleReferences [i].lifetime <= 0) {

					// Swap particle with last living particle
					particleCount--;
					if (particleCount != 0) {
						particles.Swap (i, particleCount);
						particleReferences.Swap (i, particleCount);
					}

					// Used to indicate we need to update the particles
					update = true;

					// Step back since we have a new particle in i position
					i--;
					continue;
				}

				// Reduce lifetime
				particleReferences [i].lifetime -= Time.deltaTime;

				// Create matrix for the particles transformations
				Matrix4x4 matrix = Matrix4x4.TRS (particles [i].position, Quaternion.Euler (particles [i].rotation3D), particles [i].startSize3D);
				Graphics.DrawMesh (particleReferences [i].mesh, matrix, material, layer);
			}

			// Update particles if we destroyed any
			if (update)
				system.SetParticles (particles, particleCount);
		}

		public void Emit (Vector3 position, Quaternion rotation, Mesh mesh)
		{
			// Find missing particle
			for (int i = 0; i < particleReferences.Length; i++) {
				// Add the new particle
				if (particleReferences [i].lifetime <= 0) {
					// Set the emission state
					emission.position = position;
					emission.rotation3D = rotation.eulerAngles;

					// Create the particle reference
					particleReferences [i] = new ParticleReference (mesh, lifetime);

					// Emit the particle
					system.Emit (emission, 1);
					break;
				}
			}
		}

		public void Emit (Vector3[] positions, Quaternion[] rotations, Mesh[] meshes)
		{
			if (positions.Length != rotations.Length || rotations.Length != meshes.Length)
				throw new Exception ("Positions, rotations, and meshes lengths need to be equal");

			for (int i = 0; i < meshes.Length; i++)
				Emit (positions [i], rotations [i], meshes [i]);
		}

		public void Remove (int index)
		{
			particleReferences [index].lifetime = 0;
		}
	}
}
