// Stand-in for the TelraTia framework's dictionary extensions: value checks on parameter dictionaries.
using System.Collections.Generic;

namespace TelraTia.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>True when the dictionary holds <paramref name="key"/> with the value <paramref name="value"/>.</summary>
        public static bool ValueEquals(this Dictionary<string, object> dictionary, string key, string value)
        {
            object stored;
            return dictionary != null && dictionary.TryGetValue(key, out stored) && stored != null && stored.ToString() == value;
        }
    }
}
