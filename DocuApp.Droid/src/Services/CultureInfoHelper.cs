/*
 * Exposes .NET culture lookup, and reading or setting the current thread's culture, to shared code
 * through ICultureInfoHelper.
 */
using DocuApp.Interfaces;
using System.Globalization;
using System.Threading;

[assembly: Xamarin.Forms.Dependency(typeof(DocuApp.Droid.Services.CultureInfoHelper))]

namespace DocuApp.Droid.Services
{
    public class CultureInfoHelper : ICultureInfoHelper
    {
        public CultureInfo GetCultureInfo(string name)
        {
            return CultureInfo.GetCultureInfo(name);
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return Thread.CurrentThread.CurrentCulture;
        }

        public void SetThreadCultureInfo(CultureInfo cultureInfo)
        {
            // This sets both the formatting culture and the UI culture, but only for the calling
            // thread; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
