/*
 * Holds two directory paths computed once, when the class is first used: the public Downloads
 * folder and the .NET ApplicationData folder. Because they are read only at that point, both
 * values stay fixed for the rest of the process.
 */
namespace DocuApp.Droid
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;

    using DocuApp.Interfaces;

    static class StaticValues
    {
        public static readonly string PublicDownloadsDirectoryPath = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;

        public static readonly string AppDataDirectoryPath = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData);
    }
}
