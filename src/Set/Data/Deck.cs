/*
 * Persists game state as string values in the application's isolated storage settings and keeps a
 * shuffled deck whose undealt cards are saved after every draw. GameSaver encodes values as text
 * and queues them in a shared changes dictionary. A timer, started by the first queued write,
 * copies changed entries into the settings once a second and saves them. Reads go to the settings
 * directly, so a value queued less than a tick ago is not yet visible. ClearSavedGame removes the
 * game's keys from both the queue and the settings under the lock that Save takes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;

namespace Set.Data
{
    public class GameSaver
    {
        /// <summary>
        /// Pending writes keyed by setting name, guarded by locking the dictionary itself; only the
        /// latest value per key survives until the next tick.
        /// </summary>
        private static Dictionary<string, string> changes =
            new Dictionary<string, string>();

        /// <summary>
        /// Delay and period of the save timer, in milliseconds.
        /// </summary>
        private const int SAVE_FREQ = 1000;

        /// <summary>
        /// Stays set after a failed save, so the next tick saves again.
        /// </summary>
        private static bool needsSave = false;

        /// <summary>
        /// Runs on a thread-pool thread from the timer. A queued key is written only if it differs
        /// from the stored string, and a stored value that isn't a string reads as null, so it gets
        /// replaced.
        /// </summary>
        private static void Save(object state)
        {
            System.IO.IsolatedStorage.IsolatedStorageSettings settings =
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
            lock (changes)
            {
                foreach (string k in changes.Keys)
                {
                    string val = null;
                    if (settings.Contains(k))
                        val = settings[k] as string;
                    if (val != changes[k])
                    {
                        settings[k] = changes[k];
                        needsSave = true;
                    }   
                }
                if (needsSave) {
                    try
                    {
                        // If this throws, the early return also skips changes.Clear, so the queued
                        // values are kept for the next tick.
                        settings.Save();
                    }
                    catch (System.IO.IsolatedStorage.IsolatedStorageException)
                    {
                        // In case the user is storing it somewhere else.
                        // Should not actually generate an exception.
                        return;
                    }
                    needsSave = false;
                }
                // Reached when nothing needed saving or the save succeeded.
                changes.Clear();
            }
        }

        /// <summary>
        /// Kept in a static field so the running timer stays referenced.
        /// </summary>
        private static System.Threading.Timer timer = null;
        private static void StartTimer()
        {
            // First tick after one second, then every second; Save receives no state object.
            timer = new System.Threading.Timer(Save, null, SAVE_FREQ, SAVE_FREQ);
        }

        /// <summary>
        /// Starts the save timer on first use; the value reaches the settings on the next tick.
        /// </summary>
        protected static void AddToSave(string key, string value)
        {
            if (timer == null)
                StartTimer();
            lock (changes)
            {
                changes[key] = value;
            }
        }

        /// <summary>
        /// Reads straight from the settings under the changes lock; a missing key or a non-string
        /// value gives null.
        /// </summary>
        protected static string Retrieve(string key)
        {
            lock (changes)
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings settings =
                    System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
                if (!settings.Contains(key))
                    return null;
                return settings[key] as string;
            }
        }

        /// <summary>
        /// Falls back to defaultValue when the key is missing or its text isn't an integer, such as
        /// "abc".
        /// </summary>
        protected static int RetrieveInt(string key, int defaultValue)
        {
            int val;
            string o = Retrieve(key);
            if (o != null && Int32.TryParse(o, out val))
            {
                return val;
            }
            return defaultValue;
        }

        /// <summary>
        /// Any stored value counts, not only "true".
        /// </summary>
        public static bool PlayedBefore()
        {
            return Retrieve(SetConstants.PlayedKey) != null;
        }

        public static void MarkPlayed()
        {
            AddToSave(SetConstants.PlayedKey, "true");
        }

        protected static long RetrieveLong(string key, long defaultValue)
        {
            long val;
            string o = Retrieve(key);
            if (o != null && Int64.TryParse(o, out val))
            {
                return val;
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes the board row by row as one string with no separators. A card takes its four
        /// digits and an empty slot takes "NULL", also four characters, so every slot has the same
        /// width. Row length isn't stored, so GetBoard must be given it; two rows of three slots
        /// give 24 characters.
        /// </summary>
        public static void SaveBoard(List<Card[]> cards)
        {
            string result = "";
            foreach (Card[] cs in cards)
            {
                foreach (Card c in cs)
                {
                    if (c == null)
                        result += "NULL";
                    else
                        result += c.GetString();
                }
            }
            AddToSave(SetConstants.BoardKey, result);
        }

        /// <summary>
        /// Cuts the text into rows of cols slots, four characters each. A slot starting with 'N' is
        /// empty; otherwise the Card constructor reads the next four digits. The text must hold
        /// whole rows of that width for Substring to stay in range.
        /// </summary>
        public static List<Card[]> GetBoard(int cols)
        {
            string result = Retrieve(SetConstants.BoardKey);
            if (result == null)
                return null;

            List<Card[]> rows = new List<Card[]>();

            while (result.Length > 0)
            {
                Card[] row = new Card[cols];
                for (int i = 0; i < cols; i++)
                {
                    row[i] = result[0] == 'N' ? null : new Card(result);
                    result = result.Substring(4);
                }
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Parses a list such as "3,0,5"; a malformed entry makes Int32.Parse throw instead of
        /// falling back as RetrieveInt does.
        /// </summary>
        protected static int[] LoadArr(string key)
        {
            string s = Retrieve(key);
            if (s == null) return null;

            string[] counts = s.Split(',');
            int[] setCounts = new int[counts.Length];
            for (int i = 0; i < counts.Length; i++)
            {
                setCounts[i] = Int32.Parse(counts[i]);
            }
            return setCounts;
        }

        protected static long[] LoadLongArr(string key)
        {
            string s = Retrieve(key);
            if (s == null) return null;

            string[] counts = s.Split(',');
            long[] setCounts = new long[counts.Length];
            for (int i = 0; i < counts.Length; i++)
            {
                setCounts[i] = Int64.Parse(counts[i]);
            }
            return setCounts;
        }

        /// <summary>
        /// isFast picks the pair of keys, so the fastest and slowest records are kept apart.
        /// </summary>
        public static void SaveSpeedSet(bool isFast, string set, int time)
        {
            AddToSave(isFast ? SetConstants.FastestSetKey : SetConstants.SlowestSetKey, set);
            AddToSave(isFast ? SetConstants.FastestSetTimeKey : SetConstants.SlowestSetTimeKey, time.ToString());
        }

        /// <summary>
        /// Missing strings come back null and missing times as 0.
        /// </summary>
        public static void GetSpeedSet(out string fastest, 
            out string slowest, out int fastTime, out int slowTime)
        {
            fastest = Retrieve(SetConstants.FastestSetKey);
            slowest = Retrieve(SetConstants.SlowestSetKey);
            fastTime = RetrieveInt(SetConstants.FastestSetTimeKey, 0);
            slowTime = RetrieveInt(SetConstants.SlowestSetTimeKey, 0);
        }

        public static void GetSetCounts(out int[] setCounts, out int[] setTimes)
        {
            setCounts = LoadArr(SetConstants.SetCountKey);
            setTimes = LoadArr(SetConstants.SetTimesKey);
        }

        /// <summary>
        /// Puts a comma before every element and then drops the first character, so {3, 5} becomes
        /// ",3,5" and then "3,5". An empty array leaves an empty string, where Substring(1) throws.
        /// </summary>
        protected static void SaveArr(string key, int[] val)
        {
            string s = "";
            for (int i = 0; i < val.Length; i++)
                s += "," + val[i].ToString();
            AddToSave(key, s.Substring(1));
        }

        protected static void SaveArr(string key, long[] val)
        {
            string s = "";
            for (int i = 0; i < val.Length; i++)
                s += "," + val[i].ToString();
            AddToSave(key, s.Substring(1));
        }

        public static void SaveSetCounts(int[] setInfo, bool isTimes)
        {
            string key = isTimes ? SetConstants.SetTimesKey : SetConstants.SetCountKey;
            SaveArr(key, setInfo);
        }

        /// <summary>
        /// SetTimeKey and TimeKey hold separate second counts, read back by GetLastTimeAddition and
        /// GetTimeAddition respectively.
        /// </summary>
        public static void SaveSetTimeAddition(int secs)
        {
            AddToSave(SetConstants.SetTimeKey, secs.ToString());
        }

        public static void SaveTimeAddition(int secs)
        {
            AddToSave(SetConstants.TimeKey, secs.ToString());
        }

        public static int GetTimeAddition()
        {
            return RetrieveInt(SetConstants.TimeKey, 0);
        }

        public static int GetLastTimeAddition()
        {
            return RetrieveInt(SetConstants.SetTimeKey, 0);
        }

        public static void SaveHintCount(int hints)
        {
            AddToSave(SetConstants.HintKey, hints.ToString());
        }

        public static int GetHintCount()
        {
            return RetrieveInt(SetConstants.HintKey, 0);
        }

        public static void StartGame()
        {
            AddToSave(SetConstants.SavedSessionKey, "true");
        }

        /// <summary>
        /// Only the key's presence matters, not its value.
        /// </summary>
        public static bool HasSavedGame()
        {
            return Retrieve(SetConstants.SavedSessionKey) != null;
        }

        public static string GetDeckString()
        {
            return Retrieve(SetConstants.DeckKey);
        }

        /// <summary>
        /// Deck.DrawCard calls this after every draw, so the stored text tracks the undealt cards.
        /// </summary>
        public static void SaveDeckString(string deck)
        {
            AddToSave(SetConstants.DeckKey, deck);
        }

        /// <summary>
        /// Listing BoardKey twice is harmless, because the second time Contains is already
        /// false.
        /// </summary>
        private static string[] SET_KEYS = {
                                               SetConstants.HintKey, SetConstants.TimeKey, SetConstants.SavedSessionKey, 
                                               SetConstants.DeckKey, SetConstants.BoardKey, SetConstants.BoardKey,
                                               SetConstants.SetCountKey, SetConstants.SetTimesKey, SetConstants.SlowestSetKey, 
                                               SetConstants.FastestSetKey, SetConstants.SlowestSetTimeKey, SetConstants.FastestSetTimeKey
                                           };

        /// <summary>
        /// Removes the game's keys, stored or still waiting in changes, so a finished game can't
        /// come back on the next tick.
        /// </summary>
        public static void ClearSavedGame()
        {
            // Even if we aren't resuming, we shouldn't clear unsaved values of other
            // keys we've got in changes.
            System.IO.IsolatedStorage.IsolatedStorageSettings settings =
                    System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
            // Settings are saved only when at least one key was actually present.
            bool removed = false;
            // One lock over it all, so the timer's Save can't write the settings in between.
            lock (changes)
            {
                // Keys outside SET_KEYS, such as PlayedKey, stay in both the queue and the
                // settings.
                foreach (string key in SET_KEYS)
                {
                    // Dropping the queued value first stops the next tick from writing the key
                    // back.
                    changes.Remove(key);
                    if (settings.Contains(key))
                    {
                        settings.Remove(key);
                        removed = true;
                    }
                }
                if (removed)
                    settings.Save();
            }
        }
    }

    /// <summary>
    /// Holds the cards in draw order with CurrentIndex at the next card; DeckString always encodes
    /// Cards[CurrentIndex..] in four-character blocks.
    /// </summary>
    public class Deck
    {
        private const uint SEED = 268339506;
        /// <summary>
        /// Seeded from the low 32 bits of the current file time plus a constant, so the seed shifts
        /// with the clock; every Deck shares this generator.
        /// </summary>
        private static Random randGen = new Random(
            (int)DateTime.Now.ToFileTime() + (int)SEED);

        /// <summary>
        /// Characters per card in DeckString, matching the four digits of Card.GetString.
        /// </summary>
        public const int CARD_SIZE = 4;

        private Card[] Cards;
        private int CurrentIndex;

        private string DeckString;

        public Deck()
        {
            // Generates a new, uniformly randomly shuffled deck.
            List<Card> cs = new List<Card>();
            // Four nested loops over three-entry tables add each of the 3^4 = 81 combinations
            // once.
            for (int c = 0; c < Card.PColors.Length; c++)
            {
                for (int f = 0; f < Card.PFills.Length; f++)
                {
                    for (int n = 0; n < Card.PNumbers.Length; n++)
                    {
                        for (int s = 0; s < Card.PShapes.Length; s++)
                        {
                            cs.Add(new Card(c, f, n, s));
                        }
                    }
                }
            }
            Cards = new Card[cs.Count];
            CurrentIndex = 0;
            DeckString = "";
            int i = 0;
            // Takes a uniformly random remaining card on each pass, so every order is equally
            // likely, and appends its text in the same order.
            while (cs.Count > 0)
            {
                int j = randGen.Next(cs.Count);
                Cards[i++] = cs[j];
                DeckString += cs[j].GetString();
                cs.RemoveAt(j);
            }
        }

        /// <summary>
        /// Skips ahead so exactly fromEnd cards remain and rebuilds DeckString from them: with 81
        /// cards and fromEnd 12, the next draw is Cards[69]. The new text isn't queued for saving
        /// until the next DrawCard.
        /// </summary>
        public void Advance(int fromEnd)
        {
            CurrentIndex = Cards.Length - fromEnd;
            DeckString = "";
            for (int i = CurrentIndex; i < Cards.Length; i++)
            {
                DeckString += Cards[i].GetString();
            }
        }

        /// <summary>
        /// Each Card reads the first four characters of the remaining tail. The length must be a
        /// multiple of CARD_SIZE, or the last Card reads past the end.
        /// </summary>
        public Deck(string deck)
        {
            // Deterministically load an old deck order.
            Cards = new Card[deck.Length / CARD_SIZE];
            int i = 0;
            int j = 0;
            while (i < deck.Length)
            {
                Cards[j] = new Card(deck.Substring(i));
                i += CARD_SIZE;
                j++;
            }
            // A restored deck starts at its first card, because the saved text holds only undealt
            // cards.
            CurrentIndex = 0;
            DeckString = deck;
        }

        /// <summary>
        /// Falls back to a freshly shuffled deck when no deck text was saved.
        /// </summary>
        public static Deck GetSavedDeck()
        {
            string d = GameSaver.GetDeckString();
            if (d == null)
                return new Deck();
            return new Deck(d);
        }

        /// <summary>
        /// Returns null once the deck is empty. Otherwise it drops the first block of DeckString,
        /// which is the card being drawn, and queues the rest, so a restored game resumes after
        /// this card.
        /// </summary>
        public Card DrawCard()
        {
            if (CurrentIndex >= Cards.Length)
                return null;
            DeckString = DeckString.Substring(CARD_SIZE);
            GameSaver.SaveDeckString(DeckString);
            return Cards[CurrentIndex++];
        }

        public int CardsLeft()
        {
            return Cards.Length - CurrentIndex;
        }
    }
}
