/*
 * Reports frames per second, recomputed once at least a second has passed.
 */
using UnityEngine;

public class PatchFPS : MonoBehaviour
{
	void Start()
	{
		this._last = Time.time;
	}

	void Update()
	{
		float time = Time.time;
		if (time - this._last >= 1.0f) {
			// The +1 counts the current frame, which the else branch did not increment.
			this._fps = (this._frame + 1) / (time - this._last);
			this._last = time;
			this._frame = 0;
		}
		else {
			this._frame += 1;
		}
	}

	public float _fps;
	float _frame;
	float _last;
}
