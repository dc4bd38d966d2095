using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LayeredSkin.Controls;
using LayeredSkin.DirectUI;
using MelneVik;
using Xunit;

// LocalManage keeps the shelf in static state fixed to one working folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One temporary working folder for the whole run, set before LocalManage is first touched
    /// (its paths are fixed from the working folder then). Reset empties the shelf and the settings.
    /// </summary>
    internal static class TestEnv
    {
        internal static readonly string Dir;

        static TestEnv()
        {
            Dir = Path.Combine(Path.GetTempPath(), "youbook-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
            // Mono may have set LocalManage's static paths already, from the folder the run started
            // in (a test method that reads LocalManage triggers it): point them at this folder.
            string started = LocalManage.Path_base;
            foreach (FieldInfo f in typeof(LocalManage).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.Name.StartsWith("Path_") && f.FieldType == typeof(string))
                    f.SetValue(null, ((string)f.GetValue(null)).Replace(started, Dir + "\\"));
            }
        }

        internal static void Reset()
        {
            Directory.SetCurrentDirectory(Dir);
            LocalManage.Books.Clear();
            foreach (string sub in new[] { "Books", "Export" })
            {
                if (Directory.Exists(Path.Combine(Dir, sub))) Directory.Delete(Path.Combine(Dir, sub), true);
            }
            File.Delete(Path.Combine(Dir, "YouBook.ini"));
            LocalManage.Cfg = new IniCfg();
            LocalManage.loadCfg();
            foreach (StatusBarInfo s in LocalManage.StatusList)
            {
                s.allCount = 0;
                s.finishCount = 0;
            }
        }

        internal static string BookDir(Book b)
        {
            return Path.Combine(Dir, "Books", b.BKey);
        }

        /// <summary>
        /// A shelf book with chapters 1..n (texts saved when downloaded is true), stored on disk.
        /// </summary>
        internal static Book AddBook(string md, string title, string type, int chapters, bool downloaded)
        {
            Book b = new Book { MD = md, Title = title, Type = type, Author = "作者" + md, Status = "Serialize" };
            for (int i = 1; i <= chapters; i++)
            {
                Chapter c = new Chapter { Title = title + "第" + i + "章", CMD = md + "-c" + i, Url = md + "-u" + i, Offset = i };
                if (downloaded)
                {
                    c.DownTicks = DateTime.Now.Ticks;
                    LocalManage.saveChapterByKey(b.BKey, i.ToString(), "<p>" + title + "正文" + i + "</p><br/>第二段" + i);
                }
                b.ChapterList.Add(c);
            }
            b.ChapterNum = chapters;
            b.ChapterTitle = chapters > 0 ? b.ChapterList[chapters - 1].Title : "";
            LocalManage.Books.Add(b);
            LocalManage.saveCsByKey(b.BKey, b.ChapterList);
            LocalManage.SaveBooks();
            return b;
        }

        internal static void WaitFor(Func<bool> condition, int ms = 20000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) throw new TimeoutException("condition not met in " + ms + " ms");
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>
    /// The stand-in book service on a free port, with its own copy of the catalogue so a test can
    /// add chapters; WebRequest.DefaultWebProxy points at it while it runs.
    /// </summary>
    internal sealed class BookService : IDisposable
    {
        readonly Process process;
        internal readonly string Catalogue;
        internal readonly int Port;

        internal BookService()
        {
            string root = FindRoot();
            Catalogue = Path.Combine(TestEnv.Dir, "catalogue-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(root, "stubs", "catalogue.json"), Catalogue);
            ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "book_service.py") + "\" 0 \"" + Catalogue + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            process = Process.Start(psi);
            string line = process.StandardOutput.ReadLine();
            Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "YouBook.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// One user-interface thread for all window tests, running a message loop; Do runs code on it
    /// and waits, so pool threads can post to the windows while a test waits.
    /// </summary>
    internal static class Ui
    {
        static Form host;

        /// <summary>
        /// The thread is started on first use; its code touches no field of this class, which is
        /// still being initialised while it starts.
        /// </summary>
        static Form Host
        {
            get
            {
                lock (typeof(Ui))
                {
                    if (host == null)
                    {
                        Form form = null;
                        ManualResetEvent ready = new ManualResetEvent(false);
                        Thread thread = new Thread(() =>
                        {
                            form = new Form();
                            IntPtr handle = form.Handle;
                            ready.Set();
                            Application.Run();
                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                        ready.WaitOne();
                        host = form;
                    }
                    return host;
                }
            }
        }

        internal static void Do(Action action)
        {
            Exception error = null;
            Host.Invoke((MethodInvoker)delegate
            {
                try { action(); } catch (Exception e) { error = e; }
            });
            if (error != null) throw new InvalidOperationException("on the UI thread: " + error.Message, error);
        }

        internal static T Get<T>(Func<T> f)
        {
            T result = default(T);
            Do(() => result = f());
            return result;
        }

        /// <summary>
        /// Starts code on the UI thread without waiting (for ShowDialog, which blocks there).
        /// </summary>
        internal static void Post(Action action)
        {
            Host.BeginInvoke((MethodInvoker)delegate { action(); });
        }

        internal static void WaitFor(Func<bool> condition, int ms = 20000)
        {
            TestEnv.WaitFor(() => Get(condition), ms);
        }

        /// <summary>
        /// Creates and shows the main window on the UI thread, and waits for its shelf.
        /// </summary>
        internal static YouBook.MainFrm ShowMain()
        {
            YouBook.MainFrm main = null;
            Do(() => { main = new YouBook.MainFrm(); main.Show(); });
            WaitFor(() => main.ShownInterface == 1);
            return main;
        }

        /// <summary>
        /// Moves the pointer onto a control of a list box and clicks it (clicks 1) or double
        /// clicks it (2), the way the list box receives real mouse input. Call on the UI thread.
        /// </summary>
        internal static void Click(LayeredListBox box, DuiBaseControl control, int clicks = 1)
        {
            box.RefreshList();
            int x = control.Width / 2, y = control.Height / 2 + box.ListTop;
            for (DuiBaseControl c = control; c != null; c = c.Parent)
            {
                x += c.Location.X;
                y += c.Location.Y;
            }
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0);
            Invoke(box, "OnMouseMove", e);
            Invoke(box, clicks == 2 ? "OnMouseDoubleClick" : "OnMouseClick", e);
        }

        static void Invoke(Control target, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
        }

        /// <summary>
        /// A private or internal field of a window or control, by name.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
