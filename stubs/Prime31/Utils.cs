// Stand-in for the Prime31 plug-in utilities (Prime31.Utils): logObject writes the object to the log.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            var text = new StringBuilder();
            Append(text, obj);
            Debug.Log(text.ToString());
        }

        private static void Append(StringBuilder text, object obj)
        {
            if (obj is IDictionary dictionary)
            {
                text.Append('{');
                string separator = "";
                foreach (DictionaryEntry entry in dictionary)
                {
                    text.Append(separator).Append(entry.Key).Append(": ");
                    Append(text, entry.Value);
                    separator = ", ";
                }
                text.Append('}');
            }
            else if (obj is IEnumerable list && !(obj is string))
            {
                text.Append('[');
                string separator = "";
                foreach (object item in list)
                {
                    text.Append(separator);
                    Append(text, item);
                    separator = ", ";
                }
                text.Append(']');
            }
            else
            {
                text.Append(obj == null ? "null" : obj.ToString());
            }
        }
    }
}
