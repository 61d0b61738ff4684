/*
 * Shared string constants: names of navigation query parameters, keys for saved game and
 * statistics data, and relative page URIs used for navigation.
 */
namespace Set.Data {
    public static class SetConstants {
        /// <summary>
        /// These are query-string parameter names; the string values are what appear in a URI, not
        /// the constant names.
        /// </summary>
        public const string CountsParam = "counts";
        public const string TimesParam = "times";
        public const string TimeParam = "time";
        public const string BestParam = "best";
        public const string WorstParam = "worst";
        public const string NewParam = "new";
        public const string RemoveBack = "removeBack";
        /// <summary>
        /// RemoveBackTrue is RemoveBack written out as a complete name=value pair.
        /// </summary>
        public const string RemoveBackTrue = "removeBack=true";

        public const string PlayedKey = "PlayedBefore";

        /// <summary>
        /// A key is matched by its exact text, not by the constant's name, so the string values
        /// must stay as they are.
        /// </summary>
        public const string SavedSessionKey = "SavedSession";
        public const string TimeKey = "GameTime";
        public const string SetTimeKey = "LastSetTime";
        public const string HintKey = "GameHints";
        public const string DeckKey = "GameDeck";
        public const string BoardKey = "CurrentBoard";
        public const string SetCountKey = "SetCounts";
        public const string SetTimesKey = "SetTimes";
        public const string SlowestSetKey = "SlowestSet";
        public const string SlowestSetTimeKey = "SlowestSetTime";
        public const string FastestSetKey = "FastestSet";
        public const string FastestSetTimeKey = "FastestSetTime";
        public const string BestTimeKey = "BestlTime";
        public const string TotalTimeKey = "ToatalTime";
        public const string TotalCountKey = "ToatalCount";
        public const string TypeCountsKey = "TypeCounts";
        public const string TypeTimesKey = "TypeTimes";

        /// <summary>
        /// Each page URI ends with "?" so a query string can be appended directly.
        /// </summary>
        public const string AboutPage = "/About.xaml?";
        public const string HowToPage = "/HowTo.xaml?";
        public const string StatsPage = "/History.xaml?";
        public const string ResumePage = "/Resume.xaml?";
        public const string GameOverPage = "/EndGame.xaml?";
        public const string MainPage = "/MainPage.xaml?";

        public const string GamePage = "/Game.xaml?";
        /// <summary>
        /// GamePageNew is GamePage followed by NewParam set to true.
        /// </summary>
        public const string GamePageNew = "/Game.xaml?new=true";
    }
}
