/*
 * A Key asset that describes a node type: it lists the node types it pairs with and places a
 * traveller against a node of this type. Align searches the traveller's nodes in order, and for
 * each one walks favouredConnections in order. Only the first match is used, so array order
 * decides which connection wins.
 */
using UnityEngine;

namespace Zenrovan.Generation.Building
{
    /// <summary>
    /// Data used for oringinal node, this is so we can detect what our traveller should align to
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Generation/Node Data")]
    public class NodeData : Key
    {
        #region Node Header
        /// <summary>
        /// All of the other node types that we try to pair with
        /// </summary>
        [Tooltip("All of the other node types that we try to pair with")]
        [SerializeField]
        public NodeData[] favouredConnections;

        /// <summary>
        /// If this type of node should align to others
        /// </summary>
        [Tooltip("If this type of node should align to others")]
        [Header("Node"), SerializeField]
        public bool alignToNodes = true;
        #endregion

        #region Methods
        /// <summary>
        /// Aligns the given traveller with the given node based on our data
        /// </summary>
        public void Align(NodeTraveller traveller, Node node)
        {
            // verify the given data
            if (node.data != this)
            {
                // This throws if the node carries different data, so Align must be called on the
                // node's own data asset.
                throw new System.Exception("Trying to align a node "+node.name+" that does not use the correct data on "
                    +traveller.name);
            }

            // go through all the traveller nodes
            for (int i = 0; i < traveller.Nodes.Length; i++)
            {
                // go through all the data types we pair with
                for (int j = 0; j < favouredConnections.Length; j++)
                {
                    Node travellerNode = traveller.Nodes[i];

                    // if the data types match
                    if (travellerNode.data == favouredConnections[j])
                    {
                        // get the transform of the traveller root
                        Transform travellerRoot = traveller.transform;

                        // set the position and rotation
                        travellerRoot.rotation = node.transform.rotation * travellerNode.transform.localRotation;
                        // The rotation is the node's rotation composed with the matching traveller
                        // node's local rotation. The position offset is read after that rotation,
                        // so it already reflects the new orientation. For example, a node at
                        // (5,0,0) and an offset of (1,0,0) put the root at (4,0,0), which lands
                        // the traveller node on the node when its parent is the traveller root.
                        travellerRoot.position = node.transform.position - travellerNode.PositionFromRoot;
                        
                        // done
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
