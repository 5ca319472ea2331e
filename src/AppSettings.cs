using System;
using System.IO;
using System.Xml.Serialization;

namespace CosmosVirtualPrinter
{
    /// <summary>
    /// The user's settings, stored as settings.xml in a CosmosVirtualPrinter folder under the
    /// application data folder (under Mono on Linux: $XDG_CONFIG_HOME, else ~/.config).
    /// </summary>
    public class AppSettings
    {
        private static AppSettings _instance;

        public string RootFolder { get; set; }
        public string SubFolderList { get; set; }
        public string Language { get; set; }
        public string Theme { get; set; }
        public string LastMainFolder { get; set; }
        public string LastFolder { get; set; }
        public string LastSubFolder { get; set; }

        /// <summary>
        /// The current settings, loaded from the file on first use.
        /// </summary>
        public static AppSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    Load();
                }
                return _instance;
            }
        }

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CosmosVirtualPrinter", "settings.xml");

        /// <summary>
        /// Replaces Instance with the stored settings, which throws away any unsaved change. A
        /// missing or unreadable file gives empty settings.
        /// </summary>
        public static void Load()
        {
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    _instance = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
                }
            }
            catch
            {
                _instance = new AppSettings();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
            }
        }
    }
}
