using System;
using System.Collections.Generic;

namespace Ripple.Operation
{
	/// <summary>
	/// Runs entries a few at a time in the order they were added. Update must be called every frame
	/// from the main thread (ZalraVikEngine does): it starts waiting entries and runs their
	/// callbacks there, so callbacks may touch the scene and add new entries.
	/// </summary>
	public class Queue
	{
		/// <summary>How many entries may run at once.</summary>
		public int MaxRunning = 4;

		readonly List<Entry> waiting = new List<Entry>();
		readonly List<Entry> running = new List<Entry>();

		public int Count
		{
			get { lock (this) { return waiting.Count + running.Count; } }
		}

		public void Add(Entry entry)
		{
			Add(entry, false);
		}

		/// <param name="first">put the entry ahead of those already waiting</param>
		public void Add(Entry entry, bool first)
		{
			if (entry == null)
			{
				return;
			}
			lock (this)
			{
				if (waiting.Contains(entry) || running.Contains(entry))
				{
					return;
				}
				entry.Queued();
				if (first)
				{
					waiting.Insert(0, entry);
				}
				else
				{
					waiting.Add(entry);
				}
			}
		}

		public void Update()
		{
			Entry[] current;
			lock (this)
			{
				waiting.RemoveAll(e => !e.live);
				while (waiting.Count > 0 && running.Count < MaxRunning)
				{
					Entry entry = waiting[0];
					waiting.RemoveAt(0);
					running.Add(entry);
					entry.Start();
				}
				current = running.ToArray();
			}
			foreach (Entry entry in current)
			{
				if (entry.Poll())
				{
					lock (this)
					{
						running.Remove(entry);
					}
					entry.Complete();
				}
			}
		}
	}
}
