/*
 * Carries no data; it only marks a field for code that looks for this attribute.
 */
using UnityEngine;

namespace Zenrovan
{
	public class ReadOnlyAttribute : PropertyAttribute
	{
		public ReadOnlyAttribute ()
		{
		}
	}
}
