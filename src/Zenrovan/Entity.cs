using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// An entity is just a class that can reference an <see cref="IIdentity"/>, such as ability cards, score or health.
    /// This really just add's an association layer.
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Entity")]
    public class Entity : Key
    {
		#region Variables
        [Tooltip("The parent entity (if any)"), SerializeField]
		public Entity parent;

		[Header("Imagery"), Tooltip("The icon to display for the entity")]
		public Sprite icon;

		[Tooltip("The full res image for the entity")]
		public Sprite image;

		[Header("Information"), Tooltip("The short description of this entity")]
		public string shortDescription = "An entity defines a type of object in the game";

		[Tooltip("The full description for the entity"), TextArea()]
		public string description = "Entities can be anything, ranging from a score type, to a character type, this class is just used to define who/what they are.";
        #endregion

        private List<IIdentity> entities = new List<IIdentity>();

		#region Functionality
		/// <summary>
		/// Registers/Casts an <see cref="IIdentity"/> for the given entity
		/// </summary>
		public virtual void RegisterEntity(IIdentity entity)
        {
            if (!entities.Contains(entity))
            {
                entities.Add(entity);
            }
        }

        /// <summary>
        /// Deregisters/removes an <see cref="IIdentity"/> for the given entity
        /// </summary>
        public void DeregisterEntity(IIdentity entity)
        {
            if (entities.Contains(entity))
            {
                entities.Remove(entity);
            }
        }

        public IIdentity FirstIdentity()
        {
            if (entities.Count > 0)
                return entities[0];
            return null;
        }

        public bool IsEntity(Entity entity)
        {
            if (this == entity)
            {
                return true;
            }

            if (entity.parent)
            {
                return IsEntity(entity.parent);
            }
            return false;
        }
        #endregion

    }
}
