namespace Set.Data
{
    public class SetHistory : GameSaver
    {
        private const string _lock = "";
        private static bool Loaded = false;

        /// <summary>
        /// Stays -1 until LoadHistory runs; after loading, int.MaxValue means no game has been
        /// recorded.
        /// </summary>
        private static int BestTime = -1;
        private static long TotalTime = -1;
        private static long TotalCount = -1;

        // 0 - hints, 1 - 1 diff, 2 - 2 diffs, etc.
        private static long[] TypeCounts = null;
        private static long[] TypeTimes = null;

        /// <summary>
        /// The number of games the player has played
        /// </summary>
        /// <returns></returns>
        public static string GetGames()
        {
            if (!IsLoaded())
                LoadHistory();

            return "" + TotalCount;
        }

        /// <summary>
        /// Gets the fastest set in the history
        /// </summary>
        /// <returns>seconds</returns>
        public static string GetBestTime()
        {
            if (!IsLoaded())
                LoadHistory();

            // if you haven't played a game yet best set is not defined
            if (BestTime != int.MaxValue)
                return "" + BestTime;

            return "n/a";
        }

        /// <summary>
        /// Averages the time spent on all sets
        /// </summary>
        /// <returns>seconds</returns>
        public static string GetTime()
        {
            if (!IsLoaded())
                LoadHistory();

            // if you have played zero games average time spent is not defined
            if (TotalCount == 0)
                return "n/a";

            // Integer division: 125 seconds over 2 games gives 62.
            return "" + (int)(TotalTime / TotalCount);
        }

        /// <summary>
        /// assigns to given references the values for counts and times
        /// of finding a set of different cards by three different attributes (diffs)
        /// </summary>
        /// <param name="counts">reference to number of sets</param>
        /// <param name="times">reference to the average time</param>
        public static void GetTimes(out string[] counts, out string[] times)
        {
            if (!IsLoaded())
                LoadHistory();

            // Five slots: index 0 holds hints and indexes 1 to 4 hold 1 to 4 differing attributes.
            counts = new string[Board.SET_TYPES_LEN];
            times = new string[Board.SET_TYPES_LEN];

            for (int i = 0; i < counts.Length; i++)
            {
                // A kind of match that was never found reports 0 instead of dividing by zero.
                int avg = (int)(TypeCounts[i] == 0 ? 0 : (TypeTimes[i] / TypeCounts[i]));

                times[i] = "" + avg;
                counts[i] = "" + TypeCounts[i];
            }
        }

        /// <summary>
        /// load the history, protecting the static values with a lock
        /// </summary>
        private static void LoadHistory()
        {
            lock (_lock)
            {
                // don't load more than once!!
                if (Loaded)
                    return;

                BestTime = RetrieveInt(SetConstants.BestTimeKey, int.MaxValue);
                TotalTime = RetrieveLong(SetConstants.TotalTimeKey, 0);
                TotalCount = RetrieveLong(SetConstants.TotalCountKey, 0);

                TypeCounts = LoadLongArr(SetConstants.TypeCountsKey);
                TypeTimes = LoadLongArr(SetConstants.TypeTimesKey);

                // If either array is missing, both are reset so counts and times stay aligned.
                if (TypeCounts == null || TypeTimes == null)
                {
                    TypeCounts = new long[Board.SET_TYPES_LEN];
                    TypeTimes = new long[Board.SET_TYPES_LEN];
                }

                Loaded = true;
            }
        }

        /// <summary>
        /// save the values that are currently stored in the static variables
        /// don't save anything if you havent loaded. anything you would save
        /// would be null anyway
        /// </summary>
        private static void SaveValues()
        {
            // Before loading, the fields still hold their -1 and null defaults, and saving them
            // would overwrite the stored history.
            if (!IsLoaded())
                return;

            AddToSave(SetConstants.BestTimeKey, "" + BestTime);
            AddToSave(SetConstants.TotalTimeKey, "" + TotalTime);
            AddToSave(SetConstants.TotalCountKey, "" + TotalCount);

            SaveArr(SetConstants.TypeCountsKey, TypeCounts);
            SaveArr(SetConstants.TypeTimesKey, TypeTimes);
        }

        /// <summary>
        /// if the history has been loaded
        /// </summary>
        /// <returns></returns>
        private static bool IsLoaded()
        {
            lock (_lock)
                return Loaded;
        }

        /// <param name="secs">seconds it took</param>
        /// <param name="counts">counts of differing cards </param>
        /// <param name="times">times until finding sttributes for each different cards</param>
        public static void AddSet(int secs, int[] counts, int[] times)
        {
            // The history must be loaded before adding, or the increments would start from the -1
            // defaults.
            if (!IsLoaded())
                LoadHistory();

            if (secs < BestTime)
                BestTime = secs;

            TotalTime += secs;
            TotalCount++;

            // counts and times must each have at least five entries, in the same order as
            // TypeCounts.
            for (int i = 0; i < Board.SET_TYPES_LEN; i++)
            {
                TypeCounts[i] += counts[i];
                TypeTimes[i] += times[i];
            }

            SaveValues();
        }
    }
}
