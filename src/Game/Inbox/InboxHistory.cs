/*
 * Keeps the local inbox history for one record format: an ordered list of records and the creation
 * time of the last applied notification, saved to disk as JSON. InboxHistoryFactory chooses the
 * live record class T and its file form R by inbox version. Incoming batches go through Apply,
 * which folds each notification into the list and returns a Diff of added, modified and removed
 * records for listeners. Load replaces the in-memory state from a file and Save writes it back.
 * The overloads without a parameter use the name given to AssignFileName, so that must be called
 * first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;

namespace Game.Inbox
{
    public class InboxHistory<T, R> : IInboxHistory
        where T : InboxRecord<R>
        where R : InboxFileRecord
    {

        #region Fileds
        /// <summary>
        /// Kept in insertion order; Apply never adds a second record with an Id already present.
        /// </summary>
        private List<IInboxRecord> _records = new List<IInboxRecord>();
        private long? _lastMsgTimestamp;
        private string _defaultFileName;
        #endregion

        #region Properties
        /// <summary>
        /// Returns a new list on each call, so callers can't change the history's own list, though
        /// the record objects inside are shared.
        /// </summary>
        public List<IInboxRecord> Records { get { return new List<IInboxRecord>(_records); } }
        
        /// <summary>
        /// Creation time of the last record passed to Apply, or null after Clear or if never set.
        /// </summary>
        public long? LastMsgTimestamp { get { return _lastMsgTimestamp; } }
        #endregion

        #region Public Methods
        public void AssignFileName(string fileName)
        {
            _defaultFileName = fileName;
        }

        /// <summary>
        /// Returns false on any exception, such as a missing file or bad JSON. The current state is
        /// then unchanged, because the fields are only assigned after every record has been
        /// rebuilt.
        /// </summary>
        public bool Load(string fileName)
        {
            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    JsonReaderSettings jsonSettings = new JsonReaderSettings();
                    JsonReader jsonReader = new JsonReader(reader, jsonSettings);

                    Cache cache = jsonReader.Deserialize<Cache>();
                    reader.Close();

                    List<IInboxRecord> records = new List<IInboxRecord>();
                    // Each stored file record is turned back into a live record of type T through
                    // CreateInboxRecord.
                    cache.Records.ForEach(r => records.Add(CreateInboxRecord(r)));
                    _records = records;
                    _lastMsgTimestamp = cache.LastMsgTimeStamp;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes every record through ToFileRecord and returns false on any exception, such as an
        /// I/O error or a record whose file form isn't R.
        /// </summary>
        public bool Save(string fileName)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(fileName))
                {
                    Cache cache = new Cache()
                    {
                        Records = _records.ConvertAll<R>(r => (R)r.ToFileRecord()),
                        LastMsgTimeStamp = _lastMsgTimestamp
                    };

                    JsonWriterSettings jsonSettings = new JsonWriterSettings();
                    JsonWriter jsonWriter = new JsonWriter(writer, jsonSettings);
                    jsonWriter.Write(cache);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public bool Load()
        {
            return Load(_defaultFileName);
        }

        public bool Save()
        {
            return Save(_defaultFileName);
        }

        public Diff Apply(List<IInboxRecord> records)
        {
            Diff diff = new Diff();
            // Records are applied in list order against one shared Diff, so later notifications in
            // the batch see the effects of earlier ones.
            records.ForEach(r => Apply(r, diff));
            return diff;
        }

        public void Clear()
        {
            _records.Clear();
            _lastMsgTimestamp = null;
        }

        public void ClearAndSave()
        {
            Clear();
            // Save's result is discarded, so a failed write goes unreported.
            Save();
        }

        public bool RemoveOutdatedRecords(long timestamp)
        {
            // Drops every record whose AvailableTo is earlier than timestamp. Records without
            // AvailableTo never expire, and a record whose AvailableTo equals timestamp stays;
            // returns true if at least one was removed.
            int removed = _records.RemoveAll(r => r.AvailableTo != null && timestamp > (long)r.AvailableTo);
            return removed != 0;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// On-disk shape used by both the JSON reader and writer; its field names become the JSON
        /// keys.
        /// </summary>
        private class Cache
        {
            public List<R> Records;
            public long? LastMsgTimeStamp;
        }

        /// <summary>
        /// Control notifications (read, removed, reload, reset) act on existing state and are not
        /// stored, while every other type is added as a message. In every case the timestamp comes
        /// from this record, so after a batch it holds the CreatedAt of the last record in list
        /// order, not necessarily the largest.
        /// </summary>
        private void Apply(IInboxRecord record, Diff diff)
        {
            switch (record.Type)
            {
                case InboxNotificationType.Readed:
                    List<string> readedIds = new List<string>(record.GetNotification<Inbox.Notifications.Readed>().MessagesIds);
                    readedIds.ForEach(id => MarkRecordAsRead(id, diff));
                    break;
                case InboxNotificationType.Removed:
                    List<string> removedIds = new List<string>(record.GetNotification<Inbox.Notifications.Removed>().MessagesIds);
                    removedIds.ForEach(id => RemoveRecord(id, diff));
                    break;
                case InboxNotificationType.ReloadLightInfo:
                    Player.LoadLightInfo();
                    break;
                case InboxNotificationType.ClientReset:
                    break;
                default:
                    AddRecord(record, diff);
                    break;
            }

            _lastMsgTimestamp = record.CreatedAt;
        }

        private void AddRecord(IInboxRecord record, Diff diff)
        {
            string id = record.Id;
            // A duplicate Id is ignored and does not appear in the diff.
            if (_records.Find(r => r.Id == id) != null)
                return;

            _records.Add(record);
            diff.Records.Add(record, Diff.RecordStatus.Added);
        }

        private void MarkRecordAsRead(string id, Diff diff)
        {
            IInboxRecord record = _records.Find(r => r.Id == id);
            if (record == null)
                return;
            
            record.MarkAsRead();
            // A record already in the diff keeps its status, so one added and then read in the
            // same batch stays Added.
            if (!diff.Records.ContainsKey(record))
                diff.Records.Add(record, Diff.RecordStatus.Modified);
        }

        private void RemoveRecord(string id, Diff diff)
        {
            IInboxRecord record = _records.Find(r => r.Id == id);
            if (record == null)
                return;
            
            _records.Remove(record);

            // Example: if record X was added earlier in this batch and is now removed, its entry
            // is dropped and listeners see nothing for X. Otherwise any Modified status is
            // replaced by Removed.
            bool isAdded = diff.Records.ContainsKey(record) && diff.Records[record] == Diff.RecordStatus.Added;
            if (isAdded)
                diff.Records.Remove(record);
            else
                diff.Records[record] = Diff.RecordStatus.Removed;
        }
        #endregion

        private static IInboxRecord CreateInboxRecord(R inboxFileRecord)
        {
            // Needs T to have a public constructor taking R, as InboxRecordV1 and InboxRecordV2
            // have.
            return (IInboxRecord)Activator.CreateInstance(typeof(T), inboxFileRecord);
        }
    }

    public static class InboxHistoryFactory
    {
        /// <summary>
        /// Throws ArgumentOutOfRangeException for any version other than V1 and V2.
        /// </summary>
        public static IInboxHistory CreateHistory(InboxVersion version)
        {
            switch (version)
            {
                case InboxVersion.V1:
                    return new InboxHistory<InboxRecordV1, InboxFileRecordV1>();
                case InboxVersion.V2:
                    return new InboxHistory<InboxRecordV2, InboxFileRecordV2>();
                default:
                    throw new ArgumentOutOfRangeException("version");
            }
        }
    }
}
