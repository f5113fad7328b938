/*
 * Gathers UI layers that share a group key into one canvas, using a static registry keyed by
 * group. In Start each merger collects its direct children and then merges. A master, or the first
 * merger of its group, takes over the registered merger's children, destroys that merger and
 * registers itself. Any other merger hands its children to the registered one and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.UI
{
    public class CanvasMerger : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("If this canvas should contain the other canvases in the same group")]
        private bool isMaster;

        [Tooltip("The group that we want to merge into")]
        [SerializeField]
        private string groupKey;

        /// <summary>
        /// Shared across all instances and scenes. It holds at most one live merger per group key.
        /// </summary>
        private static Dictionary<string, CanvasMerger> mergers = new Dictionary<string, CanvasMerger>();

        public List<RectTransform> Children { get; private set; }

        // Use this for initialization
        void Start () {
            Children = new List<RectTransform>();
            // Enumerating a transform yields only its direct children, and each one is cast to
            // RectTransform.
            foreach(RectTransform child in transform) {
                Children.Add(child);
            }
            Merge();
        }

        private void OnDestroy() {
            Deregister();
        }

        public void AddChildren(List<RectTransform> children) {
            // The children are re-parented but keep their world positions, and the giving merger's
            // list still holds them.
            Children.AddRange(children);
            for(int i = 0; i < children.Count; i++) {
                children[i].SetParent(transform);
            }
        }

        private void Deregister() {
            // Only removes the entry when this object is the one registered, so destroying a
            // merger that was absorbed leaves the new owner in place.
            if(mergers[groupKey] == this) {
                mergers.Remove(groupKey);
            }
        }

        private void Merge() {
            //If we arent a child and there is no master create a master
            //If we are a master, consume all children
            if(isMaster || !mergers.ContainsKey(groupKey)) {
                //Combine all of the children
                if(mergers.ContainsKey(groupKey)) {
                    AddChildren(mergers[groupKey].Children);
                    // Destroy is deferred to the end of the frame, so this merger registers itself
                    // first and the destroyed one's Deregister then finds it is no longer
                    // registered.
                    Destroy(mergers[groupKey].gameObject);
                }
                mergers[groupKey] = this;
            }
            else {
                mergers[groupKey].AddChildren(Children);
                Destroy(gameObject);
            }
        }
    }
}
