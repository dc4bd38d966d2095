/*
 * Describes one shelf book as it is stored in Books\index. Under MemberSerialization.OptIn only
 * properties marked JsonProperty reach the JSON, so ChapterList and the IsReapter and IsChecked
 * flags used by LocalManage's duplicate checks live only in memory; chapters are saved separately
 * in the book's own index file.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace MelneVik
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Book
    {
        [JsonProperty("md")]
        public string MD
        {
            get;
            set;
        }
        /// <summary>
        /// Always computed from MD with getMD5; the setter discards the value, so both the
        /// constructor assignment and "bkey" read from JSON leave it unchanged, while saving still
        /// writes it out.
        /// </summary>
        [JsonProperty("bkey")]
        public string BKey
        {
            get { return LocalManage.getMD5(MD); }
            set { value = ""; }
        }
        /// <summary>
        /// 书籍名称
        /// </summary>
        [JsonProperty("book")]
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// 书籍作者 
        /// </summary>
        [JsonProperty("author")]
        public string Author
        {
            get;
            set;
        }
        /// <summary>
        /// Backing field for Type; the getter writes its trimmed form back here.
        /// </summary>
        string m_type = "";
        /// <summary>
        /// 书籍分类
        /// </summary>
        [JsonProperty("type")]
        public string Type { get { m_type = Regex.Replace(m_type, "\uE40B|\uE40A", "").Trim(); if (m_type.Length > 2) { m_type = m_type.Substring(0, 2); } return m_type; } set { m_type = value; } }
        /// <summary>
        /// 书籍简介
        /// </summary>
        [JsonProperty("desc")]
        public string Desc
        {
            get;
            set;
        }
        /// <summary>
        /// 更新章节
        /// </summary>
        [JsonProperty("chapter")]
        public string ChapterTitle
        {
            get;
            set;
        }
        [JsonProperty("chapterNum")]
        public int ChapterNum
        {
            get;
            set;
        }
        /// <summary>
        /// 更新时间 
        /// </summary>
        [JsonProperty("date")]
        public string UpdateTime
        {
            get;
            set;
        }
        /// <summary>
        /// 书籍状态
        /// </summary>
        [JsonProperty("status")]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// 图片地址
        /// </summary>
        [JsonProperty("picurl")]
        public string PicUrl
        {
            get;
            set;
        }
        /// <summary>
        /// 上次读到第几章
        /// </summary>
        [JsonProperty("lastRead")]
        public int lastReadOffSet
        {
            get;
            set;
        }
        /// <summary>
        /// 上次阅读时间
        /// </summary>
        [JsonProperty("lastReadTime")]
        public long lastReadTicks
        {
            get;
            set;
        }
        public List<Chapter> ChapterList
        {
            get;
            set;
        }
        public bool IsReapter
        {
            get;
            set;
        }
        public bool IsChecked
        {
            get;
            set;
        }
        /// <summary>
        /// Starts every string non-null, so a fresh book can be hashed and filtered safely;
        /// Json.NET runs this constructor and then overwrites the stored fields.
        /// </summary>
        public Book()
        {
            Author = "";
            ChapterList = new List<Chapter>();
            ChapterNum = 0;
            ChapterTitle = "";
            Desc = "";
            BKey = "";
            MD = "";
            PicUrl = "";
            Status = "1";
            Title = "";
            UpdateTime = "";
            lastReadOffSet = 0;
            lastReadTicks = 0;
        }
    }
}
