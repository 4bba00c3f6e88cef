// Stand-in for UnityEngine's AudioClip and AudioSource: this host has no sound, so a source plays nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
