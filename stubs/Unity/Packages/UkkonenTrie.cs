// Stand-in for the Gma.DataStructures.StringSearch package (UkkonenTrie): the same answers from a
// plain list search instead of a suffix tree.
using System.Collections.Generic;

namespace Gma.DataStructures.StringSearch
{
    public class UkkonenTrie<T>
    {
        readonly List<KeyValuePair<string, T>> entries = new List<KeyValuePair<string, T>>();

        public void Add(string key, T value)
        {
            entries.Add(new KeyValuePair<string, T>(key, value));
        }

        /// <summary>
        /// Every value whose key contains the query, each once, in the order they were added.
        /// </summary>
        public IEnumerable<T> Retrieve(string query)
        {
            var found = new List<T>();
            foreach (var entry in entries)
            {
                if (entry.Key.Contains(query) && !found.Contains(entry.Value))
                    found.Add(entry.Value);
            }
            return found;
        }
    }
}
