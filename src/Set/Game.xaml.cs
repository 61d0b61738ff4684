/*
 * Runs one game screen. Arriving on the page builds a Board, either new or restored, draws its
 * cards into ListGrid and starts a one-second clock. Taps toggle the selection, and the third
 * selected card triggers a check: cards are replaced or compacted on success, and a dimmed overlay
 * shows for three seconds on failure. After each change NoticeBoardChange deals rows until a set
 * exists, or ends the game and navigates to the game-over page with the statistics. Timer
 * callbacks reach controls through Dispatcher, and a locked static instance lets outside code stop
 * the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shapes;

using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Set.Data;

namespace Set
{
    public partial class Game : PhoneApplicationPage
    {
        /// <summary>
        /// Card cell size in pixels, set by RenderAllCards and reused when single cards are redrawn
        /// and when the grid height is computed.
        /// </summary>
        private int height;
        private int width;
        private Board board;

        private const int ERROR_TIME = 3000;
        private const int ERROR_H = 60;
        private const int ERROR_W = 80;
        /// <summary>
        /// Number of hint timer ticks before the flash stops, alternating on and off every 600 ms.
        /// </summary>
        private const int MAX_HINT_COUNT = 6;
        private const int HINT_TIME = 600;

        //Data
        int _hintsCount;
        /// <summary>
        /// Clock timer; it is null whenever no game clock runs, which the static helpers read as no
        /// active game.
        /// </summary>
        private System.Threading.Timer _timer;
        /// <summary>
        /// Seconds carried over from a saved game, added to the time measured since _startTime.
        /// </summary>
        int _additionalSecs;
        /// <summary>
        /// Set lazily by the first GetSecs call after Init.
        /// </summary>
        private DateTime? _startTime = null;

        //Errors:
        private Rectangle _giant;
        private Rectangle _error;
        private Grid _errorGrid;
        private Grid _cardGrid;

        private System.Threading.Timer _errorTimer;
        private System.Threading.Timer _hintTimer;
        private int _hintTimerCount;
        /// <summary>
        /// The set most recently found by GiveHint; CardTapped compares the player's choice against
        /// it.
        /// </summary>
        private Dictionary<Card, Size> _hintSet;

        /// <summary>
        /// Accent colour from the app resources, read once for the class.
        /// </summary>
        private static Color SELECTED_COLOR = (Color)App.Current.Resources["PhoneAccentColor"];

        public Game()
        {
            InitializeComponent();
            lock (InstanceLock)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// The most recently constructed page and its navigation service, shared with code that has
        /// no page reference.
        /// </summary>
        private static Game Instance = null;
        private static NavigationService Service = null;
        private const string InstanceLock = "lock";

        /// <summary>
        /// Stops the clock and any hint flash of the latest page, but only while its clock timer
        /// exists.
        /// </summary>
        public static void KillMeHarder()
        {
            lock (InstanceLock)
            {
                if (Instance == null || Instance._timer == null)
                {
                    return;
                }

                Instance.KillTimer();
                Instance.KillHint();
            }
        }

        /// <summary>
        /// Returns the navigation service only while a game clock is running, otherwise null.
        /// </summary>
        public static NavigationService ShouldKillMe()
        {
            lock (InstanceLock)
            {
                return (Instance == null || Instance._timer == null) ? null : Service;
            }
        }

        private void Init(bool newGame)
        {
            // Board takes the opposite flag: true means restore the saved game.
            this.board = new Board(!newGame);

            // LoadedSaved is false both for a new game and for a restore that fell back to one, so
            // hints and time reset in both cases.
            if (board.LoadedSaved)
            {
                _hintsCount = GameSaver.GetHintCount();
                _additionalSecs = GameSaver.GetTimeAddition();
            }
            else
            {
                _hintsCount = 0;
                 _additionalSecs = 0;
                board.SaveCurrentBoard();
            }

            // The clock counts from the first tick of this session, on top of _additionalSecs.
            _startTime = null;

            this.RenderAllCards();
            // With no previous selection this only makes sure a set is on the board, dealing extra
            // rows or ending the game if needed.
            this.NoticeBoardChange(null);

            this.UpdateInfo();
            this.StartTime();
        }

        private void AddAd()
        {
            AdControl adControl = UiStuff.GetAd();
            Grid.SetRow(adControl, 2);
            this.LayoutRoot.Children.Add(adControl);
        }

        private void KillAd()
        {
            // Removes the first AdControl found; AddAd adds one on each arrival and this runs on
            // each departure, which keeps a single ad.
            AdControl ad = null;
            foreach (UIElement element in this.LayoutRoot.Children)
            {
                if (element.GetType() == typeof(AdControl))
                {
                    ad = element as AdControl;
                    break;
                }
            }

            if (ad != null)
            {
                this.LayoutRoot.Children.Remove(ad);
            }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // A fresh navigation carrying the remove-back parameter drops the page that launched
            // it, so Back skips that page.
            if (e.NavigationMode == NavigationMode.New)
            {
                if (this.NavigationService.CanGoBack && this.NavigationContext.QueryString.ContainsKey(SetConstants.RemoveBack))
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }

            string newString = null;
            // Only a fresh navigation with the new-game parameter starts a new game; returning by
            // Back restores the saved one.
            bool newGame = e.NavigationMode == NavigationMode.New && this.NavigationContext.QueryString.TryGetValue(SetConstants.NewParam, out newString);
            this.Init(newGame && newString != null);
            this.AddAd();

            lock (InstanceLock)
            {
                Service = this.NavigationService;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            this.KillAd();
            this.KillTimer();
        }

        private void StartTime()
        {
            // Ticks every second after a 10 ms delay; the callback runs on a thread-pool thread,
            // not the UI thread.
            _timer = new System.Threading.Timer(TimeHandler, this, 10, 1000);
        }

        /// <summary>
        /// Also saves the total on each call, so a later resume continues from it: 40 carried
        /// seconds plus 25 since the start gives and saves 65.
        /// </summary>
        private int GetSecs()
        {
            DateTime now = DateTime.Now;
            if (_startTime == null)
            {
                _startTime = now;
            }
            DateTime start = _startTime.Value;
            long diffSecs = (now.Ticks - start.Ticks) / 10000 / 1000; // divide by 10^^4 to get milliseconds, and 10^^3 to get seconds
            int seconds = (int)diffSecs + _additionalSecs;

            GameSaver.SaveTimeAddition(seconds);

            return seconds;
        }

        private void TimeHandler(object state)
        {
            int curr = GetSecs();
            // The display holds three digits, so the clock stops at 999.
            if (curr >= 999)
            {
                curr = 999;
                this.KillTimer();
            }
            string prepend = curr.ToString();
            // Left-pads to three characters, e.g. 7 becomes "  7".
            while (prepend.Length < 3)
            {
                prepend = " " + prepend;
            }
            this.Time.Dispatcher.BeginInvoke(() => this.Time.Text = prepend);
        }

        private void UpdateInfo()
        {
            Hints.Text = String.Format("Hints: {0}", _hintsCount);
            CardsLeft.Text = String.Format("Cards Left: {0}", board.CardsLeft());
        }

        private void RenderAllCards()
        {
            this.ListGrid.Children.Clear();
            this.ListGrid.ColumnDefinitions.Clear();
            this.ListGrid.RowDefinitions.Clear();
            for (int i = 0; i < board.Cols(); i++)
            {
                this.ListGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            double totalWidth = Application.Current.Host.Content.ActualWidth;
            // One extra column's width is left spare: a 480-pixel-wide screen gives 120-pixel
            // cards that are 84 pixels tall.
            width = (int)(totalWidth / (board.Cols() + 1));
            height = (int)(width*.7);
            for (int i = 0; i < board.Rows(); i++)
            {
                this.ListGrid.RowDefinitions.Add(new RowDefinition());
                for (int j = 0; j < board.Cols(); j++)
                {
                    this.RenderCard(i, j);
                }
            }
            this.SetGridHeight();

            this.ListGrid.VerticalAlignment = VerticalAlignment.Top;     
            this.ListGrid.Margin = new Thickness(12.0, 12.0, 12.0, 12.0);
            this.ListGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        private void SetGridHeight()
        {
            int numRows = board.Rows();
            // Adds one row's height beyond the cards, e.g. four rows give 5 × 84 = 420 pixels.
            this.ListGrid.Height = height * (numRows + 1);
        }

        private void RenderCard(int row, int col)
        {
            Card card = board.GetCard(row, col);
            // Empty slots, which appear once the deck runs out, are not drawn.
            if (card == null)
            {
                return;
            }

            card.AddToGrid(ListGrid, width, height, row, col, CardTapped, true);
        }

        public void CardTapped(object sender, GestureEventArgs e)
        {
            // The tapped element's grid cell is its board position.
            int row = Grid.GetRow(sender as FrameworkElement);
            int col = Grid.GetColumn(sender as FrameworkElement);

            bool result = board.ToggleCard(row, col);
            Card card = board.GetCard(row,col);
            // A result of true paints the card in the accent colour; false restores it.
            card.ChangeColor(SELECTED_COLOR, result);

            if (board.IsSetAttempt())
            {
                // Any running hint flash stops before the attempt is judged.
                this.KillHint();

                List<Card> checkList = new List<Card>(board.Selected.Keys);
                bool success = Card.IsSet(checkList[0], checkList[1], checkList[2]);
                // Stays true only when every chosen card belongs to the last hinted set;
                // RegisterSet then files the set as hint-assisted.
                bool usedHint = true;
                foreach (Card b in checkList)
                {
                    if (success) 
                    {
                        Size size = board.Selected[b];
                        int i = (int)size.Width;
                        int j = (int)size.Height;
                        // Removes the card and, unless extra rows are out, draws a replacement
                        // into its slot.
                        this.ReplaceCard(i, j, b);
                    }
                    else
                    {
                        b.ChangeColor(SELECTED_COLOR, false);
                    }
                    usedHint = usedHint && _hintSet != null && _hintSet.ContainsKey(b);
                }

                if (!success)
                {
                    this.ShowBadSetError(board.Selected);
                }
                else
                {
                    // GetSecs gives the cumulative clock, which RegisterSet turns into this set's
                    // duration.
                    board.RegisterSet(checkList, GetSecs(), usedHint);
                    
                    //This saves, IF needed. Otherwise it doesn't.
                    bool ended = this.NoticeBoardChange(board.Selected);
                    if (ended) //The game is over
                    {
                        // Navigation to the game-over page has already started, so nothing else is
                        // updated.
                        return;
                    }

                    board.SaveCurrentBoard();
                }

                // Cleared after both outcomes so the next tap starts a new selection; by now the
                // error overlay has already drawn the cards.
                board.ClearSelected();

                if (success)
                {
                    this.UpdateInfo();
                }
            }
        }

        /// <summary>
        /// Builds the overlay once: a translucent full-screen backdrop, a 300 by 300 box, and a
        /// grid with the message in its first row and a card row in its second. ShowBadSetError
        /// reuses these.
        /// </summary>
        private void InitBadSetError()
        {
            var content = Application.Current.Host.Content;
            this._giant = new Rectangle()
            {
                Width = content.ActualWidth,
                Height = content.ActualHeight,
                Opacity = 0.7,
                Fill = new SolidColorBrush(Colors.Black),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            Grid.SetRow(_giant, 1);

            int h = 300;
            int w = 300;
            this._error = new Rectangle()
            {
                Height = h,
                Width = w,
                Fill = new SolidColorBrush(Colors.Black),
                Opacity = 0.9,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 50, 0, 0),
            };
            Grid.SetRow(_error, 1);

            this._errorGrid = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0,80,0,0),
                Width = w,
                Height = h * .5,
            };

            Grid.SetRow(_errorGrid, 1);
            TextBlock notice = new TextBlock()
            {
                Text = "Invalid set!",
                Foreground = new SolidColorBrush(Colors.White),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontFamily = new FontFamily("Segoe WP Semibold"),
                FontSize = 24,
            };
            this._errorGrid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(notice, 0);
            this._errorGrid.Children.Add(notice);

            this._errorGrid.RowDefinitions.Add(new RowDefinition());

            this._cardGrid = new Grid();
            this._cardGrid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(this._cardGrid, 1);

            this._errorGrid.Children.Add(this._cardGrid);
        }

        /// <summary>
        /// Runs on a timer thread, so both UI changes go through the Dispatcher. Disposing the
        /// timer on its first tick means the overlay is removed once.
        /// </summary>
        private void EndBadSetError(object state)
        {
            HintButton.Dispatcher.BeginInvoke(() => this.HintButton.IsEnabled = true);
            LayoutRoot.Dispatcher.BeginInvoke(() =>
            {
                this.LayoutRoot.Children.Remove(this._giant);
                this.LayoutRoot.Children.Remove(this._errorGrid);
                this.LayoutRoot.Children.Remove(this._error);
            });
            _errorTimer.Dispose();
        }

        private void ShowBadSetError(Dictionary<Card,Size> cards)
        {
            if (this._giant == null)
            {
                this.InitBadSetError();
            }

            int i = 0;
            // The card row is rebuilt for each error, with one column per selected card, drawn
            // small and without a tap handler.
            this._cardGrid.ColumnDefinitions.Clear();
            this._cardGrid.Children.Clear();
            foreach (Card b in cards.Keys) 
            {
                this._cardGrid.ColumnDefinitions.Add(new ColumnDefinition());
                b.AddToGrid(this._cardGrid, ERROR_W, ERROR_H, 0, i++, null, false);
            }

            LayoutRoot.Children.Add(this._giant);
            LayoutRoot.Children.Add(this._error);
            LayoutRoot.Children.Add(this._errorGrid);

            // Hints are blocked while the overlay is up and are re-enabled in EndBadSetError.
            this.HintButton.IsEnabled = false;

            _errorTimer = new System.Threading.Timer(this.EndBadSetError, this._errorGrid, ERROR_TIME, ERROR_TIME);
        }

        private void ReplaceCard(int i, int j, Card card)
        {
            card.RemoveFromGrid(ListGrid);
            if (!board.ExtraCardsMode())
            {
                board.ReplaceCard(i, j);
                this.RenderCard(i, j);
            }
        }

        /// <summary>
        /// Returns true when the game has ended and navigation to the game-over page has started.
        /// </summary>
        private bool NoticeBoardChange(Dictionary<Card,Size> selected)
        {
            //Process previous.
            if (selected != null && board.ExtraCardsMode())
            {
                // After a set in extra-row mode, the last row is folded into the vacated slots.
                // The three last-row positions are walked from the right, and any card still on
                // the grid moves to the next vacated slot outside the last row. For example, with
                // five rows and a set at (0,1), (4,2) and (2,0): position 14 was taken, 13 moves
                // to (0,1), and 12 skips (4,2) and moves to (2,0).
                List<Size> indexes = new List<Size>(selected.Values);
                int n = 0;

                //for every column.
                int numCards = board.Rows() * board.Cols();
                for (int i = 0; i < board.Cols(); i++)
                {
                    int position = numCards - i - 1;
                    Card card = board.GetCard(position);
                    if (!card.IsOnGrid())
                    {
                        continue;
                    }
                    while (indexes[n].Width == board.Rows() - 1) //if it's the last row, AND was just removed
                    {
                        n++;
                    }
                    int row = (int)indexes[n].Width;
                    int col = (int)indexes[n].Height;
                    card.RemoveFromGrid(ListGrid);
                    board.MoveCard(card, position, row, col);
                    this.RenderCard(row, col);
                    n++;
                }
                // The board and the view both lose their last row, so their row counts stay in
                // step.
                board.RemoveLastRow();
                this.ListGrid.RowDefinitions.RemoveAt(this.ListGrid.RowDefinitions.Count - 1);
                this.SetGridHeight();
            }

            //Now process all new ones, in case None of them are a set.
            while (true) //will return when it finds a set
            {
                // Each pass adds a row of three only when no set exists; an empty deck with still
                // no set ends the game.
                Dictionary<Card, Size> otherSet = board.GetSet();
                if (otherSet != null)
                {
                    return false;
                }

                Card[] c = board.AddMoreCards();
                if (c == null)
                {
                    break;
                }
                this.ListGrid.RowDefinitions.Add(new RowDefinition());
                this.SetGridHeight();

                int row = board.Rows() - 1;
                for (int i = 0; i < c.Length; i++)
                {
                    this.RenderCard(row, i);                    
                }
            }

            // Game over: the clock stops, the saved game is dropped, and the final time and
            // statistics are recorded before navigating.
            KillTimer();
            GameSaver.ClearSavedGame();
            GameSaver.MarkPlayed();
            int time = GetSecs();
            SetHistory.AddSet(time, board.setCounts, board.setTimes);
            
            // The query starts with the total seconds, followed by the board's best, worst, times
            // and counts fields.
            string x = String.Concat("time=", time);
            x += "&" + board.GetParamString();

            string uri = SetConstants.GameOverPage + x;
            this.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            return true;
        }

        private void KillTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                // Nulling the field marks that no clock runs, which KillMeHarder and ShouldKillMe
                // check.
                _timer = null;
            }
        }

        private void GiveHint(object sender, GestureEventArgs e)
        {
            this._hintSet = board.GetSet();
            // With no set on the board, no hint is given and none is counted.
            if (this._hintSet == null)
            {
                return;
            }

            this.KillHint();

            _hintTimerCount = 0;
            // The first tick fires immediately, then every 600 ms.
            _hintTimer = new System.Threading.Timer(ContinueHint, HintButton, 0, HINT_TIME);

            this._hintsCount++;
            this.UpdateInfo();
            GameSaver.SaveHintCount(this._hintsCount);
        }

        private Color GetOffColor(Card card)
        {
            // Selected cards return to the accent colour, so a flash does not erase the selection.
            if (!board.Selected.ContainsKey(card))
            {
                return Card.CARD_COLOR;
            }
            else 
            {
                return SELECTED_COLOR;
            }
        }

        private void ContinueHint(object sender)
        {
            int count = 0;
            // Even ticks light the hinted cards in the accent colour, and odd ticks return them to
            // their own colour.
            foreach (Card c in this._hintSet.Keys)
            {
                count++;
                c.ChangeColor((this._hintTimerCount % 2 == 0) ? SELECTED_COLOR : this.GetOffColor(c), true);
                //If you want to hint 3 cards, this can just be removed, or 2 changed to 3;
                if (count == 2)
                {
                    break;
                }
            }
            
            this._hintTimerCount++;
            // On the sixth tick, about three seconds after the first, the flash stops and KillHint
            // restores the colours.
            if (this._hintTimerCount == Game.MAX_HINT_COUNT)
            {
                this.KillHint();
            }
        }

        private void KillHint()
        {
            // A null timer means no flash is running, so nothing is recoloured.
            if (this._hintTimer != null)
            {
                _hintTimer.Dispose();
                _hintTimer = null;
                // A card stopped while lit gets its own colour back.
                foreach (Card c in this._hintSet.Keys)
                    c.ChangeColor(this.GetOffColor(c), true);
            }
        }
    }
}
