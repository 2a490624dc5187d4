using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ripple.Operation
{
	/// <summary>
	/// One piece of work for the Queue. The work runs on a background task; Queue.Update, called
	/// from the main thread, reports its progress and completion through the callback lists.
	/// </summary>
	public abstract class Entry
	{
		/// <summary>Called once on the main thread when the work ends, whether it succeeded or not.</summary>
		public List<Action<Entry>> OnComplete = new List<Action<Entry>>();
		/// <summary>Called on the main thread with the progress (0 to 1) when it has moved.</summary>
		public List<Action<Entry, float>> OnProgress = new List<Action<Entry, float>>();

		/// <summary>Null on success, else what went wrong.</summary>
		public string error;

		bool _live;
		bool _finished;
		volatile bool _done;
		volatile float _progress;
		float _reported;
		CancellationTokenSource _cancel;

		/// <summary>True from the moment it is queued until it completes or is cancelled.</summary>
		public bool live
		{
			get { return _live; }
		}

		public float progress
		{
			get { return _progress; }
		}

		/// <summary>
		/// Stops the work. A cancelled entry never calls its OnComplete or OnProgress callbacks.
		/// </summary>
		public virtual void Cancel()
		{
			if (!_live)
			{
				return;
			}
			_live = false;
			if (_cancel != null)
			{
				_cancel.Cancel();
			}
		}

		/// <summary>The work itself, run off the main thread.</summary>
		protected abstract Task Run(CancellationToken token);

		/// <summary>Called on the main thread once the work of a cancelled entry has stopped.</summary>
		protected virtual void Discard()
		{
		}

		protected void SetProgress(float p)
		{
			_progress = p;
		}

		internal void Queued()
		{
			_live = true;
			_finished = false;
			_done = false;
			_progress = 0f;
			_reported = 0f;
			error = null;
		}

		internal void Start()
		{
			_cancel = new CancellationTokenSource();
			CancellationToken token = _cancel.Token;
			Task.Run(async () =>
			{
				try
				{
					await Run(token);
				}
				catch (Exception e)
				{
					if (error == null)
					{
						error = token.IsCancellationRequested ? "Cancelled" : e.Message;
					}
				}
				finally
				{
					_done = true;
				}
			});
		}

		/// <summary>
		/// Main thread: reports progress. Returns false while the work goes on, true when the entry
		/// is finished with: then it is no longer live, and Complete runs its callbacks unless it
		/// was cancelled.
		/// </summary>
		internal bool Poll()
		{
			if (!_live)
			{
				if (_done || _cancel == null)
				{
					Discard();
					return true;
				}
				return false;
			}
			bool finished = _done;
			float p = finished && error == null ? 1f : _progress;
			if (p != _reported)
			{
				_reported = p;
				foreach (Action<Entry, float> callback in OnProgress.ToArray())
				{
					callback(this, p);
				}
			}
			// A progress callback may have cancelled it; the next Poll discards it then.
			if (!finished || !_live)
			{
				return false;
			}
			_live = false;
			_finished = true;
			return true;
		}

		internal void Complete()
		{
			if (!_finished)
			{
				return;
			}
			_finished = false;
			foreach (Action<Entry> callback in OnComplete.ToArray())
			{
				callback(this);
			}
		}
	}
}
