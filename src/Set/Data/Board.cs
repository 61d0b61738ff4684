/*
 * Holds the grid of cards in play as a list of three-card rows, the player's current selection,
 * and per-type timing statistics for found sets. The constructor either restores everything
 * through GameSaver or deals four fresh rows from a new Deck. Almost every change to the grid is
 * followed by SaveCurrentBoard, so the saved copy tracks the live one. Cards are addressed either
 * by (row, column) or by a flat index, where index / 3 is the row and index % 3 the column.
 * Selections and found sets map each Card to a Size whose Width holds the row and Height the
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace Set.Data
{
    public class Board
    {
        private const int NUM_COLS = 3;
        private const int SET_SIZE = 3;
        /// <summary>
        /// Twelve cards, four rows of three; ExtraCardsMode compares the dealt count against this.
        /// </summary>
        private const int STD_NUM_CARDS = SET_SIZE * 4;
        /// <summary>
        /// Length of setTimes and setCounts, so every type index used in RegisterSet must lie in 0
        /// to 4.
        /// </summary>
        public const int SET_TYPES_LEN = 5;

        //Used to generate new cards.
        private Deck deck;

        //Actual representation of a board.
        public List<Card[]> CurrBoard { get; set; }

        //Player's "Current Selection"
        public Dictionary<Card, Size> Selected { get; set; }

        /// <summary>
        /// Per set type, the sum of seconds spent finding sets of that type; setCounts holds how
        /// many, and their ratio is the average reported by GetParamString.
        /// </summary>
        public int[] setTimes;
        /// <summary>
        /// Game clock value in seconds at the last registered set, used to turn the cumulative
        /// clock into the duration of a single set.
        /// </summary>
        private int setTimesTotal;
        public int[] setCounts;
        private string slowestSet = null;
        private string fastestSet = null;
        /// <summary>
        /// The fastest and slowest durations use -1 to mean that no set has been recorded yet.
        /// </summary>
        private int slowestTime;
        private int fastestTime;

        /// <summary>
        /// Stays true after a restore; InitNewBoard clears it, including when a restore falls back
        /// to a new game.
        /// </summary>
        public bool LoadedSaved = true;

        public Board(bool saved) 
        {
            this.setTimesTotal = 0;
            this.Selected = new Dictionary<Card, Size>();
            if (saved)
            {
               this.LoadSavedBoard();
            }
            else
            {
                this.InitNewBoard();
            }
        }

        private void InitNewBoard()
        {
            this.deck = new Deck();
            this.CurrBoard = new List<Card[]>();
            setTimes = new int[SET_TYPES_LEN];
            setCounts = new int[SET_TYPES_LEN];
            slowestTime = -1;
            fastestTime = -1;
            this.LoadBoard();
            this.LoadedSaved = false;
            this.SaveSetCounts(true);
        }

        /// <summary>
        /// Falls back to a fresh game when the saved board or either statistic array cannot be
        /// read.
        /// </summary>
        private void LoadSavedBoard()
        {
            this.deck = Deck.GetSavedDeck();
            this.CurrBoard = GameSaver.GetBoard(NUM_COLS);
            GameSaver.GetSetCounts(out this.setCounts, out this.setTimes);
            GameSaver.GetSpeedSet(out this.fastestSet, out this.slowestSet, out this.fastestTime, out this.slowestTime);

            // Each recorded duration is the gap between consecutive clock values, so their sum
            // equals the clock at the last set; this lets the next set be timed from where the
            // previous session stopped.
            if (this.setTimes != null)
            {
                for (int i = 0; i < this.setTimes.Length; i++)
                {
                    this.setTimesTotal += this.setTimes[i];
                }
            }

            if (this.CurrBoard == null || this.setCounts == null || this.setTimes == null)
            {
                this.InitNewBoard();
            }
        }

        public int CardsLeft()
        {
            return this.deck.CardsLeft();
        }

        public void ClearSelected()
        {
            this.Selected.Clear();
        }

        public bool IsSetAttempt()
        {
            return this.Selected.Count == SET_SIZE;
        }

        /// <summary>
        /// Flips the card at (i, j) in or out of the selection and returns true when it is now
        /// selected.
        /// </summary>
        public bool ToggleCard(int i, int j)
        {
            Card card = GetCard(i, j);
            if (this.Selected.ContainsKey(card))
            {
                this.Selected.Remove(card);
                return false;
            }
            else
            {
                this.Selected.Add(card, new Size(i, j));
                return true;
            }
        }

        public Card GetCard(int i, int j)
        {
            return CurrBoard[i][j];
        }

        public void SaveCurrentBoard()
        {
            GameSaver.SaveBoard(CurrBoard);
        }

        /// <summary>
        /// old is a flat index; its slot is cleared before the card is placed, so a card moved onto
        /// its own slot is not lost.
        /// </summary>
        public void MoveCard(Card card, int old, int newRow, int newCol)
        {
            this.CurrBoard[old / SET_SIZE][old % SET_SIZE] = null;
            this.CurrBoard[newRow][newCol] = card;
            this.SaveCurrentBoard();
        }

        /// <summary>
        /// Only allowed once every card in the last row has left the visual grid; otherwise it
        /// throws rather than drop a visible card.
        /// </summary>
        public void RemoveLastRow()
        {
            Card[] row = this.CurrBoard[CurrBoard.Count - 1];
            foreach (Card c in row)
            {
                if (c != null && c.IsOnGrid())
                {
                    throw new Exception("Removing card on grid!");
                }
            }
            this.CurrBoard.RemoveAt(this.CurrBoard.Count - 1);
            this.SaveCurrentBoard();
        }

        public bool ExtraCardsMode()
        {
            // True when more than four rows are dealt, e.g. 5 rows gives 15 > 12.
            return this.CurrBoard.Count * SET_SIZE > STD_NUM_CARDS;
        }

        public Card[] AddMoreCards()
        {
            // Returns null once the deck is empty, which Game treats as the signal that no more
            // rows can be added.
            if (this.deck.CardsLeft() <= 0)
            {
                return null;
            }
            Card[] arr = new Card[SET_SIZE];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = this.deck.DrawCard();
            }
            this.CurrBoard.Add(arr);
            this.SaveCurrentBoard();

            return arr;
        }

        public int Cols()
        {
            return NUM_COLS;
        }

        public int Rows()
        {
            return this.CurrBoard.Count;
        }

        public Card ReplaceCard(int row, int col)
        {
            // An empty deck leaves the slot null; rendering and set searching skip null slots.
            this.CurrBoard[row][col] = (deck.CardsLeft() > 0) ? deck.DrawCard() : null;
            return this.CurrBoard[row][col];
        }

        private void LoadBoard()
        {
            int numRows = 4;
            for (int i = 0; i < numRows; i++)
            {
                this.CurrBoard.Add(new Card[NUM_COLS]);
                for (int j = 0; j < SET_SIZE; j++)
                {
                    this.CurrBoard[i][j] = deck.DrawCard();
                }
            }
            this.SaveCurrentBoard();
        }

        /// <summary>
        /// Flat index lookup: index 7 is row 2, column 1.
        /// </summary>
        public Card GetCard(int i)
        {
            return this.CurrBoard[i/SET_SIZE][i%SET_SIZE];
        }

        /// <summary>
        /// Builds the card-to-(row, column) map for a flat-index triple, in the same form as
        /// Selected.
        /// </summary>
        private Dictionary<Card, Size> GetCardSet(int i, int j, int k)
        {
            //Size is row/col starting from 0
            Dictionary<Card, Size> set = new Dictionary<Card, Size>();
            int[] indexes = new int[] { i, j, k };
            foreach (int a in indexes)
            {
                set.Add(GetCard(a), 
                        new Size(a / SET_SIZE, a % SET_SIZE));
            }
            return set;
        }

        /// <summary>
        /// Builds the statistics part of the game-over query: the best and worst set strings, then
        /// per-type average seconds and counts as comma lists. With setTimes[0] = 30 and
        /// setCounts[0] = 3 the first average is 10; types with no sets report 0 instead of
        /// dividing by zero. Substring(1) drops the leading comma.
        /// </summary>
        public string GetParamString()
        {
            string x = "best=" + fastestSet + "&worst=" + slowestSet + "&";
            string counts = "";
            string times = "";
            for (int i = 0; i < this.setTimes.Length; i++) 
            {
                int toAdd = (setCounts[i] > 0) ? (int)(setTimes[i]/setCounts[i]) : 0;
                times += ("," + toAdd);
                counts += ("," + setCounts[i]);
            }
            times = times.Substring(1);
            counts = counts.Substring(1);
            return x + "times=" + times + "&counts=" + counts;
        }

        /// <summary>
        /// Sorts the caller's list in place with Card.CompareCards, so the same three cards always
        /// give the same comma-joined string.
        /// </summary>
        private string GetSetString(List<Card> cards)
        {
            string x = "";
            cards.Sort(Card.CompareCards);
            foreach (Card c in cards)
            {
                x += "," + c.GetString();
            }
            return x.Substring(1);
        }

        /// <summary>
        /// Times and counts are always written, but the fastest and slowest entries only on
        /// request, since RegisterSet saves those itself when they change.
        /// </summary>
        private void SaveSetCounts(bool fastestSlowestToo)
        {
            GameSaver.SaveSetCounts(this.setTimes, true);
            GameSaver.SaveSetCounts(this.setCounts, false);
            if (fastestSlowestToo)
            {
                GameSaver.SaveSpeedSet(true, this.fastestSet, this.fastestTime);
                GameSaver.SaveSpeedSet(false, this.slowestSet, this.slowestTime);
            }
        }

        /// <summary>
        /// Hint-assisted sets are recorded under type 0 instead of their computed difference type.
        /// </summary>
        public void RegisterSet(List<Card> cards, int totalSecs, bool isHint)
        {
            int type = 0;
            if (!isHint)
            {
                type = Card.GetDifferences(cards[0], cards[1], cards[2]);
            }

            // totalSecs is the cumulative game clock, so the set's duration is the gap since the
            // previous set: a clock of 95 after a previous 80 gives 15 seconds.
            int setTime = totalSecs - this.setTimesTotal;
            this.setTimes[type] += setTime;
            this.setCounts[type]++;
            SaveSetCounts(false);

            this.setTimesTotal = totalSecs;

            // The first set of a game becomes both the fastest and the slowest, because both times
            // start at -1.
            if (fastestTime < 0 || setTime < fastestTime)
            {
                fastestTime = setTime;
                fastestSet = GetSetString(cards);
                GameSaver.SaveSpeedSet(true, fastestSet, fastestTime);
            }
            if (slowestTime < 0 || setTime > slowestTime)
            {
                slowestTime = setTime;
                slowestSet = GetSetString(cards);
                GameSaver.SaveSpeedSet(false, slowestSet, slowestTime);
                
            }
        }

        //On failure, returns null.
        public Dictionary<Card, Size> GetSet()
        {
            // Tries every triple of flat indices i < j < k, skipping empty slots, and returns the
            // first one Card.IsSet accepts; twelve cards give at most 220 triples.
            int numCards = this.CurrBoard.Count * SET_SIZE;
            for (int i = 0; i < numCards; i++)
            {
                if (GetCard(i) == null)
                {
                    continue;
                }
                for (int j = i + 1; j < numCards; j++)
                {
                    if (GetCard(j) == null)
                    {
                        continue;
                    }
                    for (int k = j + 1; k < numCards; k++)
                    {
                        if (GetCard(k) == null)
                        {
                            continue;
                        }
                        if (Card.IsSet(GetCard(i), GetCard(j), GetCard(k)))
                        {
                            return GetCardSet(i, j, k);
                        }
                    }
                }
            }
            return null;
        }

    }
}
