/*
 * Checks the monthly report using six movements spread over four months. It looks at the report
 * for the current month and for the previous one, including the carried-over balance and the PDF.
 */
using WeldaNia.Mobile.ViewModels;
using Xunit;

namespace WeldaNia.Mobile.Tests;

public class ReportesTests : AppTest
{
    [Fact]
    public async Task MonthReport_SumsByTypeAndCategory_CarriesEarlierMonths_AndWritesPdf()
    {
        // mes is the first day of last month; Gas falls on day 28 of the month before it and Techo
        // on the last day of mes, so nothing is in the current month.
        var mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
        var lista = await IngresarAsync();
        lista = await RegistrarAsync(lista, "Ingreso", "Colecta", "Colecta", 1000m, mes.AddMonths(-2));
        lista = await RegistrarAsync(lista, "Egreso", "Servicios", "Gas", 200m, mes.AddMonths(-1).AddDays(27));
        lista = await RegistrarAsync(lista, "Ingreso", "Colecta", "Colecta 1", 500m, mes);
        lista = await RegistrarAsync(lista, "Ingreso", "Colecta", "Colecta 2", 250m, mes.AddDays(14));
        lista = await RegistrarAsync(lista, "Ingreso", "Donación", "Donación", 100m, mes.AddDays(20));
        await RegistrarAsync(lista, "Egreso", "Mantenimiento", "Techo", 300m, mes.AddMonths(1).AddDays(-1));

        Phone.Execute("tab Reportes");
        Phone.Settle();
        var reporte = Vm<ReportesViewModel>();
        Assert.False(reporte.HasCategorias);
        Assert.False(reporte.PeriodoCerrado);
        // Carried balance for this month: 1000 − 200 + 500 + 250 + 100 − 300 = 1350.
        Assert.Equal(1350m, reporte.Reporte.SaldoAnterior);

        await Tap(reporte.MesAnteriorCommand);
        Assert.True(reporte.PeriodoCerrado);
        Assert.Equal((850m, 300m, 550m), (reporte.Reporte.TotalIngresos, reporte.Reporte.TotalEgresos, reporte.Reporte.Balance));
        // Previous month: income 500 + 250 + 100 = 850, expense 300, balance 550; carried 1000 −
        // 200 = 800, and 800 + 550 = 1350 in cash.
        Assert.Equal((800m, 1350m), (reporte.Reporte.SaldoAnterior, reporte.Reporte.SaldoEnCaja));
        Assert.Equal(reporte.Reporte.SaldoEnCajaFormatted, reporte.SaldoEnCajaFormatted);
        Assert.Equal(new[] { "Egreso Mantenimiento 300", "Ingreso Colecta 750", "Ingreso Donación 100" },
            reporte.ResumenPorCategoria.Select(c => $"{c.Tipo} {c.Categoria} {c.Total:0}").Order());

        await Tap(reporte.DescargarPdfCommand);
        var path = Path.Combine(DeviceDir, "cache", $"Reporte_{mes.Year}_{mes.Month:00}.pdf");
        Assert.StartsWith("%PDF", File.ReadAllText(path));
    }
}
