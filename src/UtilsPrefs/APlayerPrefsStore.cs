/*
 * A PlayerPrefs string slot with a lazily filled cache. Subclasses supply Parse and Encode. The
 * Value getter reads and parses the stored string once, and the setter only updates the cache.
 * Nothing is written to PlayerPrefs until Save is called.
 */
using UnityEngine;

namespace UtilsPrefs {
    public abstract class APlayerPrefsStore<TType> {
        public string Key { get; set; }

        protected TType _cached;
        /// <summary>
        /// Set by the setter and never cleared, so every Save after a set writes again.
        /// </summary>
        private bool _dirty;
        private bool _inited = false;

        public APlayerPrefsStore(string key) {
            Key = key;
        }

        public abstract TType Parse(string stored);

        public abstract string Encode(TType value);

        public TType Value {
            get {
                if (_inited) {
                    return _cached;
                }

                _inited = true;
                // A missing key reads as an empty string, so Parse must accept empty input.
                _cached = Parse(PlayerPrefs.GetString(Key, string.Empty));

                return _cached;
            }
            set {
                _dirty = true;
                _cached = value;
            }
        }

        public void Save() {
            // A store that was never assigned writes nothing, and the existing PlayerPrefs entry
            // is kept.
            if (_dirty) {
                PlayerPrefs.SetString(Key, Encode(_cached));
            }
        }
    }
}
