/*
 * Stores the user's tab list as XML in a fixed file under the local application data folder, and
 * supplies a default list when that file is absent or unreadable. Load and Save both run
 * XmlSerializer on TabsConfig. Its Tabs property becomes a Tabs element holding one Tab element
 * per TabItem. TabItem keeps a parameterless constructor so the serializer can create items while
 * reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace WebInVegas
{
    [XmlRoot("TabsConfig")]
    public class TabsConfig
    {
        /// <summary>
        /// Both paths are worked out once per process from the current user's folder.
        /// </summary>
        private static readonly string ConfigDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
            "VEGAS Pro", "WebInVegas");
        private static readonly string ConfigFilePath = Path.Combine(ConfigDirectory, "tabs_config.xml");

        [XmlArray("Tabs")]
        [XmlArrayItem("Tab")]
        public List<TabItem> Tabs { get; set; } = new List<TabItem>();

        /// <summary>
        /// Any failure to read or parse the file is swallowed and treated like a missing file. The
        /// defaults are then returned, and nothing is written back.
        /// </summary>
        public static TabsConfig Load()
        {
            try
            {
                if (File.Exists(ConfigFilePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TabsConfig));
                    using (StreamReader reader = new StreamReader(ConfigFilePath))
                    {
                        return (TabsConfig)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                // Fall back to defaults on any error
            }

            // Return default configuration
            return GetDefaultConfig();
        }

        /// <summary>
        /// Creates the folder on first save. Returns false when the file could not be written, so
        /// the caller can tell the user.
        /// </summary>
        public bool Save()
        {
            try
            {
                if (!Directory.Exists(ConfigDirectory))
                {
                    Directory.CreateDirectory(ConfigDirectory);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(TabsConfig));
                // StreamWriter replaces any existing content of the file.
                using (StreamWriter writer = new StreamWriter(ConfigFilePath))
                {
                    serializer.Serialize(writer, this);
                }
                return true;
            }
            catch (Exception)
            {
                // Not rethrown, to prevent plugin crash; the caller reports the failure
                return false;
            }
        }

        /// <summary>
        /// Five starting tabs, used by Load when no usable file exists. They reach disk only if
        /// Save is later called.
        /// </summary>
        private static TabsConfig GetDefaultConfig()
        {
            TabsConfig config = new TabsConfig();
            config.Tabs.Add(new TabItem("VEGAS Hub", "https://www.vegashub.io/stock/home/video"));
            config.Tabs.Add(new TabItem("Pexels", "https://www.pexels.com/videos/"));
            config.Tabs.Add(new TabItem("Pixabay", "https://pixabay.com/"));
            config.Tabs.Add(new TabItem("Boris FX Forum", "https://forum.borisfx.com/"));
            config.Tabs.Add(new TabItem("Transfer.it", "https://transfer.it/start"));
            return config;
        }
    }

    public class TabItem
    {
        public string Title { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// XmlSerializer needs this constructor to create a TabItem for each Tab element it reads.
        /// </summary>
        public TabItem() { }

        public TabItem(string title, string url)
        {
            Title = title;
            Url = url;
        }
    }
}
