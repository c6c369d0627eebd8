/*
 * Declares the Android launcher activity that hosts the MAUI app, opening on the splash theme and
 * not recreated on the listed configuration changes.
 */
using Android.App;
using Android.Content.PM;

namespace JalsaVan;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    
}
