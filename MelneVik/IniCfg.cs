/*
 * Holds the reader's settings as plain fields behind properties whose attributes pair each one
 * with an INI section, a key and a default, and passes the file name to the Configuration base
 * constructor. Text settings and flags pass through unchanged. The getters for the update
 * interval, scroll speed and the two text-file options clamp their field into range and keep the
 * clamped value. Setters assign without checks, so an out-of-range value stays in the field until
 * the next get. Field initializers repeat the attribute defaults, so the two must change together.
 */
using System;
using ConfigurationPattern;
using ConfigurationPattern.Patterns.Ini;


namespace MelneVik
{
    [ConfigurationPatternAttribute(TPattern.Ini , "Setting")]
    public class IniCfg: Configuration
    {
        const string MY_INI_CFG_PATH = "YouBook.ini";
        
        string theme = "0";
        string fontfamily = "微软雅黑";
        string fontsize = "18";
        string lineheight = "180";
        bool enableKeys;
        int key = 65;
        int modifier;
        bool autoUpdate;
        int times = 120;
        bool dohide;
        int speed = 40;
        int filter_txt = 2;
        int allinone_txt = 1;
        string m_txtpath = "";

        string m_fileversion = "0.1.0.0";


        public IniCfg() : base(MY_INI_CFG_PATH)
        {
        }

        [KeyAttribute("Theme", "0")]
        [SectionAttribute("Themes")]
        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }
        [KeyAttribute("Fontfamily", "微软雅黑")]
        [SectionAttribute("Themes")]
        public string Fontfamily
        {
            get { return fontfamily; }
            set { fontfamily = value; }
        }
        [SectionAttribute("Themes")]
        [KeyAttribute("Fontsize", "18")]
        public string Fontsize
        {
            get { return fontsize; }
            set { fontsize = value; }
        }
        [SectionAttribute("Themes")]
        [KeyAttribute("Lineheight", "180")]
        public string Lineheight
        {
            get { return lineheight; }
            set { lineheight = value; }
        }
        /// <summary>
        /// The key name Enable is also used under AutoUpdate; only the section attribute keeps the
        /// two flags apart.
        /// </summary>
        [SectionAttribute("HotKey")]
        [KeyAttribute("Enable", false)]
        public bool EnableKeys
        {
            get { return enableKeys; }
            set { enableKeys = value; }
        }
        [SectionAttribute("HotKey")]
        [KeyAttribute("Key", 65)]
        public int Key
        {
            get { return key; }
            set { key = value; }
        }
        [KeyAttribute("Modifier", 0)]
        [SectionAttribute("HotKey")]
        public int Modifier
        {
            get { return modifier; }
            set { modifier = value; }
        }

        [SectionAttribute("AutoUpdate")]
        [KeyAttribute("Enable", false)]
        public bool AutoUpdate
        {
            get { return autoUpdate; }
            set { autoUpdate = value; }
        }

        [SectionAttribute("AutoUpdate")]
        [KeyAttribute("Interval", 120)]
        public int Times
        {
            // Clamps to 30..360 and writes the result back to the field: a stored 500 returns 360
            // and the field becomes 360, 10 becomes 30, and the default 120 passes unchanged.
            get 
            { 
                if (times > 360) 
                    times = 360; 
                else if (times < 30) 
                    times = 30;
                return times; 
            
            }
            set { times = value; }
        }
        [SectionAttribute("Closee")]
        [KeyAttribute("Hide", false)]
        public bool DoHide
        {
            get { return dohide;}
            set { dohide = value; }
        }

        [KeyAttribute("Speed", 40)]
        [SectionAttribute("AutoScroll")]
        public int Speed
        {
            // Same clamp-and-store pattern with bounds 1 and 100: 0 becomes 1, 250 becomes 100,
            // the default 40 is kept.
            get 
            {
                if (speed > 100)
                    speed = 100;
                else if (speed < 1)
                    speed = 1;
                return speed; 
            }
            set { speed = value; }
        }

        [SectionAttribute("TxtFile")]
        [KeyAttribute("Filter", 2)]
        public int FilterTxt
        {
            // Only 1 or 2 survive: anything above 2 becomes 2, and anything below 1, including 0
            // and negatives, becomes 1.
            get 
            {
                if (filter_txt > 2)
                    filter_txt = 2;
                else if (filter_txt < 1)
                    filter_txt = 1;
                return filter_txt; 
            }
            set { filter_txt = value; }
        }

        [SectionAttribute("TxtFile")]
        [KeyAttribute("InOne", 1)]
        public int AllInOneTxt
        {
            // Same 1..2 clamp as FilterTxt, but its default is 1 rather than 2.
            get 
            {
                if (allinone_txt > 2)
                    allinone_txt = 2;
                else if (allinone_txt < 1)
                    allinone_txt = 1;
                return allinone_txt; 
            }
            set { allinone_txt = value; }
        }

        [SectionAttribute("TxtFile")]
        [KeyAttribute("path", "")]
        public string PathTxt
        {
            // Unlike the numeric settings, the path is stored and returned with no check.
            get { return m_txtpath; }
            set { m_txtpath = value; } 
        }

        [SectionAttribute("Version")]
        [KeyAttribute("FileVersion", "0.1.0.0")]
        public string MyFileVersion
        {
            // The version is held only as text and is never parsed or compared here.
            get { return m_fileversion; }
            set { m_fileversion = value; }
        }

    }
}
