/*
 * Declares an empty component class with no fields or behavior.
 */
using UnityEngine;

public class PatchBlockAnimator : MonoBehaviour
{
}
