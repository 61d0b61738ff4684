// Stand-in for the phone's application settings: loaded on first use from a file in the user's
// isolated storage and written back there by Save(), so they persist from one run to the next.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings.xml";
        private static IsolatedStorageSettings applicationSettings;
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (Serializer)
                    return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings());
            }
        }

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                if (store.FileExists(FileName))
                    using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, store))
                        values = (Dictionary<string, object>)Serializer.ReadObject(stream);
            }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (values)
                return values.Remove(key);
        }

        /// <summary>
        /// In this stub only this call writes the file, unlike the phone, where the settings are
        /// also saved by themselves when the application closes.
        /// </summary>
        public void Save()
        {
            lock (values)
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
                using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, store))
                    Serializer.WriteObject(stream, values);
        }
    }
}
