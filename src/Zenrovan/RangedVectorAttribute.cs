using UnityEngine;

namespace Zenrovan
{
	/// <summary>
	/// Creates two float boxes that represents min/max
	/// for a Vector2.
	/// </summary>
	public class RangedVectorAttribute : PropertyAttribute
	{
		public float min;
		public float max;

		public RangedVectorAttribute (float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
