/*
 * Shows a tab of the user's previously sent messages and lets each one be sent again. On
 * initialization it subscribes to HistoryState's change event, then loads history, showing a
 * spinner while that load runs or while HistoryState.History is null. Each render filters the
 * loaded records down to sent messages, newest first, and draws one row per record. Re-send
 * rebuilds a Message from the record's stored event parameters, sends it through MessageService
 * and reloads history. Dispose removes the subscription.
 */
using Iris.Components.Brokers;
using Iris.Components.History;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Contracts.Audit;
using Iris.Contracts.Audit.Models;
using Iris.Contracts.Messaging.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Text.Json;

namespace Iris.Components.Messaging
{
    public class RecentHistoryTabList : DynamicTabView, IDisposable
    {
        /// <summary>
        /// True only while the first history load in OnInitializedAsync runs; together with a null
        /// History it selects the spinner branch of the render.
        /// </summary>
        private bool _loading;

        [Parameter] public DynamicTabView Instance { get; set; }
        [Inject] public HistoryState HistoryState { get; set; }
        [Inject] public MessageState MessageState { get; set; }
        [Inject] public IMessageService MessageService { get; set; }

        public override string Name { get; set; } = "Recent";
        public override Type ComponentType { get; set; } = typeof(RecentHistoryTabList);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, one per source position, so Blazor's diff can
            // match frames between renders; numbers repeated inside the foreach are expected, but
            // computing them would break that matching.
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                // The early return leaves the spinner as the only child, so neither header nor
                // rows are built while loading.
                if (HistoryState.History == null || _loading)
                {
                    content.OpenComponent<MudStack>(2);
                    content.AddComponentParameter(3, "AlignItems", AlignItems.Center);
                    content.AddComponentParameter(4, "Justify", Justify.Center);
                    content.AddAttribute(5, "ChildContent", (RenderFragment)(loading =>
                    {
                        loading.OpenComponent<MudProgressCircular>(6);
                        loading.AddComponentParameter(7, "Color", Color.Primary);
                        loading.AddComponentParameter(8, "Size", Size.Large);
                        loading.AddComponentParameter(9, "Indeterminate", true);
                        loading.CloseComponent();
                        loading.AddMarkupContent(10, "\r\n            ");
                        loading.OpenComponent<MudText>(11);
                        loading.AddComponentParameter(12, "Typo", Typo.subtitle1);
                        loading.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, "Loading...")));
                        loading.CloseComponent();
                    }));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudStack>(15);
                content.AddComponentParameter(16, "Row", true);
                content.AddComponentParameter(17, "Class", "mb-2");
                content.AddAttribute(18, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudIcon>(19);
                    header.AddComponentParameter(20, "Size", Size.Small);
                    header.AddComponentParameter(21, "Icon", IrisIcons.History);
                    header.CloseComponent();
                    header.AddMarkupContent(22, "\r\n            ");
                    header.OpenComponent<MudText>(23);
                    header.AddComponentParameter(24, "Typo", Typo.subtitle1);
                    header.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, "Recent History")));
                    header.CloseComponent();
                }));
                content.CloseComponent();

                // Filter runs on every render, so a reloaded HistoryState.History appears on the
                // next render with no copy kept here.
                foreach (HistoryRecord history in Filter(HistoryState.History))
                {
                    // Writes an empty dictionary back into the shared record when it has none, so
                    // the lookups below and the GetValueOrDefault calls in ResendMessage,
                    // reachable only from a rendered row, never see null.
                    history.EventParameters ??= new Dictionary<string, object>();
                    // provider is read once per row and captured, with history, by the row's
                    // lambdas; because the foreach variable is new on each pass, each re-send
                    // button keeps its own record.
                    history.EventParameters.TryGetValue("Provider", out object provider);

                    content.OpenComponent<MudStack>(27);
                    content.AddComponentParameter(28, "Row", true);
                    content.AddComponentParameter(29, "Class", "mud-width-full");
                    content.AddComponentParameter(30, "AlignItems", AlignItems.Center);
                    content.AddAttribute(31, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<MudTooltip>(32);
                        row.AddComponentParameter(33, "Color", Color.Transparent);
                        row.AddComponentParameter(34, "RootClass", "d-flex gap-3 text-truncate");
                        row.AddAttribute(35, "ChildContent", (RenderFragment)(summary =>
                        {
                            summary.OpenComponent<ProviderIcon>(36);
                            summary.AddComponentParameter(37, "Provider", provider?.ToString());
                            summary.CloseComponent();
                            summary.AddMarkupContent(38, "\r\n                        ");
                            summary.OpenComponent<MudText>(39);
                            // Shows the stored Address when present, otherwise the record's
                            // Source.
                            summary.AddAttribute(40, "ChildContent", (RenderFragment)(text =>
                                text.AddContent(41, history.EventParameters.TryGetValue("Address", out object address) ? address : history.Source)));
                            summary.CloseComponent();
                            summary.AddMarkupContent(42, "\r\n                        ");
                            summary.OpenComponent<MudText>(43);
                            // provider is an object, so AddContent renders its ToString text; a
                            // record without Provider shows "--".
                            summary.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, provider ?? "--")));
                            summary.CloseComponent();
                            summary.AddMarkupContent(46, "\r\n                        ");
                            summary.OpenComponent<MudText>(47);
                            summary.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                                text.AddContent(49, history.EventParameters.TryGetValue("Endpoint", out object endpoint) ? endpoint : "--")));
                            summary.CloseComponent();
                        }));
                        // The tooltip gets the whole record, not only the fields shown in the row.
                        row.AddAttribute(50, "TooltipContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<IrisCard>(51);
                            tooltip.AddAttribute(52, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<StandaloneHistoryJson>(53);
                                card.AddComponentParameter(54, "History", history);
                                card.CloseComponent();
                            }));
                            tooltip.CloseComponent();
                        }));
                        row.CloseComponent();
                        row.AddMarkupContent(55, "\r\n            ");
                        row.OpenComponent<MudSpacer>(56);
                        row.CloseComponent();
                        row.AddMarkupContent(57, "\r\n            ");
                        row.OpenComponent<IconButton>(58);
                        row.AddComponentParameter(59, "Name", IrisIcons.Send);
                        row.AddComponentParameter(60, "Title", "Re-Send");
                        // The callback has this component as its receiver and passes ResendMessage
                        // the record captured for this row.
                        row.AddComponentParameter(61, "ButtonClicked", EventCallback.Factory.Create(this, () => ResendMessage(history)));
                        row.CloseComponent();
                    }));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Subscribed in OnInitialized, which runs before OnInitializedAsync, so changes raised
            // during the first load already trigger a render.
            HistoryState.OnHistoryStateChange += StateHasChanged;
        }

        public void Dispose()
        {
            // Removes the same method group added in OnInitialized; without it HistoryState would
            // still hold this component and call StateHasChanged on it after disposal.
            HistoryState.OnHistoryStateChange -= StateHasChanged;
        }

        protected override async Task OnInitializedAsync()
        {
            // StateHasChanged runs before the await so the spinner is drawn while the load is
            // pending, and again after it so the list replaces the spinner.
            _loading = true;
            StateHasChanged();

            // Same arguments as the reload in ResendMessage, so both fetch the same range of
            // records.
            await HistoryState.GetUserHistoryAsync(1, 100);
            _loading = false;
            StateHasChanged();
        }

        protected List<HistoryRecord> Filter(IEnumerable<HistoryRecord> records)
        {
            // Keeps records whose Action equals Actions.MessagingSent and sorts them newest first:
            // timestamps 3, 7 and 5 come out as 7, 5, 3. ToList materializes the result so the
            // render loop walks a fixed list.
            return records.Where(x => x.Action.Equals(Actions.MessagingSent)).OrderByDescending(x => x.Timestamp).ToList();
        }

        /// <summary>
        /// Rebuilds a Message from the stored event parameters. A missing Address, Endpoint or
        /// Message becomes null and missing Headers or Properties an empty dictionary, as the
        /// TryGetValue lookups used for display allow for.
        /// </summary>
        private async Task ResendMessage(HistoryRecord history)
        {
            // The Endpoint parameter becomes MessageType and the Message parameter becomes Data.
            // For Headers and Properties a missing value is replaced by the text "null", which
            // deserializes to null and then to an empty dictionary; a present value must be JSON
            // object text with string values, or Deserialize throws. GenerateIrisHeaders comes
            // from the current MessageState, not from the stored record.
            Message message = new Message()
            {
                Address = history.EventParameters.GetValueOrDefault(nameof(Message.Address))?.ToString(),
                MessageType = history.EventParameters.GetValueOrDefault("Endpoint")?.ToString(),
                Data = history.EventParameters.GetValueOrDefault("Message")?.ToString(),
                Headers = JsonSerializer.Deserialize<Dictionary<string, string>>(history.EventParameters.GetValueOrDefault(nameof(Message.Headers))?.ToString() ?? "null") ?? [],
                Properties = JsonSerializer.Deserialize<Dictionary<string, string>>(history.EventParameters.GetValueOrDefault(nameof(Message.Properties))?.ToString() ?? "null") ?? [],
                GenerateIrisHeaders = MessageState.SendIrisHeader
            };

            // If sending throws, the exception leaves ResendMessage before the history reload
            // runs.
            await MessageService.SendMessageAsync(message);
            // The re-send is a send of its own: show it in the list.
            await HistoryState.GetUserHistoryAsync(1, 100);
        }
    }

}
