/*
 * Builds the app's Shell navigation in code. The login page is added as the first shell item, and
 * a tab bar routed "MainTabs" follows with four tabs (Movimientos, Inventario, Reportes, Perfil),
 * each hosting one page. The two form pages are not in the visual hierarchy; they are registered
 * as routes so they can be pushed by name.
 */
namespace WeldaNia.Mobile;

public class AppShell : Shell
{
    public AppShell()
    {
        // As the first item, the login page is the one Shell shows at startup.
        Items.Add(new ShellContent
        {
            Title = "Login",
            Route = "LoginPage",
            ContentTemplate = new DataTemplate(typeof(Views.LoginPage))
        });

        var tabBar = new TabBar { Route = "MainTabs" };

        var tabMovimientos = new Tab { Title = "Movimientos", Route = "TabMovimientos" };
        tabMovimientos.Items.Add(new ShellContent
        {
            Title = "Movimientos",
            Route = "MovimientosListPage",
            ContentTemplate = new DataTemplate(typeof(Views.MovimientosListPage))
        });

        var tabInventario = new Tab { Title = "Inventario", Route = "TabInventario" };
        tabInventario.Items.Add(new ShellContent
        {
            Title = "Inventario",
            Route = "InventarioListPage",
            ContentTemplate = new DataTemplate(typeof(Views.InventarioListPage))
        });

        var tabReportes = new Tab { Title = "Reportes", Route = "TabReportes" };
        tabReportes.Items.Add(new ShellContent
        {
            Title = "Reportes",
            Route = "ReportesPage",
            ContentTemplate = new DataTemplate(typeof(Views.ReportesPage))
        });

        var tabPerfil = new Tab { Title = "Perfil", Route = "TabPerfil" };
        tabPerfil.Items.Add(new ShellContent
        {
            Title = "Perfil",
            Route = "PerfilPage",
            ContentTemplate = new DataTemplate(typeof(Views.PerfilPage))
        });

        // Tabs appear on the bar in the order they are added here.
        tabBar.Items.Add(tabMovimientos);
        tabBar.Items.Add(tabInventario);
        tabBar.Items.Add(tabReportes);
        tabBar.Items.Add(tabPerfil);

        Items.Add(tabBar);

        // The route names used here must not repeat those of the shell items above.
        Routing.RegisterRoute("MovimientoFormPage", typeof(Views.MovimientoFormPage));
        Routing.RegisterRoute("InventarioFormPage", typeof(Views.InventarioFormPage));
    }
}
