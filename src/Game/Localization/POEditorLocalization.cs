/*
 * Parses gettext PO text, as exported by POEditor, line by line into a LocalizationTable. A msgid
 * line starts a key, a msgstr line starts its value, and quoted continuation lines extend
 * whichever of the two is open. An entry is stored when the next msgid arrives, when a non-quoted
 * line follows a value, or at the end of the data. Entries with an empty id are dropped, only the
 * first value for a key is kept, and \n and \" escapes are unescaped in keys and values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZENRIVAN.Common.Localization;

namespace Game.Localization
{
    public class POEditorLocalization
    {
        private const string FieldMessageId = "msgid \"";
        private const string FieldMessageString = "msgstr \"";

        public static LocalizationTable ParseLocalization(string data)
        {
            var localization = new LocalizationTable();
            string currentKey = null;
            string currentValue = null;

            string line;
            using (var reader = new StringReader(data))
            {
                while((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(FieldMessageId))
                    {
                        // A new msgid flushes the previous entry if it had a value, including an
                        // empty msgstr "".
                        if (string.IsNullOrEmpty(currentKey) == false && currentValue != null)
                        {
                            AddLocalizationString(localization, currentKey, currentValue);
                        }

                        currentValue = null;
                        // Strips the prefix and the closing quote: `msgid "menu_play"` gives
                        // `menu_play`. The line is expected to end with a quote.
                        currentKey = line.Substring(FieldMessageId.Length, line.Length - FieldMessageId.Length - 1);
                    }
                    else if (currentKey != null)
                    {
                        // `"more text"` is appended without its quotes: to the value once msgstr
                        // has been seen, otherwise to the key.
                        if (line.StartsWith("\""))
                        {
                            if (currentValue != null)
                            {
                                currentValue += line.Substring(1, line.Length - 2);
                            }
                            else
                            {
                                currentKey += line.Substring(1, line.Length - 2);
                            }
                        }
                        else if (currentKey.Length == 0)
                        {
                            // Some lines in POEditor language file contains empty id and message with format information.
                            currentValue = null;
                            currentKey = null;
                        }
                        else
                        {
                            // `msgstr "Play"` gives Play. Before a msgstr line, other non-quoted
                            // lines such as comments are ignored.
                            if (line.StartsWith(FieldMessageString))
                            {
                                currentValue = line.Substring(FieldMessageString.Length,
                                    line.Length - FieldMessageString.Length - 1);
                            }
                            else if (currentValue != null)
                            {
                                // After a value has started, any non-quoted line, for example a
                                // blank line or a # comment, ends the entry.
                                AddLocalizationString(localization, currentKey, currentValue);

                                currentValue = null;
                                currentKey = null;
                            }
                        }
                    }
                }
                
                // Stores the last entry when the data does not end with a blank line.
                if (string.IsNullOrEmpty(currentKey) == false && currentValue != null)
                {
                    AddLocalizationString(localization, currentKey, currentValue);
                }
            }

            return localization;
        }

        /// <summary>
        /// Keys are unescaped before the duplicate check, so two ids that differ only in escaping
        /// count as one key, and the first one wins.
        /// </summary>
        private static void AddLocalizationString(Dictionary<string, string> localization, string key, string value)
        {
            var correctedKey = CorrectLocalizationString(key);
            if (localization.ContainsKey(correctedKey))
            {
                return;
            }

            localization.Add(correctedKey, CorrectLocalizationString(value));
        }

        private static string CorrectLocalizationString(string localizationString)
        {
            // Only these two escapes are converted: `Say \"hi\"\nnow` becomes Say "hi", a line
            // break, then now.
            localizationString = localizationString.Replace("\\n", "\n");
            localizationString = localizationString.Replace("\\\"", "\"");
            return localizationString;
        }
    }
}
