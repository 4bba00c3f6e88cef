// Stand-in for Unity's coroutines: MonoBehaviour.StartCoroutine steps the routine once a frame after Update;
// it waits on null (a frame), WaitForSeconds (game time), a WWW (until done) and a nested routine.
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
		internal Stack<IEnumerator> _routines = new Stack<IEnumerator>();
		internal object _waitingFor;
		internal bool _done;

		internal override bool keepWaiting { get { return !_done; } }

		// Steps the routine until it yields something to wait for; says whether it still runs.
		internal bool Step()
		{
			var instruction = _waitingFor as YieldInstruction;
			var www = _waitingFor as WWW;
			if((instruction != null && instruction.keepWaiting) || (www != null && !www.isDone)) {
				return true;
			}
			while(_routines.Count > 0) {
				var routine = _routines.Peek();
				bool more;
				try {
					more = routine.MoveNext();
				} catch(System.Exception e) {
					Debug.LogException(e);
					_routines.Clear();
					break;
				}
				if(!more) {
					_routines.Pop();
					continue;
				}
				_waitingFor = routine.Current;
				var nested = _waitingFor as IEnumerator;
				if(nested != null) {
					_routines.Push(nested);
					continue;
				}
				return true;
			}
			_done = true;
			return false;
		}
	}

	public partial class MonoBehaviour
	{
		internal List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine();
			coroutine._routines.Push(routine);
			if(coroutine.Step()) {
				_coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public void StopAllCoroutines() { _coroutines.Clear(); }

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
