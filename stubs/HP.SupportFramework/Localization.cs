// Stand-in for the maker's support framework, which can't be had: the string table lookup, over
// the plain file Translations.txt (key=text lines) that ships beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace HP.SupportFramework.Localization
{
    public class Translations
    {
        private static Translations _instance;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        private Translations()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Translations.txt");
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    _texts[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }

        public static Translations Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Translations();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A key that the table lacks comes back as itself.
        /// </summary>
        public string GetTranslationFromKey(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
