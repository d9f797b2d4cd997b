/*
 * Launcher activity that shows the splash theme, then starts MainActivity on resume; NoHistory
 * keeps it out of the back stack.
 */
using Android.App;
using AndroidX.AppCompat.App;

namespace DocuApp.Droid.Services
{
    [Activity(Label = "DocuAPP", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            StartActivity(typeof(MainActivity));
        }
    }
}
