/*
 * Checks whether an Animation contains a state with the given name.
 */
using UnityEngine;

public static class PatchAnimationExtension {
	public static bool HasClip(this Animation animation, string clip) {
		foreach (AnimationState state in animation) {
			// Exact, case-sensitive match; false if no states.
			if (state.name == clip) {
				return true;
			}
		}
		return false;
	}
}
