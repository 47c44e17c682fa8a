// Stand-in for UnityEngine.MonoBehaviour, Coroutine and the yield instructions (Unity engine, not
// available here): scripts get their messages by name from the frame loop in Engine.cs; coroutines are
// IEnumerators stepped by that loop. A MonoBehaviour made with `new` is a plain object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = m.Invoke(this, args) as IEnumerator;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.routine == routine) c.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this) c.done = true;
		}

		/// <summary>
		/// Only the one-shot Invoke exists here; Unity's InvokeRepeating, CancelInvoke and
		/// IsInvoking are absent.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, methodName = methodName, at = Engine.time + time });
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine: what it waits for and whether it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Operation }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitRoutine;
		internal object waitOperation;

		internal Coroutine() { }

		internal bool Ready()
		{
			switch (wait)
			{
				case Wait.NextFrame: return Engine.frameCount >= resumeFrame;
				case Wait.Seconds: return Engine.frameCount >= resumeFrame && Engine.time >= resumeTime - 1e-6;
				case Wait.Routine: return waitRoutine.done;
				case Wait.Operation:
					WWW www = waitOperation as WWW;
					return www != null ? www.isDone : ((AsyncOperation)waitOperation).isDone;
			}
			return false;
		}

		// Runs the routine up to its next yield and records what that yield waits for.
		internal void Resume()
		{
			while (!done)
			{
				bool more;
				try { more = routine.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); more = false; }
				if (done) return;
				if (!more) { Finish(); return; }
				object y = routine.Current;
				waitRoutine = null;
				waitOperation = null;
				resumeFrame = Engine.frameCount + 1;
				if (y is WaitForSeconds)
				{
					wait = Wait.Seconds;
					resumeTime = Engine.time + ((WaitForSeconds)y).seconds;
				}
				else if (y is WaitForEndOfFrame)
				{
					wait = Wait.EndOfFrame;
					if (!Engine.inEndOfFrame) resumeFrame = Engine.frameCount;
				}
				else if (y is Coroutine || y is IEnumerator)
				{
					Coroutine child = y as Coroutine ?? Engine.StartCoroutine(owner, (IEnumerator)y, null);
					if (child == null || child.done) continue;
					wait = Wait.Routine;
					waitRoutine = child;
				}
				else if (y is WWW || y is AsyncOperation)
				{
					wait = Wait.Operation;
					waitOperation = y;
				}
				else wait = Wait.NextFrame;
				return;
			}
		}

		void Finish()
		{
			done = true;
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (!c.done && c.wait == Wait.Routine && c.waitRoutine == this) c.Resume();
		}
	}
}
