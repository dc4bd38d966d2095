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
			System.Threading.Mutex complex = new System.Threading.Mutex(true, Application.ProductName, out createdNew);
			bool instance = createdNew;
			if(instance)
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
				complex.ReleaseMutex();
			}
			else
			{
				Application.Exit();
			}
			complex.Dispose();
		}
		private static void SetUserFontEnabled()
		{
			List<FontFamily> FontList = new List<FontFamily>(FontFamily.Families);//可用字体库
			int index = FontList.FindIndex(delegate(FontFamily b)
			   {
				   return (b.Name == StringTable.LookupTable.VFrKCi2oL1(4676));
			   });
			// IsBusy only records whether the first looked-up font is installed.
			Downloader.BookDownloader.IsBusy = index >= 0;
			index = FontList.FindIndex(delegate(FontFamily b)
			{
				return (b.Name == Downloader.BookDownloader.InitialText);
			});
			// When the font named by InitialText is not installed, it is replaced by the second
			// looked-up name.
			if (index < 0)
				Downloader.BookDownloader.InitialText = StringTable.LookupTable.VFrKCi2oL1(4668);
		}
	}
}
