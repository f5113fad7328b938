/*
 * Combines several contact checkers into one. Contacting is true when any checker reports contact,
 * ContactedAll when every one does, and Contact and ContactPoint come from the first. With an
 * empty list, Contacting is false, ContactedAll is true and the first-element properties throw.
 * The checkers are resolved from the inspector objects in Awake and on each inspector change.
 */
using UnityEngine;

namespace Zenrovan.Control
{
    public class GroundedControl : MonoBehaviour, IContactControl
    {
        [Tooltip("Point to use for checking if grounded")]
        [SerializeField]
        private UnityEngine.Object[] contactObjects;
        private IContactControl[] checkPoints;

        public bool Contacting { 
            get {
                for (int i = 0; i < checkPoints.Length; i++)
                {
                    if(checkPoints[i].Contacting)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool ContactedAll
        {
            get
            {
                for (int i = 0; i < checkPoints.Length; i++)
                {
                    if (!checkPoints[i].Contacting)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public Transform Contact => checkPoints[0].Contact;

        public Vector3 ContactPoint => checkPoints[0].ContactPoint;

        private void Awake()
        {
            OnValidate();
        }

        private void OnValidate()
        {
            checkPoints = contactObjects.Validate<IContactControl>();
        }

    }
}
