/*
 * Writes value into the named float property of the material every LateUpdate, after Update has
 * run.
 */
using UnityEngine;

public class MaterialPropertyModifier : MonoBehaviour
{
	public Material material;
	public string propertyName;
	public float value;

	private void LateUpdate()
	{
		material.SetFloat(propertyName, value);
	}
}
