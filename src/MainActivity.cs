/*
 * Android launcher activity that hosts the MAUI app with the splash theme, keeps one top instance,
 * and handles the listed configuration changes without being recreated.
 */
using Android.App;
using Android.Content.PM;
using Microsoft.Maui;

namespace WeldaNia.Mobile;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true,
    LaunchMode = LaunchMode.SingleTop,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
        | ConfigChanges.UiMode | ConfigChanges.ScreenLayout
        | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
