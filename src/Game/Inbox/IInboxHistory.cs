/*
 * Inbox history contract: its records, the last message timestamp, and loading and saving from
 * files. It also applies new records to get a diff, clears the history and removes outdated
 * records.
 */
using System;
using System.Collections.Generic;

namespace Game.Inbox
{
	public interface IInboxHistory
	{
		List<IInboxRecord> Records { get; }
		Nullable<long> LastMsgTimestamp { get; }
		void AssignFileName(string fileName);
		bool Load(string fileName);
		bool Save(string fileName);
		bool Load();
		bool Save();
		Diff Apply(List<IInboxRecord> records);
		void Clear();
		void ClearAndSave();
		bool RemoveOutdatedRecords(long timestamp);
	}
}
