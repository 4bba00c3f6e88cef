// Stand-in for Unity's coroutines: MonoBehaviour.StartCoroutine steps the routine once a frame after Update;
// it waits on null (a frame), WaitForSeconds (game time) and a WWW (until done).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		float _until;

		public WaitForSeconds(float seconds) { _until = Time.time + seconds; }

		internal override bool keepWaiting { get { return Time.time < _until; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator _routine;
		internal object _waitingFor;

		// Steps the routine until it yields something to wait for; says whether it still runs.
		internal bool Step()
		{
			var instruction = _waitingFor as YieldInstruction;
			var www = _waitingFor as WWW;
			if((instruction != null && instruction.keepWaiting) || (www != null && !www.isDone)) {
				return true;
			}
			try {
				if(_routine.MoveNext()) {
					_waitingFor = _routine.Current;
					return true;
				}
			} catch(System.Exception e) {
				Debug.LogException(e);
			}
			return false;
		}
	}

	public partial class MonoBehaviour
	{
		internal List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine();
			coroutine._routine = routine;
			if(coroutine.Step()) {
				_coroutines.Add(coroutine);
			}
			return coroutine;
		}

		internal void StepCoroutines()
		{
			foreach(var coroutine in _coroutines.ToArray()) {
				if(!coroutine.Step()) {
					_coroutines.Remove(coroutine);
				}
			}
		}
	}
}
