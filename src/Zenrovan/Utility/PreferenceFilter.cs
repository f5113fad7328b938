/*
 * Checks a list of PlayerPrefs filters and fires onPass only if every filter passes, otherwise
 * fires onFail. Each Filter picks how to read and compare its key from the runtime type of its
 * DynamicValue. CheckFilter runs once in Awake when checkOnAwake is set, and callers may run it
 * again at any time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Utility
{
	/// <summary>
	/// Checks to see if a preference is a certain value and allows for varaible events
	/// </summary>
	public class PreferenceFilter : MonoBehaviour
	{
		#region Types

		[System.Serializable]
		private class Filter
		{
			#region Fields
			/// <summary>
			/// The attribute limits the inspector to these four types, which are the only ones
			/// FilterPass handles. A value of any other type makes the filter fail.
			/// </summary>
			[SelectedTypes(typeof(bool), typeof(int), typeof(float), typeof(string))]
			public DynamicValue value;

			public ComparisonMode compareMode;

			public string key = "Key";
			#endregion

			/// <summary>
			/// Gets a value indicating whether this <see cref="Zenrovan.Utility.PreferenceFilter+Filter"/> filter pass.
			/// </summary>
			/// <value><c>true</c> if filter pass; otherwise, <c>false</c>.</value>
			public bool FilterPass
			{
				get
				{
					if(value.Value is bool)
					{
						// A bool filter reads the stored int as a bool (nonzero is true, a missing
						// key reads as 0, false) and compares it with the configured bool.
						return value.Compare(PlayerPrefs.GetInt(key) != 0, compareMode);
					}
					else if(value.Value is int)
					{
						// The int and float branches hand the stored value and compareMode to
						// DynamicValue.Compare.
						return value.Compare(PlayerPrefs.GetInt(key), compareMode);
					}
					else if(value.Value is float)
					{
						return value.Compare(PlayerPrefs.GetFloat(key), compareMode);
					}
					else if(value.Value is string)
					{
						// A string filter compares the stored string for equality with compareMode.
						return value.Compare(PlayerPrefs.GetString(key), compareMode);
					}

					return false;
				}
			}
		}

		#endregion

		#region Fields

		[SerializeField]
		[Tooltip("The filters used to check player prefs")]
		private Filter[] filters;

		[SerializeField]
		[Tooltip("Events to invoke when the filer passes")]
		public UnityEvent onPass;

		[SerializeField]
		[Tooltip("Events to invoke when the filer fails")]
		public UnityEvent onFail;

		[SerializeField]
		[Tooltip("If we should check the preference from the awake method")]
		private bool checkOnAwake = true;		

		#endregion

		#region Unity Methods

		void Awake()
		{
			if(checkOnAwake)
			{
				CheckFilter();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Function to be able to call when needing to check an event
		/// </summary>
		public void CheckFilter()
		{
			// Filters are ANDed in array order. The first failure fires onFail and stops, so later
			// filters are not read. An empty array fires onPass.
			for(int i = 0; i < filters.Length; ++i)
			{
				if(!filters[i].FilterPass)
				{
					onFail.Invoke();
					return;
				}
			}

			onPass.Invoke();
		}

		#endregion
	}
}
