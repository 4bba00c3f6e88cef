// Stand-in for UnityEngine.Application's engine version and network reachability (NetworkReachability).
// Reachability is the host's to say: every run stays on this machine, so it starts as the local network and the host can
// switch it off (NotReachable) as a device going offline would.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static partial class Application
	{
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string unityVersion { get { return "stand-in " + typeof(Application).Assembly.GetName().Version; } }
	}
}
