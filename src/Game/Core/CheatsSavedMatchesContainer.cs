/*
 * Stores cheat-saved fake matches as serialized strings in one PlayerPrefs entry, joined by a
 * separator marker. The list is loaded on construction and kept in MatchContents, and every change
 * is written back immediately. The index-based accessors return null when the index is out of
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core {
    public class CheatsSavedMatchesContainer {
        private const string Key = "CheatSavedMatches";
        private const string Separator = "[MatchSavedInfo:]";

        public List<string> MatchContents { get; private set; }

        public CheatsSavedMatchesContainer() {
            MatchContents = Load();
        }
        
        public void TryAdd(Mock.FakeMatchInfo info) {
            if (info == null) {
                Debug.LogWarning("Null match passed");
                return;
            }

            string json;
            try {
                // If serialization throws, the error is logged and nothing is added or saved.
                json = Mock.FakeMatchInfo.Serialize(info);
            }
            catch (Exception e) {
                Debug.LogError($"Error saving match {e}");
                return;
            }
            
            MatchContents.Add(json);
            Save(MatchContents);
        }

        public Mock.FakeMatchInfo Get(int index) {
            if (index.InListRange(MatchContents)) {
                var content = MatchContents[index];
                return Mock.FakeMatchInfo.Deserialize(content);
            }
            return null;
        }

        public string Export(int index) {
            return index.InListRange(MatchContents) ? MatchContents[index] : null;
        }

        public void Remove(int index) {
            // Reloads from PlayerPrefs before removing, so the index is counted against the stored
            // order.
            MatchContents = Load();
            if (index.InListRange(MatchContents)) {
                MatchContents.RemoveAt(index);
                Debug.Log($"Removed match at index {index}");
                Save(MatchContents);
            }
        }

        public List<Mock.FakeMatchInfo> ParseAll() {
            var output = new List<Mock.FakeMatchInfo>();
            foreach (var match in MatchContents) {
                var info = Mock.FakeMatchInfo.Deserialize(match);
                output.Add(info);
            }
            return output;
        }

        private List<string> Load() {
            try {
                var prefs = PlayerPrefs.GetString(Key, string.Empty);
                // Example: a stored value of A, the separator, then B gives the list A, B. Empty
                // segments are dropped, so an empty stored value yields an empty list.
                var split = prefs.Split(new[] {Separator}, StringSplitOptions.RemoveEmptyEntries);
                return split.Select(item => item.Replace(Separator, string.Empty)).ToList();
            }
            catch (Exception e) {
                // Any failure also yields an empty list instead of throwing.
                Debug.Log($"Error parsing: {e}");
            }

            return new List<string>();
        }

        private void Save(List<string> list) {
            try {
                var serialized = list.Join(Separator);
                PlayerPrefs.SetString(Key, serialized);
                PlayerPrefs.Save();
            }
            catch (Exception e) {
                Debug.Log($"Error saving list {e}");
            }
        }
    }
}
