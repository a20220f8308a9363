// Stand-in for AvalonDock's ThemeFactory: adds the theme's resource dictionary to the application.
using System;
using System.Windows;

namespace AvalonDock
{
    public static class ThemeFactory
    {
        public static void ChangeTheme(Uri themeUri)
        {
            Application.Current?.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = themeUri });
        }
    }
}
