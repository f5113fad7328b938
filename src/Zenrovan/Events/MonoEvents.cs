using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Events
{
    /// <summary>
    /// This simple class just calls to mono events not mapped in the event system
    /// because the <see cref="EventAgent"/> is simpler and only uses a predefined key to trigger
    /// events, whereas this class uses builtin class messages
    /// </summary>
    public class MonoEvents : MonoBehaviour, ISpawnable
	{
        [Tooltip("All of the events that we will trigger"), SerializeField]
		private MonoEvent[] events;

		private enum MonoEventType
		{
			Awake,
			Start,
			OnEnable,
			OnSpawn,
			OnDisable,
			OnDestroy
		}

		[System.Serializable]
		private class MonoEvent
		{
			public MonoEventType eventType;
			public UnityEvent monoEvent;

			public MonoEventType EventType
			{
				set
				{
					eventType = value;
				}
			}

			public void TryInvoke(MonoEventType eventType)
			{
				if (this.eventType == eventType)
				{
					monoEvent.Invoke();
				}
			}
		}

		#region Setup
		private void Awake()
		{
			InvokeEvents(MonoEventType.Awake);
		}

		private void Start()
		{
			InvokeEvents(MonoEventType.Start);
		}

		private void OnEnable()
		{
			InvokeEvents(MonoEventType.OnEnable);
		}

		private void OnDisable()
		{
			InvokeEvents(MonoEventType.OnDisable);
		}

		private void OnDestroy()
		{
			InvokeEvents(MonoEventType.OnDestroy);
		}

		public void OnSpawn()
		{
			InvokeEvents(MonoEventType.OnSpawn);
		}

		private void InvokeEvents(MonoEventType eventType)
		{
			for (int i = 0; i < events.Length; i++)
			{
				events[i].TryInvoke(eventType);
			}
		}
		#endregion
	}
}
