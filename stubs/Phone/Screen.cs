// The phone's screen: the page on top shown as text, each thing that can be used with a handle,
// and the toasts, dialogs and file requests that the app raises.
using System.Collections;
using System.Reflection;
using System.Text;
using RGPopup.Maui.Pages;

namespace Phone;

public sealed class Screen
{
    readonly List<Control> controls = new();
    readonly object sync = new();
    TextWriter live;

    /// <summary>Everything shown so far as toasts, in order.</summary>
    public List<string> Toasts { get; } = new();

    /// <summary>What the app handed out of itself: "browser: url", "dialer: number", …</summary>
    public List<string> Opened { get; } = new();

    Dialog dialog;
    FileRequest fileRequest;

    // An answered dialog or file request is gone at once, though its continuation may run later.
    public Dialog Dialog { get => dialog?.Choice.Task.IsCompleted == false ? dialog : null; private set => dialog = value; }

    public FileRequest FileRequest { get => fileRequest?.File.Task.IsCompleted == false ? fileRequest : null; private set => fileRequest = value; }

    public IReadOnlyList<Control> Controls => controls;

    /// <summary>Writes toasts and what leaves the app as they come, for the interactive phone.</summary>
    public void EchoTo(TextWriter writer) => live = writer;

    public void Toast(string text)
    {
        lock (sync) Toasts.Add(text);
        live?.WriteLine($"  (toast) {text}");
    }

    public void Leave(string kind, string what)
    {
        lock (sync) Opened.Add($"{kind}: {what}");
        live?.WriteLine($"  ({kind}) {what}");
    }

    public Task<string> ShowDialog(string title, string message, string[] buttons)
    {
        var dialog = new Dialog(title, message, buttons);
        Dialog = dialog;
        return dialog.Choice.Task.ContinueWith(t =>
        {
            if (Dialog == dialog) Dialog = null;
            return t.Result;
        }, TaskScheduler.Default);
    }

    public Task<FileResult> AskFile(string title)
    {
        var request = new FileRequest(title);
        FileRequest = request;
        return request.File.Task.ContinueWith(t =>
        {
            if (FileRequest == request) FileRequest = null;
            return t.Result;
        }, TaskScheduler.Default);
    }

    /// <summary>Answers an open dialog with its last button and a file request with no file.</summary>
    public void Dismiss()
    {
        Dialog?.Choice.TrySetResult(Dialog.Buttons.LastOrDefault());
        FileRequest?.Answer(null);
    }

    /// <summary>The page as text. Must run on the UI thread.</summary>
    public string Render(Page page)
    {
        controls.Clear();
        var text = new StringBuilder();
        if (page != null)
        {
            text.AppendLine($"=== {(page is PopupPage ? "(popup) " : "")}{page.Title} ===");
            foreach (var item in page.ToolbarItems)
                Add(text, 0, "toolbar", item.Text, item);
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, text, 0);
        }
        if (Dialog is { } dialog)
        {
            text.AppendLine($"--- {dialog.Title} ---");
            if (!string.IsNullOrEmpty(dialog.Message)) text.AppendLine(dialog.Message);
            foreach (var button in dialog.Buttons) Add(text, 0, "choice", button, dialog);
        }
        if (FileRequest is { } request)
            text.AppendLine($"--- {request.Title}: type `file <path>` or `file` to cancel ---");
        return text.ToString();
    }

    void Walk(Element element, StringBuilder text, int depth)
    {
        if (element is VisualElement { IsVisible: false }) return;
        if (element is View view && view is not Button && Tapper(view) != null && view is not Label)
        {
            var inner = string.Join(" ", Texts(view).Where(t => !string.IsNullOrWhiteSpace(t)));
            Add(text, depth, "tap", inner, view);
            foreach (var child in Children(view)) WalkActionsOnly(child, text, depth + 1);
            return;
        }
        switch (element)
        {
            case Label label:
                WalkLabel(label, text, depth);
                return;
            case Button button:
                Add(text, depth, "button", $"({button.Text}){(button.IsEnabled ? "" : " disabled")}", button);
                return;
            case Entry entry:
                Add(text, depth, "entry", $"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", entry);
                return;
            case Editor editor:
                Add(text, depth, "entry", $"{editor.Placeholder}: {editor.Text}", editor);
                return;
            case Picker picker:
                var items = PickerItems(picker);
                Add(text, depth, "picker", $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "")}  {{{string.Join(" | ", items)}}}", picker);
                return;
            case DatePicker datePicker:
                Add(text, depth, "date", $"date: {datePicker.Date:dd/MM/yyyy}", datePicker);
                return;
            case CheckBox checkBox:
                Add(text, depth, "check", checkBox.IsChecked ? "[x]" : "[ ]", checkBox);
                return;
            case RadioButton radio:
                Add(text, depth, "radio", $"({(radio.IsChecked ? "o" : " ")}) {radio.Content}", radio);
                return;
            case Switch toggle:
                Add(text, depth, "check", toggle.IsToggled ? "[on]" : "[off]", toggle);
                return;
            case ListView list:
                WalkList(list, text, depth);
                return;
            case CollectionView collection:
                WalkCollection(collection, text, depth);
                return;
        }
        foreach (var child in Children(element)) Walk(child, text, depth);
    }

    void WalkActionsOnly(Element element, StringBuilder text, int depth)
    {
        if (element is VisualElement { IsVisible: false }) return;
        if (element is Label label)
        {
            if (Tapper(label) != null || label.FormattedText?.Spans.Any(s => s.GestureRecognizers.Count > 0) == true)
                WalkLabel(label, text, depth);
            return;
        }
        if (element is Layout or ContentView or ScrollView or Border or Frame && Tapper((View)element) == null)
        {
            foreach (var child in Children(element)) WalkActionsOnly(child, text, depth);
            return;
        }
        Walk(element, text, depth);
    }

    void WalkLabel(Label label, StringBuilder text, int depth)
    {
        var spans = label.FormattedText?.Spans;
        var content = spans != null ? string.Concat(spans.Select(s => s.Text)) : label.Text;
        if (Tapper(label) != null)
        {
            Add(text, depth, "tap", content, label);
            return;
        }
        if (!string.IsNullOrWhiteSpace(content)) Line(text, depth, content);
        if (spans != null)
            foreach (var span in spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                Add(text, depth + 1, "tap", span.Text, span);
    }

    void WalkList(ListView list, StringBuilder text, int depth)
    {
        if (list.Header is View header) Walk(header, text, depth);
        var items = (list.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        for (var i = 0; i < items.Count; i++)
        {
            var cell = CreateCell(list, items[i]);
            var view = (cell as ViewCell)?.View;
            var summary = view != null ? string.Join(" ", Texts(view).Where(t => !string.IsNullOrWhiteSpace(t))) : (cell as TextCell)?.Text;
            Add(text, depth, "row", summary, new Row(list, i, items[i], cell));
            if (view != null)
                foreach (var child in Children(view)) WalkActionsOnly(child, text, depth + 1);
            if (view != null && (view as VisualElement)?.IsVisible != false && Tapper(view) != null)
                Add(text, depth + 1, "tap", summary, view);
        }
        if (list.Footer is View footer) Walk(footer, text, depth);
    }

    void WalkCollection(CollectionView collection, StringBuilder text, int depth)
    {
        var items = (collection.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        foreach (var item in items)
        {
            var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
            if (template?.CreateContent() is not View view)
            {
                Add(text, depth, "row", item?.ToString(), new Row(null, 0, item, null) { Collection = collection });
                continue;
            }
            view.BindingContext = item;
            view.Parent = collection;
            var summary = string.Join(" ", Texts(view).Where(t => !string.IsNullOrWhiteSpace(t)));
            Add(text, depth, "row", summary, new Row(null, 0, item, null) { Collection = collection });
            foreach (var child in Children(view)) WalkActionsOnly(child, text, depth + 1);
        }
    }

    static Cell CreateCell(ListView list, object item)
    {
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
        cell.BindingContext = item;
        cell.Parent = list;
        return cell;
    }

    static IEnumerable<string> Texts(Element element)
    {
        if (element is VisualElement { IsVisible: false }) yield break;
        switch (element)
        {
            case Label label:
                yield return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                yield break;
            case Button button:
                yield return $"({button.Text})";
                yield break;
            case Entry or Editor or Picker or DatePicker or CheckBox or ListView or CollectionView:
                yield break;
        }
        foreach (var child in Children(element))
            foreach (var t in Texts(child)) yield return t;
    }

    static IEnumerable<Element> Children(Element element) => element switch
    {
        Layout layout => layout.Children.OfType<Element>(),
        ScrollView scroll => scroll.Content != null ? new[] { scroll.Content } : Array.Empty<Element>(),
        ContentView contentView => contentView.Content != null ? new[] { contentView.Content } : Array.Empty<Element>(),
        Border border => border.Content != null ? new[] { border.Content } : Array.Empty<Element>(),
        _ => Array.Empty<Element>(),
    };

    static TapGestureRecognizer Tapper(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

    static List<string> PickerItems(Picker picker)
    {
        if (picker.ItemsSource == null) return picker.Items.ToList();
        var items = new List<string>();
        foreach (var item in picker.ItemsSource)
        {
            // Only a single property name is read from ItemDisplayBinding. A dotted path shows as
            // empty text, and a converter or string format is not applied, so the raw value's
            // ToString is shown, unlike MAUI's Picker.
            if (picker.ItemDisplayBinding is Binding binding && item != null && !string.IsNullOrEmpty(binding.Path))
                items.Add(item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString() ?? "");
            else
                items.Add(item?.ToString() ?? "");
        }
        return items;
    }

    void Add(StringBuilder text, int depth, string kind, string caption, object target)
    {
        var control = new Control(controls.Count + 1, kind, caption?.Trim() ?? "", target);
        controls.Add(control);
        text.Append(' ', depth * 2).AppendLine($"[{control.Handle}] {control.Text}");
    }

    static void Line(StringBuilder text, int depth, string content) => text.Append(' ', depth * 2).AppendLine(content.Trim());

    /// <summary>Uses a control: taps it, or, with a value, types, picks, checks or sets a date.</summary>
    public string Use(Control control, string value)
    {
        // Only buttons are checked for IsEnabled, and IsReadOnly is never checked. Entries,
        // pickers, check boxes, switches and other targets change even where a device would refuse
        // the input.
        switch (control.Target)
        {
            case Button button:
                if (!button.IsEnabled) return "that button is disabled";
                ((IButtonController)button).SendClicked();
                return null;
            case Entry entry:
                // The whole text is set in one change, so TextChanged fires once rather than per
                // keystroke as on a device, and Completed is not raised.
                entry.Text = value ?? "";
                return null;
            case Editor editor:
                editor.Text = value ?? "";
                return null;
            case Picker picker:
                var items = PickerItems(picker);
                var index = int.TryParse(value, out var n) && n >= 1 && n <= items.Count ? n - 1 : items.FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                if (index < 0) index = items.FindIndex(i => value != null && i.Contains(value, StringComparison.OrdinalIgnoreCase));
                if (index < 0) return $"no item {value} in that picker";
                picker.SelectedIndex = index;
                return null;
            case DatePicker datePicker:
                if (!DateTime.TryParseExact(value, new[] { "dd/MM/yyyy", "yyyy-MM-dd" }, null, System.Globalization.DateTimeStyles.None, out var date))
                    return "type the date as dd/MM/yyyy";
                datePicker.Date = date;
                return null;
            case CheckBox checkBox:
                checkBox.IsChecked = !checkBox.IsChecked;
                return null;
            case Switch toggle:
                toggle.IsToggled = !toggle.IsToggled;
                return null;
            case RadioButton radio:
                radio.IsChecked = true;
                return null;
            case ToolbarItem toolbarItem:
                ((IMenuItemController)toolbarItem).Activate();
                return null;
            case Row row when row.List != null:
                row.List.NotifyRowTapped(row.Index, row.Cell);
                return null;
            case Row row:
                row.Collection.SelectedItem = row.Item;
                return null;
            case Dialog dialog:
                dialog.Choice.TrySetResult(control.Text);
                return null;
            case Span span:
                return Tap(span.GestureRecognizers.OfType<TapGestureRecognizer>().First(), span.Parent?.Parent as View);
            case View view:
                return Tap(Tapper(view), view);
        }
        return "that cannot be used";
    }

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

    static string Tap(TapGestureRecognizer tapper, View view)
    {
        if (tapper == null) return "that cannot be tapped";
        sendTapped.Invoke(tapper, new object[] { view, null });
        return null;
    }
}

public sealed record Control(int Handle, string Kind, string Text, object Target);

public sealed record Row(ListView List, int Index, object Item, Cell Cell)
{
    public CollectionView Collection { get; init; }
}

public sealed class Dialog
{
    public Dialog(string title, string message, string[] buttons)
    {
        Title = title;
        Message = message;
        Buttons = buttons;
    }

    public string Title { get; }
    public string Message { get; }
    public string[] Buttons { get; }
    internal TaskCompletionSource<string> Choice { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
}

public sealed class FileRequest
{
    public FileRequest(string title) => Title = title;
    public string Title { get; }
    internal TaskCompletionSource<FileResult> File { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void Answer(string path) => File.TrySetResult(string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path)));
}
