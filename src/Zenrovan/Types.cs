/*
 * Lists four types in order: bool, int, float, string.
 */
using System;

namespace Zenrovan {
	public static class Types {
		public static readonly Type[] VariableTypes = new Type[] {
      typeof(bool),
			typeof(int),
			typeof(float),
			typeof(string)
		};
	}
}
