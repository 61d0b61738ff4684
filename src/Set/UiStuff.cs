/*
 * Builds controls for the stats and menu pages. AddStats makes a three-column table in a given
 * grid: a header row, then one row per label in attrRows with its count and average time. AddSet
 * places cards one per column, and GetAd creates a 480 by 80 ad control. Both grid builders clear
 * the grid's children and its column definitions first, so they can be called repeatedly on the
 * same grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Set.Data;
using Microsoft.Advertising.Mobile.UI;

namespace Set
{
    public class UiStuff
    {
        /// <summary>
        /// Row order differs from data order: the data arrays keep hints at index 0, while hints
        /// are listed last here.
        /// </summary>
        private static string[] attrRows = new[]{
            "1 attribute",
            "2 attributes",
            "3 attributes",
            "4 attributes",
            "hints"
        };
        
        private static string[] header = new[]{
            "differing by...",
            "count",
            "avg time"
        };

        /// <summary>
        /// One font and size are shared by every text block built here.
        /// </summary>
        private static FontFamily fam = new FontFamily("Segoe WP");
        private const int fontSize = 24;
         
        private static void AddHeader(Grid grid)
        {
            // Rows, columns and children are all reset, so the header always lands in row 0 of an
            // empty grid.
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();
            grid.Children.Clear();

            grid.RowDefinitions.Add(new RowDefinition());

            for (int i = 0; i < header.Length; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                // The first column is left-aligned and the other columns are centered.
                TextBlock res = new TextBlock
                {
                    Text = header[i],
                    Margin = new Thickness(0, 10, 0, 0),
                    FontFamily = fam,
                    FontSize = fontSize,
                    HorizontalAlignment = (i == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Center),
                    TextWrapping = TextWrapping.Wrap
                };
                Grid.SetRow(res, 0);
                Grid.SetColumn(res, i);
                grid.Children.Add(res);
            }
        }

        public static AdControl GetAd()
        {
            return new AdControl("YOUR_APPLICATION_ID",
                                 "YOUR_AD_UNIT_ID", true)
            {
                Width = 480,
                Height = 80
            };
        }
        
        public static void AddStats(Grid grid, string[] counts, string[] times)
        {
            AddHeader(grid);

            // The counts and times arrays need at least five entries, because the indexes used
            // below reach 4.
            for (int i = 0; i < attrRows.Length; i++)
            {   
                // Row 0 holds the header, so stat line i goes in row i + 1.
                grid.RowDefinitions.Add(new RowDefinition());

                TextBlock attr = new TextBlock
                {
                    Text = attrRows[i],
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontFamily = fam,
                    FontSize = fontSize,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                TextBlock count = new TextBlock
                {
                    Text = counts[(i + 1) % attrRows.Length],
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontFamily = fam,
                    FontSize = fontSize,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                TextBlock time = new TextBlock
                {
                    Text = times[(i + 1) % attrRows.Length] + " s",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontFamily = fam,
                    FontSize = fontSize,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                Grid.SetRow(attr,  i + 1);
                Grid.SetRow(count, i + 1);
                Grid.SetRow(time, i + 1);

                Grid.SetColumn(attr,  0);
                Grid.SetColumn(count, 1);
                Grid.SetColumn(time,  2);

                grid.Children.Add(attr);
                grid.Children.Add(count);
                grid.Children.Add(time);
            }
        }

        /// <summary>
        /// add a set of cards to the given grid given what width and height the cards should be
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="cards"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public static void AddSet(Grid grid, List<Card> cards, int w, int h)
        {
            // Row definitions are left in place, and every card is placed in row 0.
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();

            for (int i = 0; i < cards.Count; i++)
            {   
                // A column is added for each card before the card is placed, so the column count
                // matches the card count.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                cards[i].AddToGrid(grid, w, h, 0, i, null, false);
            }
        }
    }
}
