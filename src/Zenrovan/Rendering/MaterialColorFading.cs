using UnityEngine;

namespace Zenrovan.Rendering
{
	public class MaterialColorFading : FastBehaviour
	{

		[Tooltip("The materail that is used to display effect")]
		[SerializeField, Header ("Material")]
		private Material effectMaterial;

		[Tooltip("The key to access the color in the material")]
		[SerializeField]
		private string materialColorKey = "_Color";

		[Tooltip("The speed we are lerping")]
		[SerializeField, Header ("Color Animation")]
		private float lerpSpeed = .1f;

		[Tooltip("The color we are lerping to")]
		[SerializeField]
		private Color desiredColor = Color.white;

		private float lerpTimer;

		/// <summary>
		/// The color we are lerping to; setting it starts a new fade
		/// </summary>
		public Color DesiredColor {
			get { return desiredColor; }
			set {
				desiredColor = value;
				lerpTimer = 0;
			}
		}

		protected override void IntervalUpdate ()
		{
			// Update the lerp timer
			if (lerpTimer < 1 && lerpSpeed != 0) {
				lerpTimer += updateInterval * lerpSpeed;

				// Get color of material
				Color sourceColor = effectMaterial.GetColor (materialColorKey);

				// Apply new color on material over time
				effectMaterial.SetColor (materialColorKey, Color.Lerp (sourceColor, desiredColor, lerpTimer));
			}
		}
	}
}
