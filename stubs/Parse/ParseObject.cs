// Stand-in for the Parse SDK (Parse.ParseObject): a keyed record; saving needs the server and fails as offline.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            object value = _values[key];
            if (value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public void Increment(string key)
        {
            long current = ContainsKey(key) ? Convert.ToInt64(_values[key]) : 0;
            _values[key] = current + 1;
        }

        /// <summary>
        /// This always fails as offline, whereas the Parse SDK would send the object to the server.
        /// </summary>
        public Task SaveAsync()
        {
            return ParseClient.Offline<bool>();
        }

        /// <summary>
        /// The class name is ignored here, unlike in the Parse SDK.
        /// </summary>
        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>();
        }
    }
}
