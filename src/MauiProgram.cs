/*
 * Builds the MAUI app host. It registers App and the Community Toolkit, then runs the autofill
 * setup. Services are registered as singletons, so every page shares one instance and its state.
 * View models and pages are transient, so each resolution builds a new object.
 */
using CommunityToolkit.Maui;
using WeldaNia.Mobile.Services;
using WeldaNia.Mobile.ViewModels;
using WeldaNia.Mobile.Views;

namespace WeldaNia.Mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();

        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit();

        // This call runs before Build, while the builder is still being configured.
        AutofillHelper.SetupAutofill();

        // Services (Singletons — una instancia compartida en toda la app)
        builder.Services.AddSingleton<AuthService>();
        builder.Services.AddSingleton<MovimientosService>();
        builder.Services.AddSingleton<CategoriasService>();
        builder.Services.AddSingleton<InventarioService>();
        builder.Services.AddSingleton<PerfilService>();
        builder.Services.AddSingleton<ReportesService>();

        // ViewModels
        builder.Services.AddTransient<LoginViewModel>();
        // Being transient, a view model's fields are lost when it is resolved again, so state that
        // must survive between pages belongs in a singleton service.
        builder.Services.AddTransient<MovimientosListViewModel>();
        builder.Services.AddTransient<MovimientoFormViewModel>();
        builder.Services.AddTransient<InventarioListViewModel>();
        builder.Services.AddTransient<InventarioFormViewModel>();
        builder.Services.AddTransient<PerfilViewModel>();
        builder.Services.AddTransient<ReportesViewModel>();

        // Pages
        builder.Services.AddTransient<LoginPage>();
        // Registering the pages lets the container build them and supply their constructor
        // arguments.
        builder.Services.AddTransient<MovimientosListPage>();
        builder.Services.AddTransient<MovimientoFormPage>();
        builder.Services.AddTransient<InventarioListPage>();
        builder.Services.AddTransient<InventarioFormPage>();
        builder.Services.AddTransient<PerfilPage>();
        builder.Services.AddTransient<ReportesPage>();

        // Services registered after Build are not added to the container.
        return builder.Build();
    }
}
