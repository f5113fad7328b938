/*
 * Base for placed map objects: it stores a position and a rotation, and each subclass supplies its
 * own Destroy.
 */
using System;
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    [Serializable]
    public abstract class MapPart
    {
        public Vector3 position;
        public Quaternion rotation;

        public MapPart(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public abstract void Destroy();
    }
}
