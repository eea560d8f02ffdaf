// Replacement for I2 Localization (namespace I2.Loc): LocalizationManager, LanguageSource,
// TermData and the Localize component, looking terms up in one plain English table shipped in
// data/: Localization/terms.tsv under LocalizationManager.DataFolder, one term a line as
// "Category/term<TAB>text" (blank lines and lines starting with # are skipped).
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>One term of the table.</summary>
    public class TermData
    {
        public string Term;
        internal string Text;
    }

    public static class LocalizationManager
    {
        static string s_DataFolder = "data";
        static Dictionary<string, TermData> s_Terms;

        /// <summary>Setting: the data folder (relative to the working directory or absolute) holding
        /// Localization/terms.tsv. Changing it reloads the table on the next lookup.</summary>
        public static string DataFolder
        {
            get { return s_DataFolder; }
            set
            {
                s_DataFolder = value;
                s_Terms = null;
            }
        }

        /// <summary>The text of a term, or null when the table has no such term.</summary>
        public static string GetTermTranslation(string term)
        {
            TermData data = Find(term);
            return data == null ? null : data.Text;
        }

        internal static TermData Find(string term)
        {
            if (s_Terms == null)
            {
                s_Terms = Load();
            }
            TermData data;
            if (term != null && s_Terms.TryGetValue(term, out data))
            {
                return data;
            }
            return null;
        }

        static Dictionary<string, TermData> Load()
        {
            Dictionary<string, TermData> terms = new Dictionary<string, TermData>();
            string path = Path.Combine(s_DataFolder ?? string.Empty, "Localization", "terms.tsv");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Localization: no terms file at " + Path.GetFullPath(path));
                return terms;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int tab = line.IndexOf('\t');
                if (tab <= 0)
                {
                    Debug.LogWarning("Localization: line without a tab in " + path + ": " + line);
                    continue;
                }
                TermData data = new TermData();
                data.Term = line.Substring(0, tab);
                data.Text = line.Substring(tab + 1);
                terms[data.Term] = data;
            }
            return terms;
        }
    }

    /// <summary>A component giving access to the terms (all sources share the one table).</summary>
    public class LanguageSource : MonoBehaviour
    {
        /// <summary>The term's data, or null when the table has no such term.</summary>
        public TermData GetTermData(string term)
        {
            return LocalizationManager.Find(term);
        }
    }

    /// <summary>Puts the text of its term into the text of the object's label (the first other
    /// component on the object with a settable string "text"), when enabled and whenever the term
    /// changes. An unknown term leaves the label as it is.</summary>
    public class Localize : MonoBehaviour
    {
        string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set
            {
                mTerm = value;
                OnLocalize();
            }
        }

        /// <summary>Sets the term; the secondary term (a font in the library) has nothing to apply here.</summary>
        public void SetTerm(string primary, string secondary)
        {
            if (primary != null)
            {
                mTerm = primary;
            }
            OnLocalize();
        }

        void OnEnable()
        {
            OnLocalize();
        }

        void OnLocalize()
        {
            string text = LocalizationManager.GetTermTranslation(mTerm);
            if (text == null || gameObject == null)
            {
                return;
            }
            foreach (Component component in GetComponents<Component>())
            {
                if (component == this || component == null)
                {
                    continue;
                }
                PropertyInfo property = component.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(component, text);
                    return;
                }
                FieldInfo field = component.GetType().GetField("text", BindingFlags.Instance | BindingFlags.Public);
                if (field != null && field.FieldType == typeof(string))
                {
                    field.SetValue(component, text);
                    return;
                }
            }
        }
    }
}
