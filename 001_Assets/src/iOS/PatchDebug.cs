/*
 * Measures frame rate over windows of at least one second and tracks min, max and a running
 * average.
 */
using UnityEngine;

/// <summary>
/// Empty subclass of `PatchBehaviour` with no added members.
/// </summary>
public class PATCH : PatchBehaviour { }

public class PatchDebug : MonoBehaviour
{
	string fps {
		get {
			return string.Format("{0:#.#}({1:#.#},{2:#.#},{3:#.#})", this._fps, this._minFps, this._avgFps, this._maxFps);
		}
	}

	void Start()
	{
		this._lastTime = Time.time;
	}

	void Update()
	{
		float time = Time.time;
		float delta = time - this._lastTime;
		this._frameCount += 1.0f;
		if (delta >= 1.0f) {
			this._fps = this._frameCount / delta;
			// The first window sets the minimum, and the second sets whichever bound it exceeds.
			if (this._minFps == 0f) {
				this._minFps = this._fps;
			}
			else if (this._maxFps == 0f) {
				if (this._minFps > this._fps) {
					this._maxFps = this._minFps;
					this._minFps = this._fps;
				}
				else if (this._minFps < this._fps) {
					this._maxFps = this._fps;
				}
			}
			else {
				// The average counts the displaced extreme rather than the new one: with min 30
				// and max 60, a reading of 25 adds 30 and makes 25 the new minimum.
				this._avgFps *= this._seconds;
				if (this._minFps > this._fps) {
					this._avgFps += this._minFps;
					this._minFps = this._fps;
				}
				else if (this._maxFps < this._fps) {
					this._avgFps += this._maxFps;
					this._maxFps = this._fps;
				}
				else {
					this._avgFps += this._fps;
				}
				this._seconds += 1.0f;
				this._avgFps /= this._seconds;
			}
			this._lastTime = time;
			this._frameCount = 0f;
		}
	}

	float _fps;
	float _minFps;
	float _maxFps;
	float _avgFps;
	float _lastTime;
	float _frameCount;
	float _seconds;
}
