using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace YouBook.Startup
{
	internal static class StartupHelper
	{
		internal static void StartApplication()
		{
			bool createdNew;
			// The mutex is created already owned and named by the product name, so createdNew is
			// false when another copy holds it and this copy exits.
			System.Threading.Mutex mutex = new System.Threading.Mutex(true, Application.ProductName, out createdNew);
			if(createdNew)
			{
				Application.EnableVisualStyles();
				Application.DoEvents();
				// Fonts are settled before the forms are built.
				SetUserFontEnabled();
				MelneVik.LocalManage.loadCfg();
				YouBook.MainFrm MainForm = new YouBook.MainFrm();
				YouBook.SplashForm SplashForm = new YouBook.SplashForm();
				YouBook.SplashApplicationContext context = new YouBook.SplashApplicationContext(MainForm, SplashForm, 0);
				Application.Run(context);
				// Released only once the program ends, which also keeps the mutex alive while it runs.
				mutex.ReleaseMutex();
			}
			else
			{
				Application.Exit();
			}
			mutex.Dispose();
		}
		private static void SetUserFontEnabled()
		{
			List<FontFamily> FontList = new List<FontFamily>(FontFamily.Families);//可用字体库
			int index = FontList.FindIndex(delegate(FontFamily b)
			   {
				   return (b.Name == StringTable.LookupTable.VFrKCi2oL1(4676));
			   });
			Downloader.BookDownloader.IsFontInstalled = index >= 0;
			index = FontList.FindIndex(delegate(FontFamily b)
			{
				return (b.Name == Downloader.BookDownloader.FontName);
			});
			// When the font named by FontName is not installed, it is replaced by the second
			// looked-up name.
			if (index < 0)
				Downloader.BookDownloader.FontName = StringTable.LookupTable.VFrKCi2oL1(4668);
		}
	}
}
