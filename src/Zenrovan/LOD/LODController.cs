/*
 * Measures the distance from this object to a target transform on each interval tick and passes it
 * to every configured LODLevel, which fires enter or exit events when that distance crosses its
 * band. The target falls back to the main camera when none is assigned, or is found by tag in
 * Awake. Levels are also indexed by key in a lazily built dictionary so other scripts can fetch
 * one and subscribe to its events. Disabling resets every level, so the first check after
 * re-enabling evaluates it from scratch.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovan.LOD {
	public class LODController : FastBehaviour {
		[Header("General")]
		[SerializeField, Tooltip("If the LOD should respond to the players position by targeting them automatically with the \"Player\" tag")]
		bool autoTargetPlayer;
		[SerializeField, Tooltip("If the LOD should respond to the main camera position by targeting them automatically with the \"Main Camera\" tag")]
		bool autoTargetMainCamera;
		
		[SerializeField, Tooltip("If debug mode should be enabled")]
		bool debug;
		
		[SerializeField, Tooltip("The target to measure distances from, will use the main camera by default")]
		Transform target;
		/// <summary>
		/// Unity's overloaded truth test treats a destroyed transform as missing, so the fallback
		/// to Camera.main also applies once an assigned target is destroyed.
		/// </summary>
		public Transform Target {
			get {
				if(!target) {
					target = Camera.main.transform;
				}
				
				return target;
			}
			
			set {
				target = value;
			}
		}

		[Header("Levels"), SerializeField, Tooltip("The detail levels that will be checked, we use a dictionary so that other scripts can subscribe to events by the key")]
		LODKeyLevel[] detailLevels;

		float distance;

		Dictionary<string, LODLevel> sortedDetailLevels;
		/// <summary>
		/// Built on first access and never rebuilt. Keys must be unique, because Dictionary.Add
		/// throws on a duplicate.
		/// </summary>
		Dictionary<string, LODLevel> SortedDetailLevels {
			get {
				if(sortedDetailLevels == null) {
                    sortedDetailLevels = new Dictionary<string, LODLevel>();
                    
                    for(int i = 0; i < detailLevels.Length; i++) {
                        sortedDetailLevels.Add(detailLevels[i].key, detailLevels[i]);
                    }
                }
                
				return sortedDetailLevels;
			}
		}

		#region Monobehaviour Methods
		void Awake() {
			if(autoTargetPlayer) {
				Target = GameObject.FindWithTag("Player").transform;
			}

			// Runs after the player check, so if both flags are set the main camera wins.
			if(autoTargetMainCamera) {
				Target = GameObject.FindWithTag("MainCamera").transform;
			}
		}

		protected override void IntervalUpdate() {
			SetLOD();
		}

		void OnDisable() {
			for(int i = 0; i < detailLevels.Length; i++) {
				detailLevels[i].Reset();
			}
		}
		#endregion

		#region Setters
		public LODLevel GetLOD(string key) {
			return SortedDetailLevels[key];
		}

		public void SetLOD() {
			distance = Vector3.Distance(transform.position, Target.position);
            
			if(debug) {
				print("Distance from " + gameObject.name + " to LOD target is " + distance);
			}

			for(int i = 0; i < detailLevels.Length; i++) {
				detailLevels[i].Check(distance);
			}
		}
		#endregion
	}
}
