// Stand-in for UnityEngine's AudioClip and AudioSource: this host has no sound; a source plays a clip
// for the clip's length of game time (isPlaying) and remembers the clip it last played.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		float _until;

		public AudioClip clip { get; set; }
		public bool isPlaying { get { return Time.time < _until; } }

		public void PlayOneShot(AudioClip clip)
		{
			this.clip = clip;
			_until = Time.time + clip.length;
		}
	}
}
