/*
 * Sets the start color of the particle system on this object to one entry of a preset color array,
 * picked by index.
 */
using UnityEngine;

namespace SelreTor
{
    public class ParticleSystemExtension : MonoBehaviour 
    {
        public Color[] colors;

        ParticleSystem _particleSystem;

        public void Awake() 
        {
            _particleSystem = GetComponent<ParticleSystem>();
        }

        public void ChangeColor(int index) 
        {
            var main = _particleSystem.main;
            main.startColor = colors[index];
        }
    }
}
