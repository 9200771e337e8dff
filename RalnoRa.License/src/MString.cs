/*
 * Maps language codes to strings and raises CollectionChanged when entries are set, added, removed
 * or cleared. Reads through the indexer or ToString never throw for a missing language; they
 * return an empty string. GetSaveString writes the entries out as JSON. Load reads either that
 * JSON or a plain string, which it stores under the default language. Load replaces the whole
 * dictionary without raising any event, so listeners are not told about it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RalnoRa.License
{
    public class MString : IDictionary<string, string>, INotifyCollectionChanged
    {
        private Dictionary<string, string> _languageDictionaryStrings;
        /// <summary>
        /// Stays "PT" when the parameterless constructor is used; the other constructor overwrites
        /// it even though the field is readonly, which is allowed inside a constructor.
        /// </summary>
        private readonly string _defaultLang = "PT";

        public MString(string defaultLang)
        {
            _languageDictionaryStrings = new Dictionary<string, string>();
            _defaultLang = defaultLang;
        }

        public MString()
        {
            _languageDictionaryStrings = new Dictionary<string, string>();
        }

        public string this[string lang]
        {
            get
            {
                // A language with no entry returns "" rather than throwing. A null key still
                // throws from ContainsKey.
                if (_languageDictionaryStrings.ContainsKey(lang))
                {
                    return _languageDictionaryStrings[lang];
                }
                else
                    return "";
            }

            set
            {
                // An existing key raises Replace with the new and old values; a new key raises Add
                // with only the new value.
                if (_languageDictionaryStrings.ContainsKey(lang))
                {
                    string oldValue = _languageDictionaryStrings[lang];
                    _languageDictionaryStrings[lang] = value;
                    RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldValue));
                }
                else
                {
                    _languageDictionaryStrings.Add(lang, value);
                    RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
                }
            }
        }

        public int Count => _languageDictionaryStrings.Count;

        public bool IsReadOnly => ((IDictionary<string, string>)_languageDictionaryStrings).IsReadOnly;

        public ICollection<string> Keys => _languageDictionaryStrings.Keys;

        public ICollection<string> Values => _languageDictionaryStrings.Values;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(KeyValuePair<string, string> item)
        {
            // Dictionary.Add throws on a duplicate key before the event line runs, so a failed add
            // raises no event.
            _languageDictionaryStrings.Add(item.Key, item.Value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item.Value));
        }

        public void Add(string key, string value)
        {
            _languageDictionaryStrings.Add(key, value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }

        public void Clear()
        {
            _languageDictionaryStrings.Clear();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            // Only the key is checked. For example, Contains(("EN", "x")) is true when EN holds
            // any text.
            return _languageDictionaryStrings.ContainsKey(item.Key);
        }

        public bool ContainsKey(string key)
        {
            return _languageDictionaryStrings.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            ((IDictionary<string, string>)_languageDictionaryStrings).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _languageDictionaryStrings.GetEnumerator();
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            // The Remove event is raised whether or not the key existed. Callers that need to know
            // can check the returned bool.
            var result = _languageDictionaryStrings.Remove(item.Key);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item.Value));
            return result;
        }

        public bool Remove(string key)
        {
            var result = _languageDictionaryStrings.Remove(key);
            // This overload puts the key into the event arguments, while the pair overload above
            // puts the value there.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, key));
            return result;
        }

        public override string ToString()
        {
            if (_languageDictionaryStrings.ContainsKey(_defaultLang))
            {
                return _languageDictionaryStrings[_defaultLang];
            }
            return "";
        }

        public bool TryGetValue(string key, out string value)
        {
            return _languageDictionaryStrings.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _languageDictionaryStrings.GetEnumerator();
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
        }

        public string GetSaveString()
        {
            // Json.NET writes any IDictionary<string,string> implementation as a JSON object of
            // its entries, so the output has the form {"PT":"...","EN":"..."}. Load can read it
            // back.
            return JsonConvert.SerializeObject(this);
        }

        public void Load(string serializedObject)
        {
            // Text starting with "{" is parsed as JSON; anything else is stored whole under the
            // default language. For example, Load("Olá") with default PT gives one entry PT →
            // "Olá". A null argument throws.
            if (serializedObject.StartsWith("{"))
                _languageDictionaryStrings = (Dictionary<string, string>)JsonConvert.DeserializeObject<IDictionary<string, string>>(serializedObject);
            else
                _languageDictionaryStrings = new Dictionary<string, string> { { _defaultLang, serializedObject } };
        }
        public MString Clone()
        {
            // The clone is shallow: it shares the same dictionary, so edits through either object
            // show in both until Load gives one of them a new dictionary. The CollectionChanged
            // subscribers are copied too.
            return (MString)this.MemberwiseClone();
        }
    }
}
