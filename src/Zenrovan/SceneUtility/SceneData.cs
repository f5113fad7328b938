/*
 * One entry of the scene table: the scene's name and build index plus named properties, such as
 * "Chapter" and "LevelNumber". Property values are stored as text and converted to the type asked
 * for when read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenrovan.SceneUtility
{
    /// <summary>
    /// The data of a single scene, named after its scene
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Scene Data")]
    public class SceneData : ScriptableObject
    {
        /// <summary>
        /// A named value of the scene
        /// </summary>
        [Serializable]
        public class SceneProperty
        {
            public string key;
            public string value;
        }

        [Tooltip("The name of the scene")]
        [SerializeField]
        private string sceneName;

        [Tooltip("The index of the scene in the build settings")]
        [SerializeField]
        private int buildIndex;

        [Tooltip("The properties of the scene, such as Chapter and LevelNumber")]
        [SerializeField]
        private List<SceneProperty> properties = new List<SceneProperty>();

        public string SceneName { get { return sceneName; } }
        public int BuildIndex { get { return buildIndex; } }

        /// <summary>
        /// Gets the value of the property converted to T, or default(T) if the scene has no such property
        /// </summary>
        /// <param name="key">The key of the property</param>
        public T GetProperty<T>(string key)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                if (properties[i].key == key)
                {
                    return (T)Convert.ChangeType(properties[i].value, typeof(T), CultureInfo.InvariantCulture);
                }
            }

            return default(T);
        }
    }
}
