using System;
using UnityEngine;

namespace Zenrovan.Recording
{
	/// <summary>
	/// A recorded state of a component that can be loaded back onto it
	/// </summary>
	public interface IRecord
	{
		/// <summary>
		/// The time of the record since the recording started
		/// </summary>
		float Time {
			get;
			set;
		}

		/// <summary>
		/// The type of the recorded component
		/// </summary>
		Type ComponentType {
			get;
		}

		/// <summary>
		/// Writes the recorded state onto the component
		/// </summary>
		void Load (Component component);
	}
}
