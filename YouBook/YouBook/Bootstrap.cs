/*
 * The STA-thread entry point hands all startup to StartupHelper; this file also declares a refresh
 * callback delegate and a static string-to-index lookup table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using YouBook.Startup;

namespace YouBook
{
    public delegate void RefreshCallback(string key, params object[] data);
}

internal class Bootstrap
{
    [MethodImpl(MethodImplOptions.NoInlining), STAThread]
    private static void Main()
    {
        StartupHelper.StartApplication();
    }
}

internal class Lookups
{
    internal static Dictionary<string, int> KeyIndexes = null;
}
