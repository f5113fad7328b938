/*
 * Samples the configured components into a growing list of time-stamped records while recording is
 * on, and saves that list to player prefs under the prefixed key. Each entry keeps its own
 * interval, so components can be sampled at different rates. Timestamps are measured from
 * startTime, which Update moves forward while paused, so a pause leaves no gap in the recorded
 * timeline.
 */
using System;
using System.Collections.Generic;
using Zenrovan.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenrovan.Recording
{
	public class Recorder : MonoBehaviour
	{
		public const string PREFS_PREFIX = "Recording";

		[Serializable]
		public class RecordingState
		{
			[Tooltip("The component to record")]
			[SerializeField]
			private Component component;

			[Tooltip("The interval to record object state at")]
			[SerializeField]
			private float recordingInterval = .1f;
			private float lastRecordingTime;

			private IRecord state;

			public IRecord GetRecording (float startTime)
			{
				// For example, with an interval of 0.1 and the last sample at 2.0, frames up to
				// 2.1 return null, and the first frame after that samples and resets the clock.
				if (lastRecordingTime + recordingInterval < Time.time) {
					lastRecordingTime = Time.time;
					return CreateState (startTime);
				}
				return null;
			}

			public IRecord CreateState (float startTime)
			{
				if (component is Transform)
					return new TransformRecord ((Transform)component, Time.time - startTime);
				else if (component is Rigidbody)
					return new RigidbodyRecord ((Rigidbody)component, Time.time - startTime);
				else if (component is Rigidbody2D)
					return new Rigidbody2DRecord ((Rigidbody2D)component, Time.time - startTime);
				else
					throw new Exception ("Component " + component.GetType () + " is not supported for recording");
			}
		}

		[Tooltip("The components that we are going to record")]
		[SerializeField]
		private RecordingState[] recordingStates;

		public bool IsRecording {
			get;
			set;
		}

		private float startTime;
		private List<IRecord> recordedStates = new List<IRecord> ();

		private void Update ()
		{
			if (IsRecording)
				Record ();
			else
				startTime += Time.deltaTime;
		}

		/// <summary>
		/// Because this is named Start, Unity also calls it when the component starts, so recording
		/// begins at once.
		/// </summary>
		public void Start ()
		{
			IsRecording = true;
		}

		public void Pause ()
		{
			IsRecording = false;
		}

		/// <summary>
		/// Clears the records and resets startTime so that a later Start begins a new timeline at
		/// 0.
		/// </summary>
		public void Stop ()
		{
			IsRecording = false;
			recordedStates = new List<IRecord> ();
			startTime = Time.time;
			GC.Collect ();
		}

		public void Save (string prefsKey)
		{
			Serialize.Save (PREFS_PREFIX + prefsKey, recordedStates);
		}

		private void Record ()
		{
			for (int i = 0; i < recordingStates.Length; i++) {
				IRecord state = recordingStates [i].GetRecording (startTime);
				if (state != null)
					recordedStates.Add (state);
			}
		}
	}
}
