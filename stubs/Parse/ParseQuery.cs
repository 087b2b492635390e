// Stand-in for the Parse SDK (Parse.ParseQuery<T>): builds a query; running it needs the server and fails as offline.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return this;
        }

        public ParseQuery<T> WhereExists(string key)
        {
            return this;
        }

        public ParseQuery<T> Limit(int count)
        {
            return this;
        }

        public ParseQuery<T> Skip(int count)
        {
            return this;
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return this;
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return ParseClient.Offline<IEnumerable<T>>();
        }
    }
}
