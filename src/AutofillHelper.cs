namespace WeldaNia.Mobile;

/// <summary>
/// Lets the platform's password manager offer and save the sign-in. Only Android has an autofill
/// service; elsewhere both calls do nothing.
/// </summary>
public static class AutofillHelper
{
    public static void SetupAutofill()
    {
#if ANDROID
        Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Autofill", (handler, view) =>
        {
            if (view is Entry entry && handler.PlatformView is Android.Views.View platformView)
            {
                platformView.ImportantForAutofill = Android.Views.ImportantForAutofill.Yes;
                platformView.SetAutofillHints(entry.IsPassword
                    ? Android.Views.View.AutofillHintPassword
                    : Android.Views.View.AutofillHintUsername);
            }
        });
#endif
    }

    public static void CommitAutofill()
    {
#if ANDROID
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        var manager = activity?.GetSystemService(Java.Lang.Class.FromType(typeof(Android.Views.Autofill.AutofillManager)))
            as Android.Views.Autofill.AutofillManager;
        manager?.Commit();
#endif
    }
}
