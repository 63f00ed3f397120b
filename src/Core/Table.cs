/*
 * Keeps the download queue as an ordered collection of rows, saves it as UTF-8 XML, and runs
 * downloads one at a time through RaptorCore.DownCore. Rows pass through Downloading, Waiting,
 * Stopped, Error and Completed states. A row is started only when no row is Downloading. When
 * DownCore reports the end of the active download, ChangeStatus gives that row its final state and
 * starts the first Waiting row, or announces that the queue is finished. Changes take the locker
 * object and then raise UpdateTable with a snapshot of display rows. Reordering replaces each
 * moved row with a clone instead of moving the original object.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Security;
using System.Collections.Specialized;
using Raptor.Shared;
using Raptor.Settings;

namespace Raptor.Core
{
	public class Table
	{
		/// <summary>
		/// Raised with every display row; when the list is empty it is raised with a null sender
		/// and null arguments, so handlers must accept both.
		/// </summary>
		public event EventHandler<UpdateTableEventArgs> UpdateTable;
		/// <summary>
		/// Raised from progress callbacks with one refreshed row and its index.
		/// </summary>
		public event EventHandler<UpdateTableRowEventArgs> UpdateTableRowText;

		/// <summary>
		/// Held for every multi-step change to row order or status, so user commands and download
		/// callbacks do not interleave.
		/// </summary>
		private object locker = new object();

		/// <summary>
		/// Guards only reading and replacing the Items reference, not operations on the collection,
		/// which rely on locker.
		/// </summary>
		private object itemsLocker = new object();
		public TableRowsCollection Items
		{
			get
			{
				lock (itemsLocker)
				{
					return items;
				}
			}
			private set
			{
				lock (itemsLocker)
				{
					items = value;
				}
			}
		}
		private TableRowsCollection items = new TableRowsCollection();

		/// <summary>
		/// Set the first time the queue runs dry while ReloadErrors is on, so Error rows are
		/// restarted automatically once; nothing in this class clears it.
		/// </summary>
		private bool errorsReloaded = false;

		/// <summary>
		/// Construction throws SecurityException unless SecurityCheck.Unlocked is true.
		/// </summary>
		public Table()
		{
			if (!SecurityCheck.Unlocked)
				throw new SecurityException();
		}

		/// <summary>
		/// FileMode.Create truncates any existing list file; the writer is closed before the stream
		/// so buffered text reaches the file.
		/// </summary>
		public void SaveItems()
		{
			string file = RaptorSettings.Table.ListFileName;
			XmlSerializer xs = new XmlSerializer(typeof(TableRowsCollection));
			FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
			TextWriter w = new StreamWriter(fs, Encoding.UTF8);
			try
			{
				xs.Serialize(w, Items);
			}
			finally
			{
				w.Close();
				fs.Close();
			}
		}

		/// <summary>
		/// Returns quietly when the file is missing; if deserialization throws, the streams are
		/// still closed and Items keeps its old rows, because the assignment happens only after
		/// success.
		/// </summary>
		public void LoadItems()
		{
			string file = RaptorSettings.Table.ListFileName;
			if (!File.Exists(file))
				return;
			XmlSerializer xs = new XmlSerializer(typeof(TableRowsCollection));
			FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
			TextReader r = new StreamReader(fs, Encoding.UTF8);
			try
			{
				Items = ((TableRowsCollection)(xs.Deserialize(r)));
			}
			finally
			{
				r.Close();
				fs.Close();
			}
			CallUpdateTable(null);
		}

		/// <summary>
		/// Rows are expected in ascending order. The backward pass leaves i one above the first
		/// selected row, or 0 at the top. Each clone goes to i + x, so the block stays contiguous:
		/// rows {3,5} give i = 2, row 3 lands at 2 and row 5 at 3. If the first row already sits at
		/// i, the loop stops and nothing moves.
		/// </summary>
		public void MoveUp(int[] rows)
		{
			string[] selected = new String[rows.Length];
			int i;
			lock (locker)
			{
				i = rows[0];
				TableRow[] cloned = new TableRow[rows.Length];
				for (int x = rows.Length - 1; x >= 0; x--)
				{
					if (rows[x] > 0)
						i = rows[x] - 1;
					else
						i = 0;
					Items[rows[x]].Cloned = true;
					cloned[x] = Items[rows[x]];
					selected[x] = Items[rows[x]].Link;
				}
				for (int x = 0; x < cloned.Length; x++)
				{
					TableRow item = cloned[x];
					int newIndex = i;
					int idx = Items.IndexOf(item);
					if (newIndex == idx)
						break;
					// When the row sits before the target, inserting the clone before removing the
					// original shifts positions, so the insert index is bumped by one.
					if (idx < newIndex)
						newIndex++;
					else
						newIndex = i + x;
					TableRow newItem = (TableRow)item.Clone();
					newItem.Cloned = false;
					// The original is rekeyed and relinked as "deleted" before its clone, which
					// has the same Link, is inserted, so the two never share a key in the
					// collection.
					Items.ChangeKey(item, "deleted");
					item.Link = "deleted";
					Items.Insert(newIndex, newItem);
					Items.Remove(item);
				}
			}
			this.CallUpdateTable(selected);
		}

		/// <summary>
		/// The forward pass leaves i one below the last selected row, capped at the last index. For
		/// example, rows {2,3} of ten give i = 4; each clone is inserted at 5 before its original
		/// is removed, so the rows end at 3 and 4.
		/// </summary>
		public void MoveDown(int[] rows)
		{
			string[] selected = new String[rows.Length];
			int i;
			lock (locker)
			{
				i = rows[0];
				TableRow[] cloned = new TableRow[rows.Length];
				for (int x = 0; x < rows.Length; x++)
				{
					if (rows[x] < Items.Count - 1)
						i = rows[x] + 1;
					else
						i = Items.Count - 1;
					Items[rows[x]].Cloned = true;
					cloned[x] = Items[rows[x]];
					selected[x] = Items[rows[x]].Link;
				}
				for (int x = 0; x < cloned.Length; x++)
				{
					TableRow item = cloned[x];
					int newIndex = i;
					int idx = Items.IndexOf(item);
					if (newIndex == idx)
						break;
					if (idx < newIndex)
						newIndex++;
					else
						newIndex = i + x;
					TableRow newItem = (TableRow)item.Clone();
					newItem.Cloned = false;
					Items.ChangeKey(item, "deleted");
					item.Link = "deleted";
					Items.Insert(newIndex, newItem);
					Items.Remove(item);
				}
			}
			this.CallUpdateTable(selected);
		}

		/// <summary>
		/// Uses the same clone-insert-remove scheme with dragIndex as the target. A row already at
		/// the target returns without raising UpdateTable.
		/// </summary>
		public void DoDragDrop(int[] rows, int dragIndex)
		{
			string[] selected = new String[rows.Length];
			lock (locker)
			{
				TableRow[] cloned = new TableRow[rows.Length];
				for (int x = 0; x < rows.Length; x++)
				{
					Items[rows[x]].Cloned = true;
					cloned[x] = Items[rows[x]];
					selected[x] = Items[rows[x]].Link;
				}
				for (int x = 0; x < cloned.Length; x++)
				{
					TableRow item = cloned[x];
					int newIndex = dragIndex;
					int idx = Items.IndexOf(item);
					if (newIndex == idx)
						return;
					if (idx < newIndex)
						newIndex++;
					else
						newIndex = dragIndex + x;

					TableRow newItem = (TableRow)item.Clone();
					newItem.Cloned = false;
					Items.ChangeKey(item, "deleted");
					item.Link = "deleted";
					Items.Insert(newIndex, newItem);
					Items.Remove(item);
				}
			}
			this.CallUpdateTable(selected);
		}

		/// <summary>
		/// Returns the index of the first Downloading row, or -1.
		/// </summary>
		private int IndexOfDownloading()
		{
			for (int i = 0; i < Items.Count; i++)
				if (Items[i].Status == TableRowState.Downloading)
					return i;
			return -1;
		}

		/// <summary>
		/// If nothing is downloading, starts the first row in the given state; every other row
		/// still in that state then becomes Waiting.
		/// </summary>
		private void TryStartAllEx(TableRowState state)
		{
			lock (locker)
			{
				int downloading = IndexOfDownloading();
				if (downloading == -1)
					for (int i = 0; i < Items.Count; i++)
						if (Items[i].Status == state)
						{
							Items[i].Status = TableRowState.Downloading;
							StartRow(i);
							break;
						}
				for (int i = 0; i < Items.Count; i++)
					if (Items[i].Status == state)
						Items[i].Status = TableRowState.Waiting;
			}
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not shift rows that have not been checked yet.
		/// </summary>
		private void TryDeleteAllEx(TableRowState state)
		{
			lock (locker)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
					if (Items[i].Status == state)
						Items.RemoveAt(i);
			}
		}

		/// <summary>
		/// Starts the first Waiting row in list order. Callers hold locker and treat false as an
		/// empty queue.
		/// </summary>
		private bool TryStartNextWaiting()
		{
			bool started = false;
			for (int i = 0; i < Items.Count; i++)
				if (Items[i].Status == TableRowState.Waiting)
				{
					Items[i].Status = TableRowState.Downloading;
					StartRow(i);
					started = true;
					break;
				}
			return started;
		}

		/// <summary>
		/// Creates the folder if it is missing, then passes the link and the folder and file name,
		/// joined with a backslash, to DownCore.
		/// </summary>
		private void StartRow(int row)
		{
			if (!Directory.Exists(Items[row].Folder))
				Directory.CreateDirectory(Items[row].Folder);
			RaptorCore.DownCore.Start(Items[row].Link, Items[row].Folder + "\\" + Items[row].FileName);
		}

		/// <summary>
		/// Returns false and changes nothing when no row is Downloading, but still redraws.
		/// </summary>
		private bool ChangeStatus(TableRowState newState)
		{
			bool changed = false;
			lock (locker)
			{
				int row = IndexOfDownloading();
				if (row != -1)
				{
					Items[row].Status = newState;
					if (!(TryStartNextWaiting()))
						ShowAllDownCompleted();
					changed = true;
				}
			}
			CallUpdateTable(null);
			return changed;
		}

		/// <summary>
		/// With ReloadErrors set, the first drained queue restarts Error rows; after that, and
		/// without the setting, plugins are told instead.
		/// </summary>
		private void ShowAllDownCompleted()
		{
			String msg = RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "AllDownCompleted");
			RaptorCore.DownCore.CallStatusBarMessage(StatusPanelState.Blue, msg);
			RaptorCore.Sounds.CompletedAll();
			if (RaptorSettings.Main.ReloadErrors && !errorsReloaded)
			{
				errorsReloaded = true;
				StartErrors();
			}
			else
				PluginShared.AllDownCompleted();
		}

		/// <summary>
		/// now false gives Stopped; otherwise Waiting if a row is already downloading, else
		/// Downloading.
		/// </summary>
		private static TableRowState GetNewStatus(bool now, bool downloading)
		{
			if (!now)
				return TableRowState.Stopped;
			if (downloading)
				return TableRowState.Waiting;
			return TableRowState.Downloading;
		}

		public void StartStopped()
		{
			TryStartAllEx(TableRowState.Stopped);
			CallUpdateTable(null);
		}

		public void StartErrors()
		{
			TryStartAllEx(TableRowState.Error);
			CallUpdateTable(null);
		}

		public void DeleteErrors()
		{
			TryDeleteAllEx(TableRowState.Error);
			CallUpdateTable(null);
		}

		public void DeleteCompleted()
		{
			TryDeleteAllEx(TableRowState.Completed);
			CallUpdateTable(null);
		}

		/// <summary>
		/// A Waiting row just becomes Stopped. Stopping the Downloading row also halts DownCore and
		/// then moves on to the next Waiting row.
		/// </summary>
		public void Stop(int[] rows)
		{
			lock (locker)
			{
				bool stopped = false;
				for (int i = rows.Length - 1; i >= 0; i--)
					if (Items[rows[i]].Status == TableRowState.Waiting)
						Items[rows[i]].Status = TableRowState.Stopped;
					else if (Items[rows[i]].Status == TableRowState.Downloading)
					{
						Items[rows[i]].Status = TableRowState.Stopped;
						RaptorCore.DownCore.Stop();
						stopped = true;
					}
				if (stopped)
				{
					if (!(TryStartNextWaiting()))
						ShowAllDownCompleted();
				}

			}
			CallUpdateTable(null);
		}

		/// <summary>
		/// Follows StopAllEx with the queue-finished notice, including its one-time reload of
		/// errors.
		/// </summary>
		public void StopAll()
		{
			StopAllEx();
			ShowAllDownCompleted();
		}

		/// <summary>
		/// Only Waiting and Downloading rows become Stopped; rows in other states are left alone.
		/// </summary>
		public void StopAllEx()
		{
			lock (locker)
			{
				RaptorCore.DownCore.Stop();
				for (int i = Items.Count - 1; i >= 0; i--)
					if (Items[i].Status == TableRowState.Waiting || Items[i].Status == TableRowState.Downloading)
						Items[i].Status = TableRowState.Stopped;

			}
			CallUpdateTable(null);
		}


		/// <summary>
		/// rows[0] is read only when nothing is downloading, and that row starts. Every other
		/// listed row that is not downloading becomes Waiting.
		/// </summary>
		public void Start(int[] rows)
		{
			lock (locker)
			{
				int downloading = IndexOfDownloading();
				if (downloading == -1)
				{
					Items[rows[0]].Status = TableRowState.Downloading;
					StartRow(rows[0]);
				}
				for (int i = 0; i < rows.Length; i++)
					if (Items[rows[i]].Status != TableRowState.Downloading)
						Items[rows[i]].Status = TableRowState.Waiting;
			}
			CallUpdateTable(null);
		}

		public void DeleteAll()
		{
			lock (locker)
			{
				RaptorCore.DownCore.Stop();
				Items.Clear();
			}
			this.ShowAllDownCompleted();
			CallUpdateTable(null);
		}

		/// <summary>
		/// rows is expected in ascending order; walking it backwards keeps the lower indices valid
		/// during removal.
		/// </summary>
		public void Delete(int[] rows)
		{
			lock (locker)
			{
				bool started = false;
				for (int i = rows.Length - 1; i >= 0; i--)
				{
					if (Items[rows[i]].Status == TableRowState.Downloading)
					{
						RaptorCore.DownCore.Stop();
						started = true;
					}
					Items.RemoveAt(rows[i]);
				}
				if (started)
				{
					if (!(TryStartNextWaiting()))
						this.ShowAllDownCompleted();
				}
			}
			CallUpdateTable(null);
		}

		public void OnDownloadCompleted(object sender, EventArgs e)
		{
			RaptorCore.Sounds.Completed();
			ChangeStatus(TableRowState.Completed);
		}

		public void OnDownloadError(object sender, EventArgs e)
		{
			RaptorCore.Sounds.Error();
			ChangeStatus(TableRowState.Error);
		}

		/// <summary>
		/// The link is checked first because the row may have been removed in the meantime.
		/// Percentage is a fraction, not a percent: 250 received of 1000 in 10 time units gives
		/// Speed 25, Percentage 0.25 and Remaining (1000/250 - 1) * 10 = 30.
		/// </summary>
		public void OnDownloadProgressChanged(object sender, DownProgressEventArgs e)
		{
			lock (locker)
			{
				if (Items.Contains(e.Link))
				{
					Items[e.Link].FileSize = e.FileSize;
					Items[e.Link].Received = e.Received;
					Items[e.Link].Elapsed = e.Time;
					double received = e.Received;
					double time = e.Time;
					double size = e.FileSize;
					Items[e.Link].Speed = received / time;
					Items[e.Link].Percentage = (float)(received / size);
					Items[e.Link].Remaining = Convert.ToInt64((size / received - 1) * time);
					CallUpdateTableRowText(Items.IndexOf(Items.GetTableRow(e.Link)));
				}
			}
		}

		/// <summary>
		/// Colors and font come from each row's status text. Rows whose URL is in selectedUrls are
		/// marked selected, so reordered rows stay highlighted.
		/// </summary>
		public void CallUpdateTable(string[] selectedUrls)
		{
			StringCollection urls = new StringCollection();
			if (UpdateTable != null)
			{
				if (Items.Count == 0)
				{
					UpdateTable(null, null);
					return;
				}
				TableItem[] items;
				lock (locker)
				{
					items = new TableItem[Items.Count];
					if (selectedUrls != null)
						urls.AddRange(selectedUrls);
					for (int i = 0; i < Items.Count; i++)
					{
						string[] row = Items[i].GetRow();
						String status = row[(int)TableColumns.Status];
						items[i] = new TableItem(row);
						items[i].BackColor = RaptorSettings.Table.GetRowBackColor(status);
						items[i].ForeColor = RaptorSettings.Table.GetRowForeColor(status);
						items[i].TextFont = RaptorSettings.Table.GetRowFont(status);
						if (selectedUrls != null)
							items[i].IsSelected = urls.Contains(row[(int)TableColumns.URL]);
					}
				}
				UpdateTableEventArgs e = new UpdateTableEventArgs(items);
				UpdateTable(this, e);
			}
		}

		/// <summary>
		/// Copies the row text under the lock and raises the event outside it.
		/// </summary>
		internal void CallUpdateTableRowText(int num)
		{
			if (UpdateTableRowText != null)
			{
				string[] row;
				lock (locker)
				{
					row = Items[num].GetRow();
				}
				TableItem item = new TableItem(row);
				UpdateTableRowEventArgs e = new UpdateTableRowEventArgs(item, num);
				UpdateTableRowText.Invoke(this, e);
			}
		}

		/// <summary>
		/// Links are trimmed, and any already in the list are skipped, which makes the result
		/// false; passing error true also forces false. With now, the first new row starts if
		/// nothing is downloading, and later rows see it and become Waiting. The list is saved and
		/// redrawn even when nothing was added.
		/// </summary>
		public bool AddDownloads(DownloadInfo[] newItems, bool now, bool error)
		{
			bool allAdded = !error;
			bool wasAdded = false;
			lock (locker)
			{
				bool downloading = false;
				foreach (DownloadInfo info in newItems)
				{
					info.Link = info.Link.Trim();
					if (Items.Contains(info.Link))
					{
						allAdded = false;
					}
					else
					{
						TableRow item = new TableRow();
						if (!downloading)
							downloading = IndexOfDownloading() != -1;
						item.Comment = info.Comment;
						item.FileName = info.FileName;
						item.Folder = info.Folder;
						item.Link = info.Link;
						item.FileSize = 0;
						item.Elapsed = 0;
						item.Percentage = 0;
						item.Received = 0;
						item.Remaining = 0;
						item.Speed = 0;
						item.Status = GetNewStatus(now, downloading);
						Items.Add(item);
						wasAdded = true;
						if (item.Status == TableRowState.Downloading)
							StartRow(Items.Count - 1);
					}
				}
			}
			SaveItems();
			CallUpdateTable(null);
			if (wasAdded)
				RaptorCore.Sounds.Add();
			return allAdded;
		}

	}
}
