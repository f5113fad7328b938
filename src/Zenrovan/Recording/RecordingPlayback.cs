using System.Collections.Generic;
using Zenrovan.Serialization;
using UnityEngine;

namespace Zenrovan.Recording
{
	public class RecordingPlayback : MonoBehaviour
	{
		public bool Playing {
			get;
			private set;
		}

		private float startTime;
		private float pauseTimer;

		private List<IRecord> recording = new List<IRecord> ();

		private Dictionary<System.Type, Component> components = new Dictionary<System.Type, Component> ();

		private void Update ()
		{
			if (Playing)
				
				// Update the game object to the next recorded state
				PlayNextFrame ();
			else
				// Keep track of how long it has been since the start of the playback
				startTime += Time.deltaTime;
		}

		public void Play ()
		{
			Playing = true;
		}

		public void Play (List<IRecord> recording)
		{
			this.recording = recording;
			Playing = true;
		}

		public void Pause ()
		{
			Playing = false;
		}

		public void Load (List<IRecord> recording)
		{
			this.recording = recording;
		}

		public void Load (string key)
		{
			if (PlayerPrefs.HasKey (Recorder.PREFS_PREFIX + key))
				recording = (List<IRecord>)Serialize.Load (Recorder.PREFS_PREFIX + key, null);
			else
				Debug.LogError ("Key " + Recorder.PREFS_PREFIX + key + " does not exist in Player Prefs");
		}

		private void PlayNextFrame ()
		{
			// If there are some records left to playback
			if (recording.Count > 0) {
				// The time since we started playing the recording
				float playTime = Time.time - startTime;

				// The index of the earliest state left to play
				int index = 0;

				// If the earliest state has passed
				if (recording [index].Time <= playTime) {
					// Load the earliest state
					LoadState (recording [index]);

					// Remove it from the list
					recording.RemoveAt (index);

					// Attempt to recursively play the recording in case we skipped part
					// of the list due to low frame rate or dropped the frame
					PlayNextFrame ();
				}
			}
		}

		/// <summary>
		/// Load the specified state type
		/// </summary>
		private void LoadState (IRecord state)
		{
			Component component;
			// Find the component of the recorded type on first use
			if (!components.TryGetValue (state.ComponentType, out component))
				components.Add (state.ComponentType, component = GetComponent (state.ComponentType));
			state.Load (component);
		}
	}
}
