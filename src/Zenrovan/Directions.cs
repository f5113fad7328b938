/*
 * Lists the six unit axis directions: up, down, forward, back, right, left.
 */
using UnityEngine;

namespace Zenrovan {
  public static class Directions {
    public static readonly Vector3[] allAxisDirections = new Vector3[] {
      Vector3.up,
      -Vector3.up,
      Vector3.forward,
      -Vector3.forward,
      Vector3.right,
      -Vector3.right
    };
  }
}
