/*
 * Lets other components drive one shader property on a material: the setters write a float, a
 * whole color, or a single color channel under the configured property name. Awake reads the
 * property's starting value once and passes it to OnInitialize so listeners start in step with the
 * material. Each channel setter reads the current color, replaces one component and writes the
 * whole color back, so channels set one after another build on each other instead of resetting the
 * rest.
 */
using UnityEngine;

namespace Zenrovan
{
	public class MaterialPropertyEditing : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("The material that we are editing")]
		private Material material;

		/// <summary>
		/// Chooses only which value Awake reads; the setters ignore it, so callers must use the
		/// setter that fits the property's real type.
		/// </summary>
		public enum PropertyType
		{
			FLOAT,
			COLOR,
			COLOR_RED,
			COLOR_GREEN,
			COLOR_BLUE,
			COLOR_ALPHA
		}

		[Tooltip("The key to the selected property")]
		[SerializeField]
		private string property = "_Shininess";

		[SerializeField]
		[Tooltip("The type of the property")]
		private PropertyType propertyType;

		[SerializeField]
		[Tooltip("Initialize other objects with the current values of the material")]
		private UnityFloatEvent OnInitialize;

		#region Setters
		/// <summary>
		/// Sets the red.
		/// </summary>
		/// <value>The red.</value>
		public float Red {
			set {
				Color current = material.GetColor (property);
				material.SetColor (property, new Color (value, current.g, current.b, current.a));
			}
		}

		/// <summary>
		/// Sets the green.
		/// </summary>
		/// <value>The green.</value>
		public float Green {
			set {
				Color current = material.GetColor (property);
				material.SetColor (property, new Color (current.r, value, current.b, current.a));
			}
		}

		/// <summary>
		/// Sets the blue.
		/// </summary>
		/// <value>The blue.</value>
		public float Blue {
			set {
				Color current = material.GetColor (property);
				material.SetColor (property, new Color (current.r, current.g, value, current.a));
			}
		}

		/// <summary>
		/// Sets the alpha.
		/// </summary>
		/// <value>The alpha.</value>
		public float Alpha {
			set {
				Color current = material.GetColor (property);
				material.SetColor (property, new Color (current.r, current.g, current.b, value));
			}
		}

		/// <summary>
		/// Sets the color value.
		/// </summary>
		/// <value>The color value.</value>
		public Color ColorValue {
			set {
				material.SetColor (property, value);
			}
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <value>The value.</value>
		public float Value {
			set {
				material.SetFloat (property, value);
			}
		}
		#endregion

		private void Awake ()
		{
			float defaultValue = 0;

			// COLOR has no case here, so a whole-color property leaves defaultValue at 0 and
			// OnInitialize receives 0.
			switch (propertyType) {
			case PropertyType.FLOAT:
				defaultValue = material.GetFloat (property);
				break;
			case PropertyType.COLOR_RED:
				defaultValue = material.GetColor (property).r;
				break;
			case PropertyType.COLOR_GREEN:
				defaultValue = material.GetColor (property).g;
				break;
			case PropertyType.COLOR_BLUE:
				defaultValue = material.GetColor (property).b;
				break;
			case PropertyType.COLOR_ALPHA:
				defaultValue = material.GetColor (property).a;
				break;
			}

			OnInitialize.Invoke (defaultValue);
		}
	}
}
