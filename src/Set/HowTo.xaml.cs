/*
 * Builds the how-to-play page. Fixed example card groups are drawn once, when the page is
 * constructed, into AttributeGrid and SetHowToGrid. A practice section in SetTryGrid is rebuilt on
 * every navigation to the page and on each Refresh tap. It shows four random card groups, half
 * generated with the wrong-set flag, each followed by a prompt row with yes/no image buttons.
 * Buttons are keyed by a row-based name into two dictionaries holding the message to show and the
 * grid to replace, so both dictionaries must be emptied before each rebuild.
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
using Microsoft.Phone.Controls;
using Set.Data;
using System.Windows.Media.Imaging;

namespace Set {
    public partial class HowTo : PhoneApplicationPage {

        #region Constant Fields

        /// <summary>
        /// Message given to whichever of the yes/no buttons is the right answer for its card group.
        /// </summary>
        private const string GOOD = "Correct!";

        #endregion

        #region Stateless Fields

        /// <summary>
        /// Static, so all instances of the page share one generator, seeded from the current file
        /// time truncated to int.
        /// </summary>
        private static Random random = new Random((int)DateTime.Now.ToFileTime());

        #endregion

        #region Static Fields
        
        /// <summary>
        /// Read once, when the class is first used; GetImageButton compares it to white to pick the
        /// light or dark icon folder.
        /// </summary>
        private static Color back = (Color)Application.Current.Resources["PhoneBackgroundColor"];

        /// <summary>
        /// {0} is the theme folder ("light" or "dark") and {1} is the icon name ("check" or
        /// "cancel").
        /// </summary>
        private static string btnImg = "/images/{0}/appbar.{1}.rest.png";

        #endregion

        #region Fields

        /// <summary>
        /// Button name to the prompt grid of its row; a row's yes and no buttons map to the same
        /// grid.
        /// </summary>
        private Dictionary<string, Grid> buttonGrids;
        /// <summary>
        /// Button name to the text shown when that button is tapped.
        /// </summary>
        private Dictionary<string, string> messages;

        #endregion

        #region Private Variables

        /// <summary>
        /// Each inner array is three card codes for the Card constructor; the entry at index i is
        /// drawn at grid row attrRows[i], so the two arrays must stay aligned.
        /// </summary>
        private string[][] attributes
            = { new string[] { "0002", "0012", "0022" },
                new string[] { "0002", "1012", "2022" },
                new string[] { "0002", "1011", "2020" },
                new string[] { "0002", "1111", "2220" } };
        private int[] attrRows = { 2, 4, 6, 8 };

        /// <summary>
        /// Same layout as attributes: the entry at index i is drawn at row setRows[i] of
        /// SetHowToGrid.
        /// </summary>
        private string[][] sets
            = { new string[] { "0012", "1111", "2210" },
                new string[] { "0212", "1111", "2000" } };
        private int[] setRows = { 2, 5 };

        #endregion

        #region Constructors

        /// <summary>
        /// Only the fixed examples are drawn here; the practice section waits for OnNavigatedTo.
        /// </summary>
        public HowTo() {
            InitializeComponent();
            Init();
        }

        private void Init() {
            InitAttributeHelp();
            InitSetHelp();
        }

        private void InitThoseWithState() {
            buttonGrids = new Dictionary<string, Grid>();
            messages = new Dictionary<string, string>();

            ClearTryIt();
            InitTryIt();
        }

        #endregion

        #region Click Handlers

        /// <summary>
        /// Every arrival on the page, including a return, gets fresh dictionaries and a new random
        /// practice section.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            InitThoseWithState();
        }

        /// <summary>
        /// Keeps the first child placed in row 0 (the header) and removes everything else. The
        /// dictionaries are cleared because button names repeat on each rebuild, and Dictionary.Add
        /// would throw on a duplicate name.
        /// </summary>
        private void ClearTryIt() {
            UIElement toKeep = null;
            for (int i = 0; i < SetTryGrid.Children.Count; i++) {
                if (Grid.GetRow(SetTryGrid.Children[i] as FrameworkElement) == 0) {
                    toKeep = SetTryGrid.Children[i];
                    break;
                }
            }

            // clear everything
            SetTryGrid.Children.Clear();

            // set back the header
            if (toKeep != null) {
                Grid.SetRow(toKeep as FrameworkElement, 0);
                SetTryGrid.Children.Add(toKeep);
            }

            if (messages != null) {
                messages.Clear();
            }
            if (buttonGrids != null) {
                buttonGrids.Clear();
            }
        }

        /// <summary>
        /// Picks num / 2 distinct indexes from 0..num-1 without replacement. For example, num 4
        /// gives two of 0..3, num 5 also gives two, and num 0 gives an empty dictionary. Only key
        /// presence matters; the bool values are never read.
        /// </summary>
        private Dictionary<int, bool> GetWrongSets(Random r, int num) {
            Dictionary<int, bool> wrongSets = new Dictionary<int, bool>();

            List<int> indexes = new List<int>();
            for (int i = 0; i < num; i++) {
                indexes.Add(i);
            }

            for (int i = 0; i < num / 2; i++) {
                int index = r.Next(indexes.Count);
                wrongSets.Add(indexes[index], true);
                // Removing the chosen index prevents it from being drawn again, so the Add above
                // never meets a duplicate key.
                indexes.RemoveAt(index);
            }

            return wrongSets;
        }

        /// <summary>
        /// Rows alternate between card group and prompt after the row-0 header. For num 4, i = 0
        /// uses rows 1 and 2, i = 3 uses rows 7 and 8, and Refresh lands in row 9.
        /// </summary>
        private void InitTryIt() {
            int num = 4;

            Dictionary<int, bool> wrongSets = GetWrongSets(random, num);

            int row = 1;
            for (int i = 0; i < num; i++) {
                string reason;

                bool isWrongSet = wrongSets.ContainsKey(i);
                // GenerateSet returns the cards and, through reason, the explanation shown for the
                // answer that is not GOOD.
                List<Card> set = Card.GenerateSet(random, isWrongSet, out reason);
                Grid setGrid = new Grid();
                UiStuff.AddSet(setGrid, set, 80, 65);
                setGrid.Margin = new Thickness(59, 15, 59, 5);
                Grid.SetRow(setGrid, row++);
                SetTryGrid.Children.Add(setGrid);

                // For an index picked by GetWrongSets, the yes button gets GOOD and the no button
                // gets reason; otherwise the two are swapped.
                string yesM = isWrongSet ? GOOD : reason;
                string noM = isWrongSet ? reason : GOOD;

                AddButtons(SetTryGrid, row++, yesM, noM);
            }

            Button refreshBtn = new Button();
            refreshBtn.Content = "Refresh";
            refreshBtn.Margin = new Thickness(0, 10, 0, 0);
            refreshBtn.Tap += RefreshSets;
            Grid.SetRow(refreshBtn, row);
            SetTryGrid.Children.Add(refreshBtn);
        }

        /// <summary>
        /// Clearing before rebuilding keeps the row-based button names from colliding in the
        /// dictionaries.
        /// </summary>
        private void RefreshSets(object sender, GestureEventArgs e)
        {
            ClearTryIt();
            InitTryIt();
        }

        /// <summary>
        /// Builds a 40-wide icon button. For example, a white background with isYes true loads
        /// "/images/light/appbar.check.rest.png"; any other background uses the dark folder.
        /// </summary>
        private Button GetImageButton(bool isYes) {
            string backString = back.Equals(Colors.White) ? "light" : "dark";

            string yesString = isYes ? "check" : "cancel";

            BitmapImage bmpImg
                = new BitmapImage(new Uri(string.Format(btnImg,
                                                        backString, yesString),
                                          UriKind.Relative));
            Image img = new Image {
                                     Source = bmpImg,
                                     Width = 40
                                 };
            Button b = new Button {
                                      Content = img,
                                      Padding = new Thickness(0.0),
                                  };

            return b;
        }

        /// <summary>
        /// Lays out a five-column row: the "Valid set?" label spans columns 0 and 1, yes sits in
        /// column 2, no in column 3, and column 4 stays empty. Both buttons share the btns grid,
        /// which SetGuessTap later replaces with the chosen message.
        /// </summary>
        private void AddButtons(Grid grid, int row, string yesM, string noM) {
            Grid btns = new Grid {HorizontalAlignment = HorizontalAlignment.Stretch};
            for (int i = 0; i < 5; i++) {
                btns.ColumnDefinitions.Add(new ColumnDefinition());
            }
            btns.RowDefinitions.Add(new RowDefinition());

            TextBlock txt = new TextBlock {
                                              VerticalAlignment = VerticalAlignment.Bottom,
                                              FontSize = 24,
                                              Text = "Valid set?",
                                              HorizontalAlignment = HorizontalAlignment.Center,
                                          };
            Grid.SetRow(txt, 0);
            Grid.SetColumn(txt, 0);
            Grid.SetColumnSpan(txt, 2);

            Button yes
                = GetImageButton(true);
            Button no
                = GetImageButton(false);

            yes.Tap += SetGuessTap;
            no.Tap += SetGuessTap;

            Grid.SetRow(yes, 0);
            Grid.SetRow(no, 0);
            Grid.SetColumn(yes, 2);
            Grid.SetColumn(no, 3);
            // The name carries the row number, which makes it unique within one build; it is the
            // only link from a tapped button back to its message and grid.
            yes.Name = "button_yes_" + row;
            no.Name = "button_no_" + row;
            messages.Add(yes.Name, yesM);
            messages.Add(no.Name, noM);
            buttonGrids.Add(yes.Name, btns);
            buttonGrids.Add(no.Name, btns);

            btns.Children.Add(txt);
            btns.Children.Add(yes);
            btns.Children.Add(no);

            Grid.SetRow(btns, row);
            grid.Children.Add(btns);
        }

        /// <summary>
        /// Finds the message and prompt grid through the tapped button's name. It makes sure row 1
        /// exists, clears the grid and places the message in row 1 across all five columns.
        /// Clearing removes the label and both buttons, so each group can be answered once until
        /// the next refresh.
        /// </summary>
        private void SetGuessTap(object sender, GestureEventArgs e) {
            int row = 1;
            
            Button b = sender as Button;
            string message = messages[b.Name];

            Grid toWork = buttonGrids[b.Name];
            // The first tap adds the second row the result needs.
            if (toWork.RowDefinitions.Count < 2) {
                toWork.RowDefinitions.Add(new RowDefinition());
            } else {
                UIElement toRemove = null;
                foreach (UIElement child in toWork.Children) {
                    if (Grid.GetRow(child as FrameworkElement) == row) {
                        toRemove = child;
                        break;
                    }
                }
                if (toRemove != null) {
                    toWork.Children.Remove(toRemove);
                }
            }

            TextBlock result = new TextBlock {
                                                 TextWrapping = TextWrapping.Wrap,
                                                 HorizontalAlignment = HorizontalAlignment.Left,
                                                 Text = message,
                                                 FontSize = 24,
                                                 Margin = new Thickness(0, 0, 0, 10)
                                             };
            Grid.SetRow(result, row);
            Grid.SetColumn(result, 0);
            Grid.SetColumnSpan(result, 5);
            toWork.Children.Clear();
            toWork.Children.Add(result);
        }

        #endregion

        #region Help Display

        public void InitSetHelp() {
            for (int i = 0; i < sets.Length; i++) {
                Grid setGrid = new Grid();
                UiStuff.AddSet(setGrid, GetSet(sets[i]), 80, 65);
                setGrid.Margin = new Thickness(59, 10, 59, 10);
                Grid.SetRow(setGrid, setRows[i]);
                SetHowToGrid.Children.Add(setGrid);
            }
        }

        /// <summary>
        /// Builds one Card per code string, keeping order; an empty array gives an empty list.
        /// </summary>
        private List<Card> GetSet(string[] set) {
            List<Card> s = new List<Card>();
            for (int i = 0; i < set.Length; i++) {
                s.Add(new Card(set[i]));
            }
            
            return s;
        }

        /// <summary>
        /// Same pattern as InitSetHelp, drawing each attributes entry into AttributeGrid at the row
        /// given by attrRows.
        /// </summary>
        public void InitAttributeHelp() {
            for (int i = 0; i < attributes.Length; i++) {
                Grid setGrid = new Grid();
                UiStuff.AddSet(setGrid, GetSet(attributes[i]), 80, 65);
                setGrid.Margin = new Thickness(59, 0, 59, 0);
                Grid.SetRow(setGrid, attrRows[i]);
                AttributeGrid.Children.Add(setGrid);
            }
        }

        #endregion

    }
}
