// Stand-in for STSdb4 (namespace STSdb4.Database), written for this project from its callers
// Repository.cs and TaskQueue.cs. Only the members they use are here. Each table keeps one
// instance per key in memory, so callers see and change the stored objects in place; Commit
// writes every table of the engine to its file as XML, and FromFile reads them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace STSdb4.Database
{
    public static class STSdb
    {
        /// <summary>
        /// Opens the database file, creating it when it does not exist yet.
        /// </summary>
        public static IStorageEngine FromFile(string fileName)
        {
            return new StorageEngine(fileName);
        }
    }

    public interface IStorageEngine : IDisposable
    {
        ITable<TKey, TRecord> OpenXTable<TKey, TRecord>(string name);

        /// <summary>
        /// Writes all tables of this engine to the file together.
        /// </summary>
        void Commit();

        void Close();
    }

    /// <summary>
    /// Enumerates a snapshot of the rows in key order, so the table may change while it is walked.
    /// </summary>
    public interface ITable<TKey, TRecord> : IEnumerable<KeyValuePair<TKey, TRecord>>
    {
        /// <summary>
        /// Get throws KeyNotFoundException for an absent key; set inserts or replaces.
        /// </summary>
        TRecord this[TKey key] { get; set; }

        void Replace(TKey key, TRecord record);

        void InsertOrIgnore(TKey key, TRecord record);

        void Delete(TKey key);

        void Clear();

        bool Exists(TKey key);

        long Count();

        /// <summary>
        /// The row with the highest key; throws on an empty table.
        /// </summary>
        KeyValuePair<TKey, TRecord> LastRow { get; }
    }

    internal class StorageEngine : IStorageEngine
    {
        private readonly object _sync = new object();
        private readonly FileStream _stream;
        private readonly Dictionary<string, XElement> _stored = new Dictionary<string, XElement>();
        private readonly Dictionary<string, Func<XElement>> _savers = new Dictionary<string, Func<XElement>>();

        public StorageEngine(string fileName)
        {
            // The file stays open for writing; Commit rewrites it in place, which also works once
            // the caller has marked it Hidden|System.
            _stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            if (_stream.Length == 0)
            {
                return;
            }
            try
            {
                foreach (var table in XDocument.Load(_stream).Root.Elements("Table"))
                {
                    _stored[(string)table.Attribute("Name")] = table;
                }
            }
            catch (XmlException)
            {
                // A file in another format (one written by STSdb4 itself) is copied aside and
                // the database starts empty.
                _stream.Position = 0;
                using (var old = File.Create(fileName + ".old"))
                {
                    _stream.CopyTo(old);
                }
            }
        }

        public ITable<TKey, TRecord> OpenXTable<TKey, TRecord>(string name)
        {
            lock (_sync)
            {
                XElement stored;
                _stored.TryGetValue(name, out stored);
                var table = new XTable<TKey, TRecord>(_sync, name, stored);
                _savers[name] = table.Save;
                return table;
            }
        }

        public void Commit()
        {
            lock (_sync)
            {
                foreach (var saver in _savers)
                {
                    _stored[saver.Key] = saver.Value();
                }
                _stream.Position = 0;
                new XDocument(new XElement("Database", _stored.Values)).Save(_stream);
                _stream.SetLength(_stream.Position);
                _stream.Flush(true);
            }
        }

        public void Close()
        {
            _stream.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    internal class XTable<TKey, TRecord> : ITable<TKey, TRecord>
    {
        private static readonly XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey[]));
        private static readonly XmlSerializer RecordSerializer = new XmlSerializer(typeof(TRecord[]));

        private readonly object _sync;
        private readonly string _name;
        private readonly SortedDictionary<TKey, TRecord> _rows = new SortedDictionary<TKey, TRecord>();

        /// <summary>
        /// A stored table holds two arrays, the keys and the records in the same order.
        /// </summary>
        public XTable(object sync, string name, XElement stored)
        {
            _sync = sync;
            _name = name;
            if (stored != null)
            {
                var parts = stored.Elements().ToArray();
                var keys = (TKey[])Read(KeySerializer, parts[0]);
                var records = (TRecord[])Read(RecordSerializer, parts[1]);
                for (int i = 0; i < keys.Length; i++)
                {
                    _rows[keys[i]] = records[i];
                }
            }
        }

        public TRecord this[TKey key]
        {
            get { lock (_sync) { return _rows[key]; } }
            set { lock (_sync) { _rows[key] = value; } }
        }

        public void Replace(TKey key, TRecord record)
        {
            this[key] = record;
        }

        public void InsertOrIgnore(TKey key, TRecord record)
        {
            lock (_sync)
            {
                if (!_rows.ContainsKey(key))
                {
                    _rows[key] = record;
                }
            }
        }

        public void Delete(TKey key)
        {
            lock (_sync) { _rows.Remove(key); }
        }

        public void Clear()
        {
            lock (_sync) { _rows.Clear(); }
        }

        public bool Exists(TKey key)
        {
            lock (_sync) { return _rows.ContainsKey(key); }
        }

        public long Count()
        {
            lock (_sync) { return _rows.Count; }
        }

        public KeyValuePair<TKey, TRecord> LastRow
        {
            get { lock (_sync) { return _rows.Last(); } }
        }

        public IEnumerator<KeyValuePair<TKey, TRecord>> GetEnumerator()
        {
            List<KeyValuePair<TKey, TRecord>> snapshot;
            lock (_sync) { snapshot = _rows.ToList(); }
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Called by the engine's Commit, under its lock.
        /// </summary>
        internal XElement Save()
        {
            var table = new XElement("Table", new XAttribute("Name", _name));
            Write(KeySerializer, table, _rows.Keys.ToArray());
            Write(RecordSerializer, table, _rows.Values.ToArray());
            return table;
        }

        private static object Read(XmlSerializer serializer, XElement element)
        {
            using (var reader = element.CreateReader())
            {
                return serializer.Deserialize(reader);
            }
        }

        private static void Write(XmlSerializer serializer, XElement parent, object value)
        {
            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                serializer.Serialize(writer, value);
            }
            parent.Add(document.Root);
        }
    }
}
