// Stand-in for Unity's coroutines: the yield instructions, Coroutine, AsyncOperation and the scheduler that resumes them (plain C#, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		// What it waits for, and when it started waiting (a serial number, to tell the phases apart).
		internal Coroutines.Wait wait;
		internal long waitSerial;
		internal double resumeAt;
		internal Coroutine child;
		internal AsyncOperation operation;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;

		internal AsyncOperation()
		{
			allowSceneActivation = true;
		}

		public bool isDone
		{
			get { return m_isDone; }
		}

		public bool allowSceneActivation { get; set; }

		internal void SetDone()
		{
			m_isDone = true;
		}
	}

	// Runs the coroutines: each runs at once to its first yield, then is resumed in the frame phase its yield asks for.
	internal static class Coroutines
	{
		internal enum Wait { Running, NextFrame, Seconds, FixedUpdate, EndOfFrame, Child, Operation }

		static readonly List<Coroutine> all = new List<Coroutine>();
		static long serial;
		// Serial at the start of this frame's Update phase: a "yield return null" made before it resumes this frame.
		static long updateMark;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			all.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done)
			{
				return;
			}
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
			{
				c.done = true;
				return;
			}
			c.wait = Wait.Running;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done)
			{
				// Stopped from inside its own step.
				return;
			}
			if (!more)
			{
				Finish(c);
				return;
			}
			c.waitSerial = serial++;
			object yielded = c.routine.Current;
			if (yielded == null)
			{
				c.wait = Wait.NextFrame;
			}
			else if (yielded is WaitForSeconds)
			{
				c.wait = Wait.Seconds;
				c.resumeAt = Time.s_time + ((WaitForSeconds)yielded).seconds;
			}
			else if (yielded is WaitForFixedUpdate)
			{
				c.wait = Wait.FixedUpdate;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				c.wait = Wait.EndOfFrame;
			}
			else if (yielded is Coroutine)
			{
				Coroutine other = (Coroutine)yielded;
				if (other.done)
				{
					c.wait = Wait.NextFrame;
				}
				else
				{
					c.wait = Wait.Child;
					c.child = other;
					other.waiters.Add(c);
				}
			}
			else if (yielded is AsyncOperation)
			{
				c.wait = Wait.Operation;
				c.operation = (AsyncOperation)yielded;
			}
			else if (yielded is IEnumerator)
			{
				// A nested routine: it runs now, and this one goes on when it ends.
				Coroutine nested = new Coroutine { owner = c.owner, routine = (IEnumerator)yielded };
				all.Add(nested);
				c.wait = Wait.Child;
				c.child = nested;
				nested.waiters.Add(c);
				Step(nested);
			}
			else
			{
				c.wait = Wait.NextFrame;
			}
		}

		// A finished routine lets the routines waiting on it go on at once.
		static void Finish(Coroutine c)
		{
			c.done = true;
			Coroutine[] waiters = c.waiters.ToArray();
			c.waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (!w.done && w.wait == Wait.Child && ReferenceEquals(w.child, c))
				{
					w.child = null;
					Step(w);
				}
			}
		}

		static void ResumeWhere(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (ready(c))
				{
					Step(c);
				}
			}
		}

		internal static void MarkUpdate()
		{
			updateMark = serial;
		}

		// After each fixed step.
		internal static void ResumeFixed()
		{
			long mark = serial;
			ResumeWhere(c => c.wait == Wait.FixedUpdate && c.waitSerial < mark);
		}

		// After Update: "yield return null", WaitForSeconds, AsyncOperation.
		internal static void ResumeUpdate()
		{
			long mark = updateMark;
			double now = Time.s_time + 1e-5;
			ResumeWhere(c =>
				c.waitSerial < mark && (c.wait == Wait.NextFrame
					|| (c.wait == Wait.Seconds && c.resumeAt <= now)
					|| (c.wait == Wait.Operation && c.operation.isDone)));
		}

		// After OnGUI.
		internal static void ResumeEndOfFrame()
		{
			long mark = serial;
			ResumeWhere(c => c.wait == Wait.EndOfFrame && c.waitSerial < mark);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in all)
			{
				if (ReferenceEquals(c.owner, owner))
				{
					c.done = true;
				}
			}
		}

		internal static void Compact()
		{
			all.RemoveAll(c => c.done);
		}

		internal static void Reset()
		{
			all.Clear();
			serial = 0;
			updateMark = 0;
		}
	}
}
