/*
 * Shakes the object's rotation around a stored rest rotation with Perlin noise, fading the offset
 * out over the given duration.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	public float shakeAmount = 5.0f;
	public float perlinSampleScale = 10;
	private Vector3 originalRotation;
	
	public void Start()
	{
		originalRotation = this.transform.eulerAngles;
	}
	
	public void Shake(float shakeDuration)
	{
		// Rotation is incorrect, reset
		if (Mathf.Abs(transform.eulerAngles.z - originalRotation.z) > 90) {
			originalRotation = this.transform.eulerAngles;
		}

		this.transform.eulerAngles = originalRotation;
		// A running shake is stopped and the rotation reset first, so a new shake never stacks on
		// an old one.
		StopAllCoroutines();
		StartCoroutine(StartShake(shakeDuration));
	}

	IEnumerator StartShake(float shakeDuration)
	{
		float t = 0;
		while(t < shakeDuration) {
			t += Time.deltaTime;
			// Noise minus 0.5 times shakeAmount 5 gives about ±2.5 degrees. The Lerp weight
			// t/shakeDuration rises from 0 to 1, so with duration 1 at t 0.5 half the offset
			// remains. Lerp clamps, so the last frame lands on the rest angle.
			float _rotZ = Mathf.Lerp(originalRotation.z + (Mathf.PerlinNoise(Time.time * perlinSampleScale, Time.time * perlinSampleScale) - 0.5f) * shakeAmount, originalRotation.z, t / shakeDuration);
			float _rotY = Mathf.Lerp(originalRotation.y + (Mathf.PerlinNoise(0, Time.time * perlinSampleScale) - 0.5f) * shakeAmount, originalRotation.y, t / shakeDuration);
			float _rotX = Mathf.Lerp(originalRotation.x + (Mathf.PerlinNoise(Time.time * perlinSampleScale, 0f) - 0.5f) * shakeAmount, originalRotation.x, t / shakeDuration);
			this.transform.eulerAngles = new Vector3(_rotX, _rotY, _rotZ);
			yield return null;
		}
	}
}
