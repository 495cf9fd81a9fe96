/*
 * Shows a dialog that reads messages from one broker endpoint, either by peeking without removing
 * them or by receiving them after a confirmation box, from the main queue or its dead-letter
 * queue. The render tree is built by hand: BuildRenderTree lays out the title, a warning, the
 * toolbar from BuildToolbar and one expansion panel per message filled by BuildMessage. The
 * toolbar buttons and the first render call DoPeek or ConfirmReceive. These raise _loading around
 * the service call and pass the result to HandleResult, which replaces _messages or shows an error
 * snackbar. Capabilities decide which controls appear, and _dlq picks which of its flags count.
 */
using System.Text.Json;
using Aldania.Framework.Components.SimpleTabs;
using Iris.Components.Shared.JsonTreeView;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Messaging;

public class MessageReaderDialog : ComponentBase
{
    private const string InboxIcon =
        Icons.Material.Filled.Inbox;

    /// <summary>
    /// Cascaded by the hosting MudBlazor dialog; Close uses it to end the dialog.
    /// </summary>
    [CascadingParameter] public IMudDialogInstance MudDialog { get; set; } = null!;

    [Parameter, EditorRequired] public EndpointDetails Endpoint { get; set; } = null!;

    [Parameter, EditorRequired] public ReaderCapabilitiesDto Capabilities { get; set; } = null!;

    /// <summary>"Peek" or "Receive": run that read (on the dead-letter queue if DeadLetter) as soon as the dialog opens.</summary>
    [Parameter] public string? StartWith { get; set; }

    /// <summary>
    /// Copied into _dlq only on the first render and only when StartWith is set; otherwise the
    /// switch starts on the main queue.
    /// </summary>
    [Parameter] public bool DeadLetter { get; set; }

    [Inject] public IMessageService MessageService { get; set; } = null!;
    [Inject] public ISnackbar Snackbar { get; set; } = null!;
    [Inject] public IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Upper limit of messages per read, bound to the Count field, which keeps it between 1 and
    /// MaxBatch.
    /// </summary>
    private int _count = 10;
    /// <summary>
    /// Selects both the service methods called and which capability flags gate the Peek and Receive
    /// buttons.
    /// </summary>
    private bool _dlq;
    /// <summary>
    /// While true, the progress bar shows and both read buttons are disabled, so reads cannot
    /// overlap from the toolbar.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Replaced wholesale by each successful read, never appended to.
    /// </summary>
    private List<ReceivedMessageDto> _messages = new();

    /// <summary>
    /// The dead-letter switch swaps the flag set, so toggling it can hide or show a button on the
    /// next render.
    /// </summary>
    private bool EffectiveCanPeek => _dlq ? Capabilities.CanPeekDeadLetter : Capabilities.CanPeek;
    private bool EffectiveCanReceive => _dlq ? Capabilities.CanReceiveDeadLetter : Capabilities.CanReceive;

    private int MaxBatch
    {
        get
        {
            // Takes the larger of the two batch limits and falls back to 100 when neither is
            // positive: peek 32 and receive 0 gives 32, both 0 gives 100.
            var max = Math.Max(Capabilities.MaxPeekBatchSize, Capabilities.MaxReceiveBatchSize);
            return max <= 0 ? 100 : max;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the diff can match frames across
        // renders; inside loops the same numbers repeat for every item.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudStack>(2);
            title.AddComponentParameter(3, "Row", true);
            title.AddComponentParameter(4, "AlignItems", AlignItems.Center);
            title.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudIcon>(6);
                row.AddComponentParameter(7, "Icon", InboxIcon);
                row.CloseComponent();
                row.OpenComponent<MudText>(9);
                row.AddComponentParameter(10, "Typo", Typo.h6);
                row.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(12, "Read ");
                    text.AddContent(13, Endpoint.Name);
                }));
                row.CloseComponent();
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(14, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(15);
            content.AddComponentParameter(16, "Spacing", 3);
            content.AddAttribute(17, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudAlert>(18);
                stack.AddComponentParameter(19, "Severity", Severity.Warning);
                stack.AddComponentParameter(20, "Dense", true);
                stack.AddAttribute(21, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddMarkupContent(22,
                        "Receive is destructive — messages are removed from the queue and cannot be put back.\r\n                Use Peek for a non-destructive preview when available.");
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(24);
                stack.AddComponentParameter(25, "Row", true);
                stack.AddComponentParameter(26, "Spacing", 2);
                stack.AddComponentParameter(27, "AlignItems", AlignItems.Center);
                stack.AddAttribute(28, "ChildContent", (RenderFragment)(toolbar => BuildToolbar(toolbar)));
                stack.CloseComponent();

                // The bar sits above the message area instead of replacing it.
                if (_loading)
                {
                    stack.OpenComponent<MudProgressLinear>(55);
                    stack.AddComponentParameter(56, "Indeterminate", true);
                    stack.AddComponentParameter(57, "Color", Color.Primary);
                    stack.CloseComponent();
                }

                // The empty-state text needs both an empty list and no read in progress; during a
                // first read the else branch renders an empty panel set under the progress bar.
                if (_messages.Count == 0 && !_loading)
                {
                    stack.OpenComponent<MudText>(58);
                    stack.AddComponentParameter(59, "Typo", Typo.body2);
                    stack.AddComponentParameter(60, "Class", "mud-text-secondary");
                    stack.AddAttribute(61, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(62, "No messages read yet.");
                    }));
                    stack.CloseComponent();
                }
                else
                {
                    stack.OpenComponent<MudExpansionPanels>(63);
                    stack.AddComponentParameter(64, "MultiExpansion", true);
                    stack.AddAttribute(65, "ChildContent", (RenderFragment)(panels =>
                    {
                        foreach (var msg in _messages)
                        {
                            panels.OpenComponent<MudExpansionPanel>(66);
                            // Missing values get placeholders, so a message with id "abc" and no
                            // size reads "abc — ? bytes".
                            panels.AddComponentParameter(67, "Text",
                                $"{msg.MessageId ?? "(no id)"} — {msg.SizeInBytes?.ToString() ?? "?"} bytes");
                            // The foreach variable is fresh per iteration, so each panel's
                            // fragment renders its own message.
                            panels.AddAttribute(68, "ChildContent", (RenderFragment)(panel => BuildMessage(panel, msg)));
                            panels.CloseComponent();
                        }
                    }));
                    stack.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(99, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(100);
            actions.AddComponentParameter(101, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddAttribute(102, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(103, "Close");
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// After the first render, starts the read requested by StartWith so the dialog opens already
    /// loading.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Any StartWith value other than "Receive" runs a peek, and a receive still passes through
        // the confirmation box.
        if (!firstRender || StartWith is null) return;
        _dlq = DeadLetter;
        await (StartWith == "Receive" ? ConfirmReceive() : DoPeek());
        // OnAfterRenderAsync does not re-render on its own, so without this the read result and
        // cleared _loading would not show.
        StateHasChanged();
    }

    private void BuildToolbar(RenderTreeBuilder toolbar)
    {
        // Value and ValueChanged together give two-way binding to _count.
        toolbar.OpenComponent<MudNumericField<int>>(29);
        toolbar.AddComponentParameter(30, "Label", "Count");
        toolbar.AddComponentParameter(31, "Min", 1);
        toolbar.AddComponentParameter(32, "Max", MaxBatch);
        toolbar.AddComponentParameter(33, "Style", "width:110px");
        toolbar.AddComponentParameter(34, "Value", _count);
        toolbar.AddComponentParameter(35, "ValueChanged",
            EventCallback.Factory.Create<int>(this, value => _count = value));
        toolbar.CloseComponent();

        // The switch appears if either dead-letter capability is present, even when only one of
        // peek or receive is allowed there.
        if (Capabilities.CanPeekDeadLetter || Capabilities.CanReceiveDeadLetter)
        {
            toolbar.OpenComponent<MudSwitch<bool>>(36);
            toolbar.AddComponentParameter(37, "Label", "Dead-letter queue");
            toolbar.AddComponentParameter(38, "Color", Color.Warning);
            toolbar.AddComponentParameter(39, "Value", _dlq);
            toolbar.AddComponentParameter(40, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => _dlq = value));
            toolbar.CloseComponent();
        }

        toolbar.OpenComponent<MudSpacer>(41);
        toolbar.CloseComponent();

        if (EffectiveCanPeek)
        {
            toolbar.OpenComponent<MudButton>(42);
            toolbar.AddComponentParameter(43, "Variant", Variant.Outlined);
            // DoPeek runs as an event callback, so the component re-renders once the call yields
            // and again when it finishes.
            toolbar.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoPeek));
            toolbar.AddComponentParameter(45, "Disabled", _loading);
            toolbar.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(47, "Peek");
            }));
            toolbar.CloseComponent();
        }

        if (EffectiveCanReceive)
        {
            toolbar.OpenComponent<MudButton>(48);
            toolbar.AddComponentParameter(49, "Variant", Variant.Filled);
            toolbar.AddComponentParameter(50, "Color", Color.Warning);
            // Receive goes through the confirmation box, never straight to the service.
            toolbar.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmReceive));
            toolbar.AddComponentParameter(52, "Disabled", _loading);
            toolbar.AddAttribute(53, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(54, "Receive");
            }));
            toolbar.CloseComponent();
        }
    }

    private void BuildMessage(RenderTreeBuilder builder, ReceivedMessageDto msg)
    {
        builder.OpenComponent<SimpleTabs>(69);
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(tabs =>
        {
        tabs.OpenComponent<Tab>(70);
        tabs.AddComponentParameter(71, "Name", "Body");
        tabs.AddAttribute(81, "ChildContent", (RenderFragment)(panel =>
        {
        // IsJson chooses between the interactive JSON tree and a read-only ten-line text field.
        if (IsJson(msg.Body))
        {
            panel.OpenComponent<JsonTreeView>(72);
            panel.AddComponentParameter(73, "Json", msg.Body);
            panel.AddComponentParameter(74, "Dense", true);
            panel.AddComponentParameter(75, "Hover", true);
            panel.CloseComponent();
        }
        else
        {
            panel.OpenComponent<MudTextField<string>>(76);
            panel.AddComponentParameter(77, "Value", msg.Body);
            panel.AddComponentParameter(78, "ReadOnly", true);
            panel.AddComponentParameter(79, "Lines", 10);
            panel.AddComponentParameter(80, "Variant", Variant.Outlined);
            panel.CloseComponent();
        }
        }));
        tabs.CloseComponent();

        tabs.OpenComponent<Tab>(82);
        tabs.AddComponentParameter(83, "Name", "Headers");
        tabs.AddAttribute(99, "ChildContent", (RenderFragment)(panel =>
        {
        // An empty header collection shows a note instead of an empty table.
        if (msg.Headers.Count == 0)
        {
            panel.OpenComponent<MudText>(84);
            panel.AddComponentParameter(85, "Typo", Typo.body2);
            panel.AddComponentParameter(86, "Class", "mud-text-secondary");
            panel.AddAttribute(87, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(88, "No headers.");
            }));
            panel.CloseComponent();
        }
        else
        {
            panel.OpenComponent<MudSimpleTable>(89);
            panel.AddComponentParameter(90, "Dense", true);
            panel.AddAttribute(91, "ChildContent", (RenderFragment)(table =>
            {
                // The fixed header row is inserted as raw markup, while keys and values below go
                // through AddContent and are rendered as text.
                table.AddMarkupContent(92, "<thead><tr><th>Key</th><th>Value</th></tr></thead>");
                table.OpenElement(93, "tbody");
                foreach (var header in msg.Headers)
                {
                    table.OpenElement(94, "tr");
                    table.OpenElement(95, "td");
                    table.AddContent(96, header.Key);
                    table.CloseElement();
                    table.OpenElement(97, "td");
                    table.AddContent(98, header.Value);
                    table.CloseElement();
                    table.CloseElement();
                }
                table.CloseElement();
            }));
            panel.CloseComponent();
        }
        }));
        tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task DoPeek()
    {
        // Set before the await so the first render after the click already shows the spinner; the
        // finally block clears it even when the service throws.
        _loading = true;
        try
        {
            // _count is passed as the maximum to read; the service may return fewer.
            var result = _dlq
                ? await MessageService.PeekDeadLetterMessagesAsync(Endpoint.Address, Endpoint.Name, _count)
                : await MessageService.PeekMessagesAsync(Endpoint.Address, Endpoint.Name, _count);

            HandleResult(result);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Asks the user before the destructive receive and, on agreement, reads and removes up to
    /// _count messages from the selected queue.
    /// </summary>
    private async Task ConfirmReceive()
    {
        // The message box text uses the current _count and endpoint name so the user sees the
        // scope before agreeing.
        var confirm = await DialogService.ShowMessageBoxAsync(
            new MessageBoxOptions
            {
                Title = "Confirm receive",
                Message =
                    $"This will remove up to {_count} messages from {Endpoint.Name}. Continue?",
                YesText = "Receive",
                CancelText = "Cancel"
            });

        // ShowMessageBoxAsync returns a nullable bool, so both Cancel (false) and dismissing the
        // box (null) stop here.
        if (confirm != true) return;

        // Raised only after confirmation, so the toolbar stays enabled while the box is open.
        _loading = true;
        try
        {
            var result = _dlq
                ? await MessageService.ReceiveDeadLetterMessagesAsync(Endpoint.Address, Endpoint.Name, _count)
                : await MessageService.ReceiveMessagesAsync(Endpoint.Address, Endpoint.Name, _count);

            HandleResult(result);
        }
        finally
        {
            _loading = false;
        }
    }

    private void HandleResult(Result<IReadOnlyList<ReceivedMessageDto>> result)
    {
        // A success copies the returned list into _messages; a failure only shows its message,
        // leaving earlier messages on screen; any other result type is ignored.
        switch (result)
        {
            case Success<IReadOnlyList<ReceivedMessageDto>> success:
                _messages = success.Value.ToList();
                break;
            case Failure<IReadOnlyList<ReceivedMessageDto>> failure:
                Snackbar.Add(failure.Message, Severity.Error);
                break;
        }
    }

    /// <summary>
    /// Decides whether a body should go to the JSON tree view by checking that it parses as a JSON
    /// object or array.
    /// </summary>
    private static bool IsJson(string body)
    {
        if (string.IsNullOrWhiteSpace(body)) return false;
        var trimmed = body.TrimStart();
        // Cheap pre-check before the full parse: only objects and arrays qualify, so "  42" or
        // "\"text\"" return false even though they are valid JSON.
        if (trimmed.Length == 0 || (trimmed[0] != '{' && trimmed[0] != '[')) return false;
        try
        {
            // Parses the untrimmed body, which is fine because JsonDocument skips leading
            // whitespace; the document is disposed straight away because it rents pooled buffers.
            using var _ = JsonDocument.Parse(body);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Always closes with an Ok(true) result, whatever was read.
    /// </summary>
    private void Close() => MudDialog.Close(DialogResult.Ok(true));
}
