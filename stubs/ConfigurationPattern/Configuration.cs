// Stand-in for the outside library ConfigurationPattern: attribute-driven settings kept in an INI file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using ConfigurationPattern.Patterns.Ini;

namespace ConfigurationPattern
{
    public enum TPattern { Ini }

    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigurationPatternAttribute : Attribute
    {
        public ConfigurationPatternAttribute(TPattern pattern, string name) { Pattern = pattern; Name = name; }
        public TPattern Pattern { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// Base of a settings class: every public property with a KeyAttribute is one INI entry,
    /// found under its SectionAttribute section (no section attribute = entries before any [section]).
    /// </summary>
    public abstract class Configuration
    {
        protected Configuration(string fileName) { FileName = fileName; }

        public string FileName { get; set; }

        /// <summary>Loads every key property from FileName (UTF-8); missing file, key or bad value gives the default.</summary>
        public void Open()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(FileName, Encoding.UTF8))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        section = line.Substring(1, line.Length - 2).Trim();
                    else if (line.Length > 0 && line[0] != ';' && line[0] != '#' && line.IndexOf('=') > 0)
                    {
                        int eq = line.IndexOf('=');
                        values[Id(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            foreach (PropertyInfo p in KeyProperties())
            {
                KeyAttribute key = p.GetCustomAttribute<KeyAttribute>();
                string text;
                object value;
                if (!(values.TryGetValue(Id(SectionOf(p), key.Name), out text) && TryConvert(text, p.PropertyType, out value))
                    && !TryConvert(key.DefaultValue, p.PropertyType, out value))
                    continue;
                p.SetValue(this, value, null);
            }
        }

        /// <summary>Writes every key property to FileName (UTF-8), grouped by section; creates the file.</summary>
        public void Close()
        {
            var sections = new List<string>();
            var lines = new Dictionary<string, StringBuilder>();
            foreach (PropertyInfo p in KeyProperties())
            {
                string section = SectionOf(p);
                if (!lines.ContainsKey(section)) { sections.Insert(section.Length == 0 ? 0 : sections.Count, section); lines[section] = new StringBuilder(); }
                object v = p.GetValue(this, null);
                string text = Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";
                lines[section].Append(p.GetCustomAttribute<KeyAttribute>().Name).Append('=')
                    .Append(text.Replace("\r", "").Replace("\n", " ")).Append("\r\n");
            }
            var sb = new StringBuilder();
            foreach (string s in sections)
            {
                if (s.Length > 0) sb.Append('[').Append(s).Append("]\r\n");
                sb.Append(lines[s]).Append("\r\n");
            }
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FileName, sb.ToString(), new UTF8Encoding(false));
        }

        IEnumerable<PropertyInfo> KeyProperties()
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<KeyAttribute>() != null)
                    yield return p;
        }

        static string SectionOf(PropertyInfo p)
        {
            SectionAttribute s = p.GetCustomAttribute<SectionAttribute>();
            return s == null ? "" : s.Name;
        }

        static string Id(string section, string key) { return section + "\n" + key; }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            try
            {
                if (value == null) return !type.IsValueType;
                if (type.IsInstanceOfType(value)) { result = value; return true; }
                string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
                if (type.IsEnum) result = Enum.Parse(type, s, true);
                else if (type == typeof(bool) && (s == "1" || s == "0")) result = s == "1";
                else result = Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}

namespace ConfigurationPattern.Patterns.Ini
{
    /// <summary>INI key name and default value of a setting property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute(string name, object defaultValue) { Name = name; DefaultValue = defaultValue; }
        public string Name { get; private set; }
        public object DefaultValue { get; private set; }
    }

    /// <summary>INI section of a setting property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SectionAttribute : Attribute
    {
        public SectionAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}
