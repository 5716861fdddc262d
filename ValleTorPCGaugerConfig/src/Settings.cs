namespace ValleTor.PCGauger.Config
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;

    public static class Settings
    {
        static Settings()
        {
            // The file lives beside the running executable, so that folder must be writable for
            // the default file and for Save.
            cfgFileName = Path.Combine(AppFolder, "Settings.cfg");
            Reload();
        }

        private static readonly string cfgFileName;
        private static Dictionary<string, object> dic;
        private static XmlDocument doc;
        /// <summary>
        /// Returns the currently running .exe folder
        /// </summary>
        public static string AppFolder
        {
            get
            {
                return Process.GetCurrentProcess().MainModule != null ? Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) : "";
            }
        }
        /// <summary>
        /// Reload the configuration file
        /// </summary>
        public static void Reload()
        {
            if (!File.Exists(cfgFileName))
            {
                // Written only when the file is absent; an existing file is never replaced by the
                // built-in default.
                File.WriteAllBytes(cfgFileName, Assemblies.Config.Properties.Resources.DefaultSettingsFile);
            }

            doc = new XmlDocument();
            // No resolver is set, so external entities and DTDs named in the file are not fetched
            // while loading.
            doc.XmlResolver = null;
            // The dictionary is replaced before loading, so unsaved Set changes are discarded by
            // Reload.
            dic = new Dictionary<string, object>();
            doc.Load(cfgFileName);
            if (doc.DocumentElement == null)
            {
                return;
            }
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Every element child must carry both Key and Value attributes, and keys must be
                // unique; a repeated key makes Add throw and stops the load.
                dic.Add(node.Attributes["Key"].Value, node.Attributes["Value"].Value);
            }
        }
        /// <summary>
        /// 检查指定的配置名称是否存在
        /// </summary>
        /// <param name="key">配置的名称</param>
        /// <returns>布尔值</returns>
        public static bool KeyExists(string key)
        {
            return dic.ContainsKey(key);
        }

        /// <summary>
        /// Returns the value of the configuration item, or the <see langword="default"/> of the given type.
        /// </summary>
        /// <typeparam name="T">The type of the configuration item</typeparam>
        /// <param name="key">The key to return</param>
        /// <returns></returns>
        public static T Get<T>(string key)
        {
            T val;
            val = default(T);
            if (!dic.ContainsKey(key))
            {
                // A missing key is stored with the type's default, so the next Save writes it to
                // the file as an Option with an empty Value.
                dic.Add(key, val);
            }
            else
            {
                try
                {
                    // Values read from the file are strings, so this parses them, e.g. "42" as int
                    // gives 42. A value that cannot be converted yields the default without
                    // changing the stored entry.
                    val = (T)Convert.ChangeType(dic[key], typeof(T));
                }
                catch
                {
                    val = default(T);
                }
            }
            return val;
        }
        /// <summary>
        /// Returns the value of the configuration item, or <see langword="null"/> if none is found.
        /// </summary>
        /// <param name="key">The key to return</param>
        /// <returns></returns>
        public static string Get(string key)
        {
            return Get<string>(key);
        }

        /// <summary>
        /// <para>Sets the value of the key to the specified value.</para>
        /// <para>Changes are not automatically saved, call <see cref="Save()"/> afterwards or use the overload with <see langword="autoSave"></see> variable.</para>
        /// </summary>
        /// <param name="key">The key to set or create</param>
        /// <param name="value">The value of the key</param>
        public static void Set(string key, object value)
        {
            Set(key, value, false);
        }

        /// <summary>
        /// <para>Sets the value of the key to the specified value.</para>
        /// <para>If you set <paramref name="autoSave"/> to <see langword="true"/>, changes are written at once. No guarantees are made for the performance.</para>
        /// </summary>
        /// <param name="key">The key to set or create</param>
        /// <param name="value">The value of the key</param>
        /// <param name="autoSave">Specifies if the changes will be written at once</param>
        public static void Set(string key, object value, bool autoSave)
        {
            if (!dic.ContainsKey(key))
            {
                dic.Add(key, value);
            }
            else
            {
                dic[key] = value;
            }

            if (autoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// Saves the configuration file
        /// </summary>
        public static void Save()
        {
            if (doc.DocumentElement != null)
            {
                // RemoveAll also strips attributes on the root element, and every child is rebuilt
                // from the dictionary, so comments or extra elements in the file are lost on save.
                doc.DocumentElement.RemoveAll();
            }
            foreach (KeyValuePair<string, object> pair in dic)
            {
                XmlNode node = doc.CreateNode(XmlNodeType.Element, "Option", string.Empty);

                XmlAttribute attribute = doc.CreateAttribute("Key");
                attribute.Value = pair.Key;
                node.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("Value");
                // Values are written with ToString, so a null becomes an empty string and reads
                // back as "" rather than null.
                attribute.Value = pair.Value == null ? string.Empty : pair.Value.ToString();
                node.Attributes.Append(attribute);

                // With no root element the options are never attached, and the saved file holds
                // none of them.
                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(node);
                }
            }
            doc.Save(cfgFileName);
        }

        /// <summary>
        /// Reloads the configuration file
        /// </summary>
        public static void Load()
        {
            Reload();
        }
    }
}
