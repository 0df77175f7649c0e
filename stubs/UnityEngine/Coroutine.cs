// Stand-in for the Unity engine's Coroutine: a routine stepped by the frame loop; yielded IEnumerators run nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitFor;
		private int yieldFrame;
		private float resumeAt;
		private bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal override bool KeepWaiting
		{
			get { return !done; }
		}

		/// <summary>Whether the coroutine may go on now; endOfFrame is the pass after the GUI.</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (done)
				return false;
			if (waitFor is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount <= yieldFrame)
				return false;
			if (waitFor is WaitForSeconds)
				return Time.time >= resumeAt;
			YieldInstruction instruction = waitFor as YieldInstruction;
			return instruction == null || !instruction.KeepWaiting;
		}

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineHost.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
						Stop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					stack.Push((IEnumerator)current);
					continue;
				}
				waitFor = current;
				yieldFrame = Time.frameCount;
				if (current is WaitForSeconds)
					resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				return;
			}
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}
	}
}
