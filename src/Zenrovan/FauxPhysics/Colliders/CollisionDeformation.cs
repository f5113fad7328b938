/*
 * Dents meshes and shifts or tilts chosen transforms where this rigidbody is hit, and can move
 * them back. Awake snapshots every target's vertices and local pose. OnCollisionEnter drops weak
 * hits by impulse, ProcessContacts averages the hit's impact point and velocity in local space,
 * and the Deform methods push vertices and nodes away from that point while adding to the
 * damage totals. The repair key sets m_repairing, ProcessRepair then steps each target toward its
 * snapshot each frame, and OnDestroy restores the snapshots at once.
 */
namespace Zenrovan.FauxPhysics.Colliders
{
	using UnityEngine;

	/// Description: Controls vertex and node deformation during a collision.
	[RequireComponent(typeof(Rigidbody))]
	public class CollisionDeformation : MonoBehaviour
	{
		#region Variables
		[Header("Objects to Deform")]
		public MeshFilter[] meshes;
		public MeshCollider[] colliders;
		public Transform[] nodes;

		private Rigidbody m_rigidbody;
		/// <summary>
		/// One vertex array per entry of meshes, in the same order, taken before any deformation;
		/// repair and restore index it in parallel with meshes.
		/// </summary>
		private Vector3[][] m_originalMeshes;
		private Vector3[][] m_originalColliders;
		private Vector3[] m_originalNodePositions;
		private Quaternion[] m_originalNodeRotations;

		[Header("Collsion")]
		public float minVelocity = 1f;
		/// <summary>
		/// Compared against the squared impulse, so the default 100 means an impulse larger than
		/// 10.
		/// </summary>
		public float minSqrImpulse = 100f;
		/// <summary>
		/// Scales the impact velocity into a dent velocity; an impact velocity of 10 units
		/// per second times 0.02 gives 0.2.
		/// </summary>
		public float multiplier = 0.02f;
		/// <summary>
		/// A contact counts as an impact when its velocity along the contact normal is below minus
		/// this value.
		/// </summary>
		public float impactThreshold = 0.6f;
		public float impactMinSpeed = 2f;
		/// <summary>
		/// The impact of the latest hit, written by ProcessContacts in this object's local space;
		/// OnCollisionEnter converts it back to world space.
		/// </summary>
		int m_sumImpactCount = 0;
		Vector3 m_sumImpactPosition = Vector3.zero;
		Vector3 m_sumImpactVelocity = Vector3.zero;
		int m_sumImpactHardness = 0;

		[Header("Vertex Deformation")]
		public float damageRadius = 0.5f;
		public float displacementMultiplier = 1.0f;
		public float maxDisplacement = 0.5f;
		public float maxVertexFracture = 0.1f;

		[Header("Node Deformation")]
		public float nodeDamageRadius = 0.5f;
		public float maxNodeRotation = 14f;
		public float nodeRotationRate = 10f;

		private bool m_repairing = false;
		private float m_meshDamage = 0f;
		private float m_colliderDamage = 0f;
		private float m_nodeDamage = 0f;


		[Header("Vertex Repair")]
		public float vertexRepairRate = 0.1f;
		public bool enableRepairKey = true;
		public KeyCode repairKey = KeyCode.R;
		#endregion
		#region Properties
		public bool isRepairing
		{
			get {return m_repairing;}
		}
		public float meshDamage
		{
			get {return m_meshDamage;}
		}
		public float colliderDamage
		{
			get {return m_colliderDamage;}
		}
		public float nodeDamage
		{
			get {return m_nodeDamage;}
		}
		#endregion
		void Awake()
		{
			m_rigidbody = GetComponent<Rigidbody>();

			m_originalMeshes = new Vector3[meshes.Length][];
			for(int i = 0; i < meshes.Length; i++)
			{
				// MeshFilter.mesh gives this filter its own mesh instance, so dents don't alter
				// the shared asset; MarkDynamic signals that the vertices will be rewritten often.
				Mesh mesh = meshes[i].mesh;
				m_originalMeshes[i] = mesh.vertices;
				mesh.MarkDynamic();
			}

			m_originalColliders = new Vector3[colliders.Length][];
			for(int i = 0; i < colliders.Length; i++)
			{
				Mesh mesh = colliders[i].sharedMesh;
				m_originalColliders[i] = mesh.vertices;
				mesh.MarkDynamic();
			}

			m_originalNodePositions = new Vector3[nodes.Length];
			m_originalNodeRotations = new Quaternion[nodes.Length];
			for(int i = 0; i < nodes.Length; i++)
			{
				// Local pose is stored so that restore and repair work relative to the parent.
				m_originalNodePositions[i] = nodes[i].transform.localPosition;			
				m_originalNodeRotations[i] = nodes[i].transform.localRotation;			
			}

			m_repairing = false;
			m_meshDamage = 0f;
			m_colliderDamage = 0f;
			m_nodeDamage = 0f;
		}

		void OnDestroy()
		{
			// Puts every target back to its snapshot.
			RestoreMeshes();
			RestoreNodes();
			RestoreColliders();

			m_repairing = false;
			m_meshDamage = 0f;
			m_colliderDamage = 0f;
			m_nodeDamage = 0f;
		}

		void OnCollisionEnter(Collision collision)
		{
			// Hits below the impulse limit are ignored, so no contacts are summed for them.
			if(collision.impulse.sqrMagnitude > minSqrImpulse)
			{
				ProcessContacts(collision, true);

				// The impact velocity is in local space; it is turned into world space and
				// scaled to the dent velocity.
				Vector3 relativeVelocity = transform.TransformDirection(m_sumImpactVelocity) * multiplier;

				if(relativeVelocity.sqrMagnitude > 0.0f)
				{
					Vector3 contactPoint = transform.TransformPoint(m_sumImpactPosition);

					// Each mesh adds its average vertex displacement, so meshDamage grows with
					// every hit.
					for(int i = 0, n = meshes.Length; i < n; i++)
						m_meshDamage += DeformMesh(meshes[i].mesh, m_originalMeshes[i], meshes[i].transform, contactPoint, relativeVelocity);
					m_colliderDamage = DeformColliders(contactPoint, relativeVelocity);
					

					// Nodes are pushed with half the dent velocity.
					for(int i = 0, n = nodes.Length; i < n; i++)
						m_nodeDamage += DeformNode(nodes[i], m_originalNodePositions[i], m_originalNodeRotations[i], contactPoint, relativeVelocity * 0.5f);
				}
			}
		}

		private void ProcessContacts(Collision col, bool forceImpact)
		{
			m_sumImpactVelocity = Vector3.zero;
			// Contacts are sorted into impact candidates and others, and only the candidates'
			// averages are stored.
			int candidates = 0;

			Vector3 candidatePoint = Vector3.zero;
			Vector3 candidateLocalVelocity = Vector3.zero;
			int candidateHardness = 0;

			int others = 0;
			Vector3 otherPoint = Vector3.zero;
			Vector3 otherVelocity = Vector3.zero;
			int hardness = 0;


			float impactMinSpeedSqr = impactMinSpeed * impactMinSpeed;

			foreach(ContactPoint contact in col.contacts)
			{
				Collider otherCollider = contact.otherCollider;
				int material = 1;

				// This body's velocity at the contact minus the other body's, if it has one, gives
				// the relative velocity there.
				Vector3 relativeVelocity = m_rigidbody.GetPointVelocity(contact.point);
				if(otherCollider.attachedRigidbody != null)
					relativeVelocity -= otherCollider.attachedRigidbody.GetPointVelocity(contact.point);

				// With impactThreshold 0.6, a forward value of -1 counts as an impact, 0.3 goes to
				// others, and 0.6 or more goes to neither.
				float forward = Vector3.Dot(relativeVelocity, contact.normal);
				// With forceImpact, every contact counts once the whole collision's relative speed
				// exceeds impactMinSpeed; the default 2 is compared as a squared speed of 4.
				if(forward < -impactThreshold || (forceImpact && col.relativeVelocity.sqrMagnitude > impactMinSpeedSqr))
				{
					candidates ++;
					candidatePoint += contact.point;
					// Candidates add the collision-wide relative velocity rather than the
					// per-contact one, so their average equals it.
					candidateLocalVelocity += col.relativeVelocity;
					candidateHardness += material;
				}
				else if (forward < impactThreshold)
				{
					others ++;
					otherPoint += contact.point;
					otherVelocity += relativeVelocity;
					hardness += material;
				}
			}

			// The candidates are averaged, then the result is stored in local space.
			if (candidates > 0)
			{
				float inv = 1.0f / candidates;
				candidatePoint *= inv;
				candidateLocalVelocity *= inv;

				m_sumImpactCount ++;
				m_sumImpactPosition = transform.InverseTransformPoint(candidatePoint);
				m_sumImpactVelocity = transform.InverseTransformDirection(candidateLocalVelocity);
				m_sumImpactHardness += candidateHardness;
			}
				
			if (others > 0)
			{
				float inv = 1.0f / others;
				otherPoint *= inv;
				otherVelocity *= inv;
			}
		}

		private float DeformMesh(Mesh mesh, Vector3[] originalMesh, Transform localTransform, Vector3 contactPoint, Vector3 contactVelocity)
		{
			Vector3[] vertices = mesh.vertices;
			Vector3 maxDisplacementVec = maxDisplacement * Vector3.one;

			Vector3 contactPointLocal = localTransform.InverseTransformPoint(contactPoint);
			Vector3 contactVelocityLocal = localTransform.InverseTransformDirection(contactVelocity);

			float totalDisplacement = 0f;

			int deformedVertices = 0;
			for(int j = 0; j < vertices.Length; j++)
			{
				// Squared distance from the contact in the mesh's local space, compared to
				// damageRadius as it is.
				float sqrDistance = (contactPointLocal - vertices[j]).sqrMagnitude;

				if(sqrDistance < damageRadius)
				{
					// Displacement falls off with the squared distance: a local velocity of (0, 0,
					// -0.2) at squared distance 0.25 with multiplier 1 gives (0, 0, -0.8).
					Vector3 displacement = contactVelocityLocal / sqrDistance * displacementMultiplier;
					// The vertex's total offset from its original position is clamped to
					// ±maxDisplacement on every axis; displacement is what this hit moves it.
					Vector3 offset = (vertices[j] + displacement - originalMesh[j]).Clamp(-maxDisplacementVec, maxDisplacementVec);
					displacement = originalMesh[j] + offset - vertices[j];

					vertices[j] += displacement;

					totalDisplacement += displacement.magnitude;
					deformedVertices ++;
				}
			}

			// mesh.vertices hands out a copy, so the edited array must be assigned back; normals
			// and bounds are then rebuilt for lighting and culling.
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();

			// Average displacement per moved vertex, or 0 when none moved, which avoids dividing
			// by zero.
			return deformedVertices > 0 ? totalDisplacement / deformedVertices : 0f;
		}

		private float DeformNode(Transform T, Vector3 originalLocalPos, Quaternion originalLocalRot, Vector3 contactPoint, Vector3 contactVelocity)
		{
			float sqrDistance = (contactPoint - T.position).sqrMagnitude;
			// Weight that is 1 at the node and falls toward 0 at the radius; damageRadius 0.5 and
			// squared distance 0.25 give 0.5.
			float normalizedDistance = (damageRadius - sqrDistance) / damageRadius;

			float totalFracture = 0f;

			if(sqrDistance < damageRadius)
			{
				// The node moves along the impact velocity scaled by the weight, plus a random
				// jitter of length maxVertexFracture.
				Vector3 offset = contactVelocity * normalizedDistance + Random.onUnitSphere * maxVertexFracture;
				T.position  += offset;

				// The total offset from the original local position is capped at maxDisplacement
				// in length, keeping its direction.
				Vector3 displacement = T.localPosition - originalLocalPos;

				if(displacement.sqrMagnitude > maxDisplacement * maxDisplacement)
				{
					T.localPosition = originalLocalPos + displacement.normalized * maxDisplacement;
				}

				totalFracture += offset.magnitude;
			}

			if(sqrDistance < nodeDamageRadius * nodeDamageRadius)
			{
				// Euler angles come back in 0 to 360 and are made signed so that the clamp window
				// below doesn't wrap.
				Vector3 eulerAngles = AnglesToVector(T.localEulerAngles);
				Vector3 maxAngles = new Vector3(maxNodeRotation, maxNodeRotation, maxNodeRotation);
				// The window is centered on the current angles, so one hit turns each axis by at
				// most maxNodeRotation degrees.
				Vector3 minRestriction = eulerAngles + maxAngles;
				Vector3 maxRestriction = eulerAngles - maxAngles;

				Vector3 fracture = normalizedDistance * nodeRotationRate * Random.onUnitSphere;

				eulerAngles += fracture;

				T.localEulerAngles = new Vector3
				(
					Mathf.Clamp(eulerAngles.x, maxRestriction.x, minRestriction.x),
					Mathf.Clamp(eulerAngles.y, maxRestriction.y, minRestriction.y),
					Mathf.Clamp(eulerAngles.z, maxRestriction.z, minRestriction.z)
				);

				// Rotation is divided by 45 degrees before it is summed with the positional
				// offset.
				totalFracture += fracture.magnitude / 45f;
			}

			return totalFracture;
		}

		private Vector3 AnglesToVector(Vector3 Angles)
		{
			// Maps angles above 180 to the negative side; 350 becomes -10.
			if (Angles.x > 180f)
				Angles.x = -360f + Angles.x;

			if (Angles.y > 180f)
				Angles.y = -360f + Angles.y;

			if (Angles.z > 180f)
				Angles.z = -360f + Angles.z;

			return Angles;
		}
		void Update()
		{
			if(enableRepairKey && Input.GetKeyDown(repairKey))
				m_repairing = true;
			ProcessRepair();
		}

		private float DeformColliders(Vector3 contactPoint, Vector3 impactVelocity)
		{
			float colliderDamage = 0f;
			for(int i = 0, n = colliders.Length; i < n; i++)
			{
				Mesh mesh = colliders[i].sharedMesh;
				colliderDamage += DeformMesh(mesh, m_originalColliders[i], colliders[i].transform, contactPoint, impactVelocity);
				// A collider rebuilds its shape only when its mesh is assigned anew.
				colliders[i].sharedMesh = null;
				colliders[i].sharedMesh = mesh;
			}
			return colliderDamage;
		}

		/// <summary>
		/// Does nothing unless m_repairing is set; each call advances every target by one frame's
		/// share of the repair rate.
		/// </summary>
		private void ProcessRepair()
		{
			if(m_repairing)
			{
				float repairedThreshold = 0.002f;
				bool repaired = true;

				// The repair call sits before && so every mesh and node is still stepped after an
				// earlier one reports unfinished.
				for(int i = 0, n = meshes.Length; i < n; i++)
					repaired = RepairMesh(meshes[i].mesh, m_originalMeshes[i], vertexRepairRate, repairedThreshold) && repaired;

				for(int i = 0, n = nodes.Length; i < n; i++)
					repaired = RepairNode(nodes[i], m_originalNodePositions[i], m_originalNodeRotations[i], vertexRepairRate, repairedThreshold) && repaired;

				if(repaired)
				{
					m_repairing = false;
					m_meshDamage = 0f;
					m_colliderDamage = 0f;
					m_nodeDamage = 0f;

					// Nodes are snapped exactly to their snapshot to remove the tolerance left by
					// the gradual repair.
					RestoreNodes();
					RestoreColliders();
				}
			}
		}

		private bool RepairMesh(Mesh mesh, Vector3[] originalMesh, float repairRate, float repairedThreshold)
		{
			bool repaired = true;
			Vector3[] vertices = mesh.vertices;

			// The rate is per second and scaled by frame time; the threshold is squared to compare
			// against sqrMagnitude, so 0.002 becomes 0.000004.
			repairRate *= Time.deltaTime;
			repairedThreshold *= repairedThreshold;

			for(int i = 0, n = vertices.Length; i < n; i++)
			{
				vertices[i] = Vector3.MoveTowards(vertices[i], originalMesh[i], repairRate);
				if((originalMesh[i] - vertices[i]).sqrMagnitude >= repairedThreshold)
					repaired = false;
			}
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();

			return repaired;
		}

		private bool RepairNode(Transform T, Vector3 originalLocalPosition, Quaternion originalLocalRotation, float repairRate, float repairedThreshold)
		{
			repairRate *= Time.deltaTime;

			T.localPosition = Vector3.MoveTowards(T.localPosition, originalLocalPosition, repairRate);
			// Rotation repairs 50 times the rate in degrees, so 0.1 per second becomes 5 degrees
			// per second.
			T.localRotation = Quaternion.RotateTowards(T.localRotation, originalLocalRotation, repairRate * 50.0f);

			// Done when position is within the threshold distance and rotation within the
			// threshold read as degrees.
			return (originalLocalPosition - T.localPosition).sqrMagnitude < repairedThreshold * repairedThreshold && 
				Quaternion.Angle(originalLocalRotation, T.localRotation) < repairedThreshold;
		}

		private void RestoreMeshes()
		{
			for(int i = 0, n = meshes.Length; i < n; i++)
			{
				Mesh mesh = meshes[i].mesh;
				// Reassigns the Awake snapshot directly.
				mesh.vertices = m_originalMeshes[i];
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
			}
		}

		private void RestoreNodes()
		{
			for(int i = 0, n = nodes.Length; i < n; i++)
			{
				nodes[i].localPosition = m_originalNodePositions[i];
				nodes[i].localRotation = m_originalNodeRotations[i];
			}
		}

		private void RestoreColliders()
		{
			for(int i = 0, n = colliders.Length; i < n; i++)
			{
				Mesh mesh = colliders[i].sharedMesh;
				mesh.vertices = m_originalColliders[i];
				mesh.RecalculateBounds();
				colliders[i].sharedMesh = null;
				colliders[i].sharedMesh = mesh;
			}
		}
	}
}
