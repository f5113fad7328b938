/*
 * Pairs a key string with a comparison mode and a DynamicValue; Compare hands the checked object
 * and the mode to that value's own comparison.
 */
using System;
using UnityEngine;

namespace Zenrovan {
  [Serializable]
  public class Condition {
    [Tooltip("The key for this object")]
    public string key;
    [SerializeField, Tooltip("The mode to compare values")]
    ComparisonMode mode;
    [SerializeField, Tooltip("The value we are comparing against")]
    DynamicValue value;

    public Type ValueType { get { return value.ValueSetType; } }

    public bool Compare(object check) {
      return value.Compare(check, mode);
    }
  }
}
