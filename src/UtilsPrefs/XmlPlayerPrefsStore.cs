/*
 * Stores a value of TType in PlayerPrefs as text. Parse deserializes XML with an XmlSerializer
 * built for TType, and Encode writes through AbstractResource.Serialize. Empty text parses to
 * default(TType), and null or default values encode to an empty string, so the two round-trip.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BattleMechs.Client;
using UnityEngine;

namespace UtilsPrefs {
    public class XmlPlayerPrefsStore<TType> : APlayerPrefsStore<TType> {
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof (TType));

        public XmlPlayerPrefsStore(string key) : base(key) {
        }

        public override TType Parse(string stored) {
            if (string.IsNullOrEmpty(stored)) {
                return default(TType);
            }

            using (var reader = new StringReader(stored)) {
                using (var xmlReader = XmlReader.Create(reader)) {
                    // CanDeserialize checks that the reader's root element matches what the
                    // serializer expects. On a mismatch an error naming the type and key is
                    // logged, and default is returned.
                    if (_serializer.CanDeserialize(xmlReader)) {
                        return (TType) _serializer.Deserialize(xmlReader);
                    }
                    Debug.LogErrorFormat("[XmlPlayerPrefsStore] Can't deserialize T={0}, url: {1}", typeof (TType).FullName, Key);
                }
            }

            return default(TType);
        }

        public override string Encode(TType value) {
            // The null check covers reference types. Equals(default) covers value types such as 0
            // or false, which are stored as an empty string as well.
            if (value == null || value.Equals(default(TType))) {
                return string.Empty;
            }
  
            return AbstractResource.Serialize(value);
        }
    }
}
