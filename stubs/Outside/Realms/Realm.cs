// Replacement for Realm (Realms): a small object store that keeps each configuration's objects in a JSON file,
// so values written survive a restart of the app. Values are kept as strings, as the app's models read them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Realms
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public class RealmConfiguration
    {
        public RealmConfiguration(string databasePath = null)
        {
            DatabasePath = databasePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "default.realm");
        }

        public string DatabasePath { get; }

        public ulong SchemaVersion { get; set; }
    }

    public class RealmObject : INotifyPropertyChanged
    {
        internal Dictionary<string, string> Row;
        internal Realm Owner;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsManaged => Row != null;

        protected string GetStringValue(string propertyName)
        {
            lock (Owner.Rows)
                return Row.TryGetValue(propertyName, out var value) ? value : null;
        }

        protected void SetStringValue(string propertyName, string value)
        {
            Owner.CheckInTransaction();
            lock (Owner.Rows)
                Row[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Realm
    {
        private static readonly Dictionary<string, Realm> Open = new Dictionary<string, Realm>();

        private readonly string path;
        internal readonly Dictionary<string, List<Dictionary<string, string>>> Rows;
        private int writing;

        private Realm(RealmConfiguration config)
        {
            path = config.DatabasePath;
            Rows = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, string>>>>(File.ReadAllText(path))
                : new Dictionary<string, List<Dictionary<string, string>>>();
        }

        public static Realm GetInstance(RealmConfiguration config)
        {
            lock (Open)
            {
                if (!Open.TryGetValue(config.DatabasePath, out var realm))
                    Open[config.DatabasePath] = realm = new Realm(config);
                return realm;
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject, new()
        {
            lock (Rows)
                return Table(typeof(T)).Select(row => new T { Row = row, Owner = this }).ToList().AsQueryable();
        }

        public T Add<T>(T obj) where T : RealmObject
        {
            CheckInTransaction();
            if (obj.IsManaged)
                return obj;
            var row = new Dictionary<string, string>();
            // Only string properties that can be both read and written are stored in this stub,
            // while Realm also stores the other persisted types.
            foreach (var p in obj.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite))
                row[p.Name] = (string)p.GetValue(obj);
            lock (Rows)
                Table(obj.GetType()).Add(row);
            obj.Row = row;
            obj.Owner = this;
            return obj;
        }

        public void Write(Action action)
        {
            writing++;
            try
            {
                action();
            }
            finally
            {
                writing--;
            }
            lock (Rows)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonConvert.SerializeObject(Rows));
            }
        }

        internal void CheckInTransaction()
        {
            if (writing == 0)
                throw new InvalidOperationException("Cannot modify managed objects outside of a write transaction.");
        }

        private List<Dictionary<string, string>> Table(Type type)
        {
            if (!Rows.TryGetValue(type.Name, out var table))
                Rows[type.Name] = table = new List<Dictionary<string, string>>();
            return table;
        }
    }
}

namespace Realms.Schema
{
    public static class RealmSchema
    {
        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
        }
    }
}
