/*
 * Adapts an enumerator over string-to-JsonData pairs to the non-generic IDictionaryEnumerator
 * interface. Every member forwards to the wrapped enumerator, so order, position and Reset
 * behaviour are the wrapped enumerator's.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator
    {
        private IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;

        public object Current
        {
            get
            {
                return Entry;
            }
        }

        public DictionaryEntry Entry
        {
            get
            {
                KeyValuePair<string, JsonData> current = list_enumerator.Current;
                // Each read builds a new DictionaryEntry from the current pair, and Current
                // returns that entry boxed.
                return new DictionaryEntry(current.Key, current.Value);
            }
        }

        public object Key
        {
            get
            {
                // Key and Value read the wrapped Current directly, so before MoveNext or past the
                // end they return whatever it holds.
                return list_enumerator.Current.Key;
            }
        }

        public object Value
        {
            get
            {
                return list_enumerator.Current.Value;
            }
        }

        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }

        public bool MoveNext()
        {
            return list_enumerator.MoveNext();
        }

        public void Reset()
        {
            list_enumerator.Reset();
        }
    }
}
