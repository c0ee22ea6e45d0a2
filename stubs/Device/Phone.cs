// Stand-in for the phone (host), which does not exist here: it does only what the platform does.
// It starts the app through MauiProgram, shows its window, shell and pages with do-nothing
// handlers, sends Appearing, realises list items from their templates, answers dialogs from the
// input, backs Preferences, SecureStorage, FileSystem and Launcher with files under
// WELDANIA_DEVICE_DIR, draws the current screen as text and takes typed taps (shared/DESIGN.md).
using System.Collections;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using WeldaNia.Mobile;

namespace WeldaNia.Device;

public class Phone
{
    private readonly TextReader _input;
    private readonly TextWriter _output;
    private readonly MauiContext _context;
    private readonly ConditionalWeakTable<object, View> _realised = new();
    private readonly List<(Element element, string[] texts, bool fillable)> _numbered = new();
    private readonly HashSet<object> _watched = new();
    private string _lastLabel = string.Empty;

    public Window Window { get; }
    public Shell Shell => (Shell)Window.Page!;
    public Page? Shown { get; private set; }

    public static void Main() => Start(Console.In, Console.Out).Run();

    private Phone(TextReader input, TextWriter output)
    {
        _input = input;
        _output = output;
        var folder = Directory.CreateDirectory(Environment.GetEnvironmentVariable("WELDANIA_DEVICE_DIR")
            ?? Path.Combine(Path.GetTempPath(), "weldania-device")).FullName;

        DispatcherProvider.SetCurrent(new InlineDispatcher());
        Platform.SetDefault(typeof(Preferences), "SetDefault", new DevicePreferences(new FileStore(Path.Combine(folder, "preferences.json"))));
        Platform.SetDefault(typeof(SecureStorage), "SetDefault", new DeviceSecureStorage(new FileStore(Path.Combine(folder, "secure.json"))));
        Platform.SetDefault(typeof(FileSystem), "SetCurrent", new DeviceFileSystem(folder));
        Platform.SetDefault(typeof(Launcher), "SetDefault", new DeviceLauncher(output));

        var mauiApp = MauiProgram.CreateMauiApp();
        _context = new MauiContext(new DeviceServices(mauiApp.Services, Answer));
        var app = mauiApp.Services.GetRequiredService<IApplication>();
        Window = (Window)app.CreateWindow(new ActivationState(_context));
        Attach(new NullWindowHandler(), Window);
        Attach(new NullViewHandler(), Shell);
        ((IWindow)Window).Activated();
    }

    /// <summary>Starts the app and shows its first page; the tests start it here too.</summary>
    public static Phone Start(TextReader input, TextWriter output)
    {
        var phone = new Phone(input, output);
        phone.Settle();
        return phone;
    }

    /// <summary>Reads commands until "quit" or the end of the input, drawing after each.</summary>
    public void Run()
    {
        Draw();
        while (_input.ReadLine() is { } line && line.Trim() != "quit")
        {
            try
            {
                Execute(line.Trim());
            }
            catch (Exception ex)
            {
                // A failed command is printed and the loop goes on, where the same exception on a
                // phone's UI thread would end the app.
                _output.WriteLine($"(error: {ex.Message})");
            }
            Settle();
            Draw();
        }
    }

    /// <summary>
    /// Shows the shell's current page (Appearing on each change) and waits until its view model
    /// runs no async command and is not loading.
    /// </summary>
    public void Settle()
    {
        var deadline = DateTime.Now.AddSeconds(30);
        for (var quiet = 0; quiet < 3 && DateTime.Now < deadline; Thread.Sleep(20))
        {
            var page = CurrentPage();
            if (page != Shown)
            {
                Shown = page;
                if (page.Handler == null)
                    Attach(new NullViewHandler(), page);
                _watched.Add(page);
                ((IPageController)page).SendAppearing();
                quiet = 0;
                continue;
            }
            quiet = _watched.Any(p => Busy(((Page)p).BindingContext)) ? 0 : quiet + 1;
        }
        _watched.RemoveWhere(p => p != Shown);
    }

    private Page CurrentPage()
    {
        var stack = Shell.Navigation.NavigationStack;
        if (stack.Count > 1 && stack[^1] is { } pushed)
            return pushed;
        return ((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
    }

    private static bool Busy(object? viewModel) =>
        viewModel != null && (viewModel.GetType().GetProperty("IsLoading")?.GetValue(viewModel) is true
            || viewModel.GetType().GetProperties()
                .Where(p => typeof(IAsyncRelayCommand).IsAssignableFrom(p.PropertyType))
                .Any(p => ((IAsyncRelayCommand?)p.GetValue(viewModel))?.IsRunning == true));

    private void Attach(IElementHandler handler, IElement element)
    {
        handler.SetMauiContext(_context);
        handler.SetVirtualView(element);
    }

    /// <summary>
    /// A DisplayAlert is answered by the next input line: "si" or "sí" in any letter case gives
    /// true, anything else, or the end of the input, gives false, where a real phone waits for a
    /// button tap.
    /// </summary>
    private bool Answer(string title, string message)
    {
        _output.WriteLine($"** {title}: {message} (si / no)");
        var line = _input.ReadLine()?.Trim().ToLowerInvariant();
        return line is "si" or "sí";
    }

    public void Execute(string command)
    {
        if (command == "back")
        {
            if (Shell.Navigation.NavigationStack.Count > 1)
                Shell.GoToAsync("..");
        }
        else if (command.StartsWith("tab "))
        {
            var tab = ((TabBar)Shell.Items.OfType<TabBar>().First()).Items
                .First(t => t.Title.Equals(command[4..].Trim(), StringComparison.OrdinalIgnoreCase));
            Shell.GoToAsync("//" + tab.CurrentItem.Route);
        }
        else if (command.Split('=', 2) is [var field, var value])
        {
            Fill(Find(true, field.Trim()), value.Trim());
        }
        else
        {
            Activate(Find(false, command.StartsWith("tap ") ? command[4..].Trim() : command));
        }
    }

    /// <summary>By number, by text (exact first, then contained) or "k:text" for the k-th match.</summary>
    private Element Find(bool fillable, string target)
    {
        if (int.TryParse(target, out var n) && n >= 1 && n <= _numbered.Count)
            return _numbered[n - 1].element;
        var nth = 1;
        if (target.Split(':', 2) is [var k, var rest] && int.TryParse(k, out nth))
            target = rest;
        else
            nth = 1;
        var candidates = _numbered.Where(c => c.fillable == fillable).ToList();
        var matches = candidates.Where(c => c.texts.Any(t => t.Equals(target, StringComparison.OrdinalIgnoreCase))).ToList();
        if (matches.Count < nth)
            matches = candidates.Where(c => c.texts.Any(t => t.Contains(target, StringComparison.OrdinalIgnoreCase))).ToList();
        return matches.Count >= nth ? matches[nth - 1].element : throw new InvalidOperationException($"nada coincide con '{target}'");
    }

    private void Activate(Element element)
    {
        switch (element)
        {
            case Button button when button.IsEnabled:
                ((IButtonController)button).SendClicked();
                break;
            case MenuItem item:
                ((IMenuItemController)item).Activate();
                break;
            case CheckBox checkBox:
                checkBox.IsChecked = !checkBox.IsChecked;
                break;
        }
    }

    private static void Fill(Element element, string value)
    {
        switch (element)
        {
            case InputView input:
                input.Text = value;
                break;
            case Picker picker:
                var index = picker.Items.ToList().FindIndex(i => i.Equals(value, StringComparison.OrdinalIgnoreCase));
                picker.SelectedIndex = index >= 0 ? index : throw new InvalidOperationException($"'{value}' no está en la lista");
                break;
            case DatePicker date:
                date.Date = value.Length == 0 ? null
                    : DateTime.ParseExact(value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                break;
        }
    }

    /// <summary>Tabs, title, toolbar items, then each visible element a line.</summary>
    public void Draw()
    {
        _numbered.Clear();
        _lastLabel = string.Empty;
        _output.WriteLine(new string('-', 60));
        if (Shell.CurrentItem is TabBar tabs)
            _output.WriteLine(string.Join(" | ", tabs.Items.Select(t => t == tabs.CurrentItem ? $"<{t.Title}>" : t.Title)));
        _output.WriteLine($"== {(string.IsNullOrEmpty(Shown?.Title) ? Shell.CurrentItem.CurrentItem.Title : Shown.Title)} ==");
        foreach (var item in Shown?.ToolbarItems ?? new List<ToolbarItem>())
            Tappable(item, item.Text);
        Walk((Shown as ContentPage)?.Content);
        _output.WriteLine("> ");
    }

    private void Walk(Element? element)
    {
        if (element == null || element is VisualElement { IsVisible: false })
            return;
        switch (element)
        {
            case Label label:
                _lastLabel = label.FormattedText?.ToString() ?? label.Text ?? string.Empty;
                if (_lastLabel.Length > 0)
                    _output.WriteLine(_lastLabel);
                return;
            case Button button:
                Tappable(button, button.Text + (button.IsEnabled ? "" : " (inactivo)"));
                return;
            case CheckBox checkBox:
                Tappable(checkBox, (checkBox.IsChecked ? "[x] " : "[ ] ") + _lastLabel);
                return;
            case Entry entry:
                Fillable(entry, entry.Placeholder,
                    entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text);
                return;
            case InputView input:
                Fillable(input, input.Placeholder, input.Text);
                return;
            case Picker picker:
                Fillable(picker, picker.Title, picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "");
                return;
            case DatePicker date:
                Fillable(date, _lastLabel, date.Date?.ToString("dd/MM/yyyy"));
                return;
            case ActivityIndicator indicator:
                if (indicator.IsRunning)
                    _output.WriteLine("(cargando...)");
                return;
            case BoxView box:
                _output.WriteLine($"■ {box.Color?.ToArgbHex()}");
                return;
            case Image image:
                if (image.Source is UriImageSource uri)
                    _output.WriteLine($"[imagen {uri.Uri}]");
                return;
            case SwipeView swipe:
                Walk(swipe.Content);
                foreach (var item in swipe.RightItems.Concat(swipe.LeftItems).OfType<SwipeItem>())
                    Tappable(item, item.Text);
                return;
            case ItemsView list:
                var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                foreach (var item in items)
                    Walk(Realise(list, item));
                if (items.Count == 0 && list.EmptyView is string empty)
                    _output.WriteLine(empty);
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Walk(child);
    }

    /// <summary>An item's view from the list's template, with the list as its parent.</summary>
    private View Realise(ItemsView list, object item)
    {
        // Each item object gets its view once and keeps it while the item lives, so the same view
        // is drawn for it every time, unlike CollectionView, which recycles views among items as
        // they scroll.
        if (_realised.TryGetValue(item, out var view))
            return view;
        var template = list.ItemTemplate is DataTemplateSelector selector
            ? selector.SelectTemplate(item, list)
            : list.ItemTemplate;
        view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
        view.BindingContext = item;
        view.Parent = list;
        _realised.Add(item, view);
        return view;
    }

    private void Tappable(Element element, string text)
    {
        _numbered.Add((element, new[] { text }, false));
        _output.WriteLine($"[{_numbered.Count}] {text}");
    }

    private void Fillable(Element element, string? label, string? value)
    {
        _numbered.Add((element, new[] { label ?? "", _lastLabel }, true));
        _output.WriteLine($"[{_numbered.Count}] {label}: {value}");
    }
}
