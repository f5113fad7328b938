/*
 * Runs the onInitialize UnityEvent from Awake, Start or OnEnable, whichever initializeMethod
 * selects, and onDeinitialize from OnDisable or OnDestroy, whichever deinitializeMethod selects.
 * Destroy is the default for deinitializing. InvokeOnInitialize lets other code or inspector
 * events fire the initialize handlers directly, in addition to the chosen lifecycle step.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
	namespace Events
	{
		/// <summary>
		/// Allows you to define UnityEvents
		/// for the Initialize and Deinitialize 
		/// methods
		/// </summary>
		public class LifecycleEvents : MonoBehaviour
		{
			[SerializeField, Tooltip("The initialize method to use")]
			private InitializeMethod initializeMethod;

			[SerializeField, Tooltip("The initialize method to use")]
			private DeinitializeMethod deinitializeMethod = DeinitializeMethod.DESTROY;
			
			[SerializeField, Tooltip("Methods to invoke when the object awakens")]
			public UnityEvent onInitialize;

			[SerializeField, Tooltip("Methods to invoke when the object starts")]
			public UnityEvent onDeinitialize;

			public void InvokeOnInitialize()
			{
				onInitialize.Invoke();
			}

			private void Awake()
			{
				if (initializeMethod == InitializeMethod.AWAKE)
					onInitialize.Invoke();
			}

			private void Start()
			{
				if (initializeMethod == InitializeMethod.START)
					onInitialize.Invoke();
			}

			private void OnEnable()
			{
				// With ENABLE, the handlers run every time the component is enabled, including the
				// first time right after Awake.
				if (initializeMethod == InitializeMethod.ENABLE)
					onInitialize.Invoke();
			}

			private void OnDisable()
			{
				// With DISABLE, the handlers also run when the object is destroyed, since Unity
				// calls OnDisable before OnDestroy.
				if (deinitializeMethod == DeinitializeMethod.DISABLE)
					onDeinitialize.Invoke();
			}

			private void OnDestroy()
			{
				if (deinitializeMethod == DeinitializeMethod.DESTROY)
					onDeinitialize.Invoke();
			}
		}
	}
}
