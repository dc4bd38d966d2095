/*
 * Exports one book's downloaded chapters to disk as TXT or EPUB. The constructor loads the saved
 * choices into the radio buttons. Export writes them back to LocalManage.Cfg, gathers each
 * chapter's stored text by the book's MD and the chapter Offset, and writes it out. For EPUB,
 * WriteMimetypeZip first writes a one-entry zip by hand. WriteEpub then reopens that same stream
 * with ZipArchive in Update mode and appends the container, the pages, content.opf and toc.ncx.
 * The caller must set book before the form loads, because Load shows its title and Export reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CCWin.SkinControl;
using MelneVik;

namespace YouBook
{
    /// <summary>
    /// Exports one shelf book's downloaded chapters as TXT (one file, or one file a chapter) or as
    /// an EPUB. The TXT choices and the output folder are the ini's [TxtFile] settings.
    /// </summary>
    public class ExportFile : BasicFrm
    {
        /// <summary>
        /// Set by the caller after construction. Export and WriteEpub read its Title, MD, Author
        /// and ChapterList; when it is null, Export only shows a message.
        /// </summary>
        public Book book;

        private SkinPanel skinPanel1;
        private SkinLabel lblBook;
        private SkinLabel lblPath;
        private SkinGroupBox gbFormat;
        private SkinGroupBox gbText;
        private SkinGroupBox gbMode;
        /// <summary>
        /// Internal, so other code in the assembly can reach the choices; the constructor presets
        /// them from the config.
        /// </summary>
        internal SkinRadioButton rbTxt;
        internal SkinRadioButton rbEpub;
        internal SkinRadioButton rbKeepText;
        internal SkinRadioButton rbFilterText;
        internal SkinRadioButton rbOneFile;
        internal SkinRadioButton rbFilePerChapter;
        internal TextBox txtPath;
        internal SkinButton btnBrowse;
        internal SkinButton btnExport;
        internal SkinButton btnClose;
        internal SkinLabel lblMessage;

        public ExportFile()
        {
            InitializeComponent();
            // Loads the [TxtFile] settings into the controls; TXT is the format chosen at first.
            if (!DesignMode)
            {
                rbTxt.Checked = true;
                // A FilterTxt of 1 keeps the original text, and any other value selects filtering.
                // Both buttons are set explicitly so exactly one of them starts checked.
                rbKeepText.Checked = LocalManage.Cfg.FilterTxt == 1;
                rbFilterText.Checked = !rbKeepText.Checked;
                // Same rule for AllInOneTxt: 1 means one file, anything else one file a chapter.
                // Export writes back 1 or 2, so the two ends agree.
                rbOneFile.Checked = LocalManage.Cfg.AllInOneTxt == 1;
                rbFilePerChapter.Checked = !rbOneFile.Checked;
                txtPath.Text = LocalManage.Cfg.PathTxt;
            }
        }

        private void ExportFile_Load(object sender, EventArgs e)
        {
            // The book is set after construction, so its title is shown only now.
            lblBook.Text = "书籍：《" + (book == null ? "" : book.Title) + "》";
        }

        /// <summary>
        /// Only rbTxt is wired, but rbEpub shares its group box: checking rbEpub unchecks rbTxt,
        /// which raises this event too.
        /// </summary>
        private void rbTxt_CheckedChanged(object sender, EventArgs e)
        {
            // The TXT options mean nothing for an EPUB.
            gbText.Enabled = rbTxt.Checked;
            gbMode.Enabled = rbTxt.Checked;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "选择导出目录";
                dlg.SelectedPath = txtPath.Text.Trim();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtPath.Text = dlg.SelectedPath;
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            Export();
        }

        /// <summary>
        /// Removes the characters Windows forbids in file names (a backslash would also become a
        /// folder under MONO_IOMAP), and trailing dots and blanks.
        /// </summary>
        private static string SafeName(string name, string fallback)
        {
            // The explicit list keeps the Windows-forbidden characters out even where
            // GetInvalidFileNameChars returns a shorter set, as it does on Unix.
            char[] bad = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
            // Characters below a space (control characters) are dropped too; a null name is
            // treated as empty.
            string result = new string((name ?? "").Where(c => c >= ' ' && Array.IndexOf(bad, c) < 0).ToArray());
            // Example: "  第一章. " becomes "第一章". A name of only "???" ends up empty and gets the
            // fallback.
            result = result.Trim().TrimEnd('.', ' ');
            return result.Length == 0 ? fallback : result;
        }

        /// <summary>
        /// Saves the choices, then writes the book's downloaded chapters in Offset order and says
        /// in lblMessage how many went where.
        /// </summary>
        private void Export()
        {
            // Saved before the book check, so the choices persist even when nothing is exported. 2
            // means filter or one file a chapter, matching what the constructor reads.
            LocalManage.Cfg.FilterTxt = rbFilterText.Checked ? 2 : 1;
            LocalManage.Cfg.AllInOneTxt = rbFilePerChapter.Checked ? 2 : 1;
            string path = txtPath.Text.Trim();
            // The trimmed path is stored even when empty; an empty path later selects the default
            // Export folder.
            LocalManage.Cfg.PathTxt = path;
            LocalManage.saveCfg();
            if (book == null)
            {
                lblMessage.Text = "没有选择书籍。";
                return;
            }
            // Deleted chapters and chapters with no stored text are left out. The list is copied
            // first, because the downloader may change the book's own list meanwhile.
            List<KeyValuePair<Chapter, string>> chapters = new List<KeyValuePair<Chapter, string>>();
            Chapter[] list = book.ChapterList == null ? new Chapter[0] : book.ChapterList.ToArray();
            // Offset gives the output order and is also the key for the stored text.
            foreach (Chapter c in list.Where(c => c != null && !c.IsDel).OrderBy(c => c.Offset))
            {
                // The stored text is looked up by the book's MD and the decimal string of the
                // Offset. An empty or missing result drops the chapter.
                string text = LocalManage.loadChapterByMD(book.MD, c.Offset.ToString());
                if (!string.IsNullOrEmpty(text))
                {
                    chapters.Add(new KeyValuePair<Chapter, string>(c, text));
                }
            }
            if (chapters.Count == 0)
            {
                lblMessage.Text = "《" + book.Title + "》还没有已下载的章节，没有导出任何文件。";
                return;
            }

            // An empty path means the Export folder beside Books\.
            string folder = path.Length == 0 ? LocalManage.Path_base + "Export" : path.TrimEnd('\\', '/');
            // If cleaning leaves nothing, the book is named "未命名".
            string title = SafeName(book.Title, "未命名");
            string target;
            // Any failure in creating the folder or writing a file is shown in lblMessage and
            // reported through Utils.ReportError. Returning early keeps target from being used
            // unassigned.
            try
            {
                Directory.CreateDirectory(folder);
                if (rbEpub.Checked)
                {
                    // The TXT radio choices don't apply here; WriteEpub always filters the text
                    // itself.
                    target = folder + "\\" + title + ".epub";
                    WriteEpub(target, chapters);
                }
                else if (rbFilePerChapter.Checked)
                {
                    // A subfolder named after the book holds files named "offset.title.txt". For
                    // example, Offset 7 titled "第七章" gives "7.第七章.txt", and an empty title gives
                    // "7..txt". Each file starts with its title line.
                    target = folder + "\\" + title + "\\";
                    Directory.CreateDirectory(target);
                    foreach (KeyValuePair<Chapter, string> c in chapters)
                    {
                        LocalManage.WriteFile(target + c.Key.Offset + "." + SafeName(c.Key.Title, "") + ".txt", c.Key.Title + "\r\n" + TxtText(c.Value) + "\r\n");
                    }
                }
                else
                {
                    target = folder + "\\" + title + ".txt";
                    StringBuilder sb = new StringBuilder();
                    foreach (KeyValuePair<Chapter, string> c in chapters)
                    {
                        // Title line, text, then a blank line between chapters.
                        sb.Append(c.Key.Title).Append("\r\n").Append(TxtText(c.Value)).Append("\r\n\r\n");
                    }
                    LocalManage.WriteFile(target, sb.ToString());
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = "导出失败：" + ex.Message;
                Utils.ReportError("ExportFile", LocalManage.ErrorMessage(ex));
                return;
            }
            // For files per chapter, target is the subfolder; otherwise it is the single file.
            lblMessage.Text = string.Format("已导出 {0} 章到 {1}", chapters.Count, target);
        }

        /// <summary>
        /// Reads rbFilterText at write time and is used only for TXT output.
        /// </summary>
        private string TxtText(string text)
        {
            return rbFilterText.Checked ? LocalManage.FilterText(text) : text;
        }

        /// <summary>
        /// Escapes text for XML and drops the control characters XML 1.0 does not allow.
        /// </summary>
        private static string Xml(string s)
        {
            // Tab is kept, but every other character below a space is removed, including \r and
            // \n, so callers pass single lines or titles. The apostrophe is left alone, which is
            // fine because every attribute here uses double quotes.
            string text = new string((s ?? "").Where(c => c >= ' ' || c == '\t').ToArray());
            // "&" is replaced first so the entities added afterwards aren't escaped again.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// Starts the file as a zip holding only the mimetype entry, stored (method 0) with no
        /// extra field so its text sits at byte 38 where readers look for it. ZipArchive deflates
        /// every entry it writes (even with NoCompression), but in Update mode it keeps this one.
        /// </summary>
        private static void WriteMimetypeZip(Stream fs)
        {
            // The name is 8 bytes and the data 20. With the 30-byte local header, the data starts
            // at 30 + 8 = 38.
            byte[] name = Encoding.ASCII.GetBytes("mimetype");
            byte[] data = Encoding.ASCII.GetBytes("application/epub+zip");
            // BinaryWriter writes little-endian, as the zip format needs. It is not disposed,
            // because disposing it would close fs.
            BinaryWriter w = new BinaryWriter(fs);
            // flags 0, method stored, time 0, date 1980-01-01, CRC-32 of data, sizes, name length, no extra
            Action common = () =>
            {
                w.Write((short)0); w.Write((short)0); w.Write((short)0); w.Write((short)0x21);
                w.Write(0x2cab616f); w.Write(data.Length); w.Write(data.Length); w.Write((short)name.Length); w.Write((short)0);
            };
            // The local header carries version needed 10 (1.0). Header, name and data take 30 + 8
            // + 20 = 58 bytes, so cd becomes 58.
            w.Write(0x04034b50); w.Write((short)10); common(); w.Write(name); w.Write(data);
            int cd = (int)fs.Position;
            // central directory (made by 2.0, needs 1.0; no comment, disk 0, no attributes, offset 0)
            w.Write(0x02014b50); w.Write((short)20); w.Write((short)10); common();
            // After the shared fields come comment length, disk, internal attributes (three
            // shorts), external attributes and local header offset 0 (two ints), then the name.
            w.Write((short)0); w.Write((short)0); w.Write((short)0); w.Write(0); w.Write(0); w.Write(name);
            // The central entry is 46 fixed bytes plus the 8-byte name, so cdSize is 54.
            int cdSize = (int)fs.Position - cd;
            // The int 0 covers both disk-number shorts, then one entry on this disk and one in
            // total. The whole file is 58 + 54 + 22 = 134 bytes.
            w.Write(0x06054b50); w.Write(0); w.Write((short)1); w.Write((short)1); w.Write(cdSize); w.Write(cd); w.Write((short)0);
            // Flushes the bytes into fs before WriteEpub rewinds it.
            w.Flush();
        }

        /// <summary>
        /// Writes an EPUB 2: mimetype, the container pointing at content.opf, one XHTML page a
        /// chapter, then content.opf and the ncx table of contents built along the way.
        /// </summary>
        private void WriteEpub(string path, List<KeyValuePair<Chapter, string>> chapters)
        {
            // UTF-8 without a byte order mark, so each entry begins with its XML declaration.
            Encoding utf8 = new UTF8Encoding(false);
            // MD serves as both dc:identifier and the ncx dtb:uid, so it is escaped once.
            string md = Xml(book.MD), title = Xml(book.Title);
            StringBuilder manifest = new StringBuilder(), spine = new StringBuilder(), nav = new StringBuilder();
            // Create replaces an earlier export. ReadWrite is required because Update mode reads
            // the archive already written.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                WriteMimetypeZip(fs);
                // Rewinds the stream so ZipArchive reads the hand-written archive from its start,
                // including the end record.
                fs.Position = 0;
                // leaveOpen is true, so the zip writes its central directory on dispose and the
                // outer using then closes fs. New entries go after the mimetype entry, which stays
                // first.
                using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Update, true))
                {
                    // Each entry is closed before the next one is created, with the XML
                    // declaration put in front of its content.
                    Action<string, string> add = (name, content) =>
                    {
                        using (Stream s = zip.CreateEntry(name).Open())
                        {
                            byte[] bytes = utf8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + content);
                            s.Write(bytes, 0, bytes.Length);
                        }
                    };
                    add("META-INF/container.xml", "<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\">\n"
                        + "<rootfiles><rootfile full-path=\"content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles>\n</container>");
                    for (int i = 0; i < chapters.Count; i++)
                    {
                        // Ids come from the list position, not Offset, so they run chapter1,
                        // chapter2 and so on with no gaps.
                        string id = "chapter" + (i + 1);
                        string ctitle = Xml(chapters[i].Key.Title);
                        StringBuilder page = new StringBuilder("<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"zh-CN\">\n<head><title>");
                        page.Append(ctitle).Append("</title></head>\n<body>\n<h2>").Append(ctitle).Append("</h2>\n");
                        // FilterText leaves &nbsp; entities as text, so they are decoded before
                        // escaping; each non-blank line becomes a paragraph.
                        string text = System.Net.WebUtility.HtmlDecode(LocalManage.FilterText(chapters[i].Value));
                        foreach (string line in text.Split('\n'))
                        {
                            // Trimming \r handles CRLF text. Also trimming no-break and full-width
                            // spaces drops the indentation.
                            string p = line.Trim(' ', '\t', '\r', '\u00a0', '\u3000');
                            if (p.Length > 0)
                            {
                                page.Append("<p>").Append(Xml(p)).Append("</p>\n");
                            }
                        }
                        add(id + ".xhtml", page.Append("</body>\n</html>").ToString());
                        // The manifest, spine and nav entries are built in the same loop, so all
                        // three follow the page order; playOrder starts at 1.
                        manifest.AppendFormat("<item id=\"{0}\" href=\"{0}.xhtml\" media-type=\"application/xhtml+xml\"/>\n", id);
                        spine.AppendFormat("<itemref idref=\"{0}\"/>\n", id);
                        nav.AppendFormat("<navPoint id=\"nav{0}\" playOrder=\"{0}\"><navLabel><text>{1}</text></navLabel><content src=\"{2}.xhtml\"/></navPoint>\n", i + 1, ctitle, id);
                    }
                    // content.opf is written after the loop because it embeds the manifest and
                    // spine. Its name matches the container's full-path.
                    add("content.opf", "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"BookId\">\n"
                        + "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:opf=\"http://www.idpf.org/2007/opf\">\n"
                        + "<dc:title>" + title + "</dc:title>\n<dc:creator opf:role=\"aut\">" + Xml(book.Author) + "</dc:creator>\n"
                        + "<dc:identifier id=\"BookId\">" + md + "</dc:identifier>\n<dc:language>zh-CN</dc:language>\n</metadata>\n"
                        + "<manifest>\n<item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>\n" + manifest + "</manifest>\n"
                        + "<spine toc=\"ncx\">\n" + spine + "</spine>\n</package>");
                    // The "ncx" item id in the manifest is what the spine's toc attribute refers
                    // to.
                    add("toc.ncx", "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\">\n"
                        + "<head><meta name=\"dtb:uid\" content=\"" + md + "\"/><meta name=\"dtb:depth\" content=\"1\"/></head>\n"
                        + "<docTitle><text>" + title + "</text></docTitle>\n<navMap>\n" + nav + "</navMap>\n</ncx>");
                }
            }
        }

        private static Font UIFont()
        {
            return new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
        }

        /// <summary>
        /// Each radio button sits at y 22 inside its group box, in column 20 or 180.
        /// </summary>
        private static SkinRadioButton NewRadio(string name, string text, int x)
        {
            SkinRadioButton rb = new SkinRadioButton();
            rb.AutoSize = true;
            rb.BackColor = Color.Transparent;
            rb.Font = UIFont();
            rb.Location = new Point(x, 22);
            rb.Name = name;
            rb.Text = text;
            rb.UseVisualStyleBackColor = false;
            return rb;
        }

        private static SkinGroupBox NewGroup(string name, string text, int y, params Control[] items)
        {
            SkinGroupBox gb = new SkinGroupBox();
            gb.BackColor = Color.Transparent;
            gb.BorderColor = Color.Gainsboro;
            gb.Controls.AddRange(items);
            gb.Location = new Point(12, y);
            gb.Name = name;
            gb.RectBackColor = Color.White;
            // The boxes stand at y 34, 94 and 154 and are 52 tall, leaving 8-pixel gaps.
            gb.Size = new Size(335, 52);
            gb.Text = text;
            gb.TitleBorderColor = Color.Transparent;
            gb.TitleRectBackColor = Color.White;
            return gb;
        }

        private static SkinButton NewButton(string name, string text, int x, int y, bool blue)
        {
            SkinButton btn = new SkinButton();
            btn.BackColor = Color.Transparent;
            btn.Cursor = Cursors.Hand;
            btn.DrawType = DrawStyle.Img;
            btn.Font = UIFont();
            // The blue style, with white text, is used only for the export button.
            btn.ForeColor = blue ? Color.White : Color.FromArgb(79, 94, 118);
            btn.DownBack = blue ? Properties.Resources.Btn_Blue_Press : Properties.Resources.Btn_Gray_Press;
            btn.MouseBack = blue ? Properties.Resources.Btn_Blue_Hover : Properties.Resources.Btn_Gray_Hover;
            btn.NormlBack = blue ? Properties.Resources.Btn_Blue_Normal : Properties.Resources.Btn_Gray_Normal;
            btn.Location = new Point(x, y);
            btn.Name = name;
            btn.Radius = 6;
            btn.Size = new Size(55, 24);
            btn.Text = text;
            btn.UseVisualStyleBackColor = false;
            return btn;
        }

        private static SkinLabel NewLabel(string name, string text, int x, int y)
        {
            SkinLabel lb = new SkinLabel();
            lb.AutoSize = true;
            lb.BackColor = Color.Transparent;
            lb.Font = UIFont();
            lb.Location = new Point(x, y);
            lb.Name = name;
            lb.Text = text;
            return lb;
        }

        private void InitializeComponent()
        {
            // Each pair of radio buttons sits in its own group box, so each choice is exclusive
            // only within its pair.
            this.rbTxt = NewRadio("rbTxt", "TXT文本", 20);
            this.rbEpub = NewRadio("rbEpub", "EPUB电子书", 180);
            this.rbKeepText = NewRadio("rbKeepText", "保留原文", 20);
            this.rbFilterText = NewRadio("rbFilterText", "过滤排版", 180);
            this.rbOneFile = NewRadio("rbOneFile", "整本一个文件", 20);
            this.rbFilePerChapter = NewRadio("rbFilePerChapter", "每章一个文件", 180);
            this.gbFormat = NewGroup("gbFormat", "导出格式", 34, this.rbTxt, this.rbEpub);
            this.gbText = NewGroup("gbText", "TXT正文", 94, this.rbKeepText, this.rbFilterText);
            this.gbMode = NewGroup("gbMode", "TXT文件", 154, this.rbOneFile, this.rbFilePerChapter);
            this.lblBook = NewLabel("lblBook", "", 12, 10);
            this.lblPath = NewLabel("lblPath", "导出目录", 12, 220);
            this.lblMessage = NewLabel("lblMessage", "", 12, 252);
            this.lblMessage.AutoSize = false;
            this.lblMessage.ForeColor = Color.FromArgb(238, 93, 93);
            this.lblMessage.Size = new Size(335, 38);
            this.txtPath = new TextBox();
            this.txtPath.Font = UIFont();
            this.txtPath.Location = new Point(72, 217);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new Size(212, 23);
            this.btnBrowse = NewButton("btnBrowse", "浏览", 292, 216, false);
            this.btnExport = NewButton("btnExport", "导出", 230, 296, true);
            this.btnClose = NewButton("btnClose", "关闭", 292, 296, false);
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.rbTxt.CheckedChanged += new EventHandler(this.rbTxt_CheckedChanged);
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.btnExport.Click += new EventHandler(this.btnExport_Click);
            this.skinPanel1 = new SkinPanel();
            this.skinPanel1.SuspendLayout();
            this.SuspendLayout();
            this.skinPanel1.BackColor = Color.White;
            this.skinPanel1.Controls.AddRange(new Control[] { this.lblBook, this.gbFormat, this.gbText, this.gbMode, this.lblPath, this.txtPath, this.btnBrowse, this.lblMessage, this.btnExport, this.btnClose });
            this.skinPanel1.Dock = DockStyle.Fill;
            this.skinPanel1.Name = "skinPanel1";
            // 
            // ExportFile
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(77, 145, 223);
            this.CancelButton = this.btnClose;
            this.CaptionFont = new Font("微软雅黑", 10F);
            this.CaptionHeight = 30;
            this.ClientSize = new Size(360, 332);
            this.CloseDownBack = Properties.Resources.Btn_Close_3;
            this.CloseMouseBack = Properties.Resources.Btn_Close_2;
            this.CloseNormlBack = Properties.Resources.Btn_Close_1;
            this.ControlBoxOffset = new Point(8, 8);
            this.Controls.Add(this.skinPanel1);
            this.EffectCaption = CCWin.TitleType.Both;
            this.EffectWidth = 1;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFile";
            this.Shadow = true;
            this.ShadowWidth = 5;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "导出Txt|Epub格式";
            this.TitleOffset = new Point(0, -1);
            this.Load += new EventHandler(this.ExportFile_Load);
            this.skinPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
