// Stand-in for the Parse SDK's ParseQuery<T> (not Parse): queries answered from the folder store of ParseStore.cs.
// Queries are immutable: each constraint returns a new query. FindAsync fails (a faulted Task holding a
// ParseException) when the store folder does not exist, as a server that does not answer would.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<KeyValuePair<string, object>> equals;
        readonly List<string> orderKeys;
        readonly List<string> includes;

        public ParseQuery() : this(ParseObject.ClassNameOf(typeof(T))) { }

        public ParseQuery(string className)
        {
            this.className = className;
            equals = new List<KeyValuePair<string, object>>();
            orderKeys = new List<string>();
            includes = new List<string>();
        }

        ParseQuery(ParseQuery<T> source)
        {
            className = source.className;
            equals = new List<KeyValuePair<string, object>>(source.equals);
            orderKeys = new List<string>(source.orderKeys);
            includes = new List<string>(source.includes);
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var q = new ParseQuery<T>(this);
            q.equals.RemoveAll(e => e.Key == key);
            q.equals.Add(new KeyValuePair<string, object>(key, value));
            return q;
        }

        /// <summary>Sorts ascending by the key (replaces an earlier order).</summary>
        public ParseQuery<T> OrderBy(string key)
        {
            var q = new ParseQuery<T>(this);
            q.orderKeys.Clear();
            q.orderKeys.Add(key);
            return q;
        }

        /// <summary>Pointer fields named here come back as whole objects.</summary>
        public ParseQuery<T> Include(string key)
        {
            var q = new ParseQuery<T>(this);
            if (!q.includes.Contains(key)) q.includes.Add(key);
            return q;
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return Task.Run<IEnumerable<T>>(() =>
            {
                var result = new List<T>();
                foreach (var row in ParseStore.Find(className, equals, orderKeys, includes))
                    result.Add((T)ParseObject.FromRow(row, typeof(T), className));
                return result;
            });
        }
    }
}
