using System.Text.Json.Nodes;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Results;

namespace Iris.Components.Messaging;

public class SendContext
{
    public string Json { get; set; } = "";
    public Provider Provider { get; set; } = null!;
    public EndpointDetails? Endpoint { get; set; }
}

public interface IMessageSendOrchestrator
{
    /// <summary>Sends the message once plus MessageState.Repeat times, reporting one result per message.</summary>
    Task SendAsync(SendContext context, IProgress<Result<bool>> progress);
}

/// <summary>
/// Sends through IMessageService with the options of MessageState: repeat and delay, the framework envelope
/// (none, MassTransit or NServiceBus), the additional properties and the Iris headers; then refreshes the history.
/// </summary>
public class MessageSendOrchestrator(IMessageService messageService, MessageState state, History.HistoryState history) : IMessageSendOrchestrator
{
    public async Task SendAsync(SendContext context, IProgress<Result<bool>> progress)
    {
        if (context.Endpoint is null)
        {
            progress.Report(new Failure<bool>("Choose an endpoint to send to."));
            return;
        }
        var total = state.Repeat + 1;
        state.SetSending(true);
        try
        {
            for (var i = 1; i <= total; i++)
            {
                if (i > 1 && state.Delay > 0) await Task.Delay(TimeSpan.FromSeconds(state.Delay));
                Result<bool> result;
                try
                {
                    result = await messageService.SendMessageAsync(BuildMessage(context));
                }
                catch (Exception e)
                {
                    result = new Failure<bool>(e.Message);
                }
                progress.Report(result.Error ? result : new Success<bool>(true, $"Message {i} of {total} sent to {context.Endpoint.Name}"));
            }
        }
        finally
        {
            state.SetSending(false);
        }
        // The sends are now in the user's history: refresh it for the recent-history tab.
        await history.GetUserHistoryAsync(1, 100);
    }

    /// <summary>One message with a new id; the framework's envelope goes into its headers (and, for MassTransit, around the body).</summary>
    public Message BuildMessage(SendContext context)
    {
        var id = Guid.NewGuid().ToString();
        var type = context.Endpoint!.Name;
        var message = new Message
        {
            Address = context.Provider.Address, MessageType = type, Data = context.Json, GenerateIrisHeaders = state.SendIrisHeader,
            Properties = state.AdditionalProperties.Where(p => !string.IsNullOrWhiteSpace(p.Key)).GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Last().Value ?? "")
        };
        if (state.SelectedFramework == "NServiceBus")
            message.Headers = new()
            {
                ["NServiceBus.MessageId"] = id, ["NServiceBus.ConversationId"] = id, ["NServiceBus.CorrelationId"] = id,
                ["NServiceBus.MessageIntent"] = "Send", ["NServiceBus.EnclosedMessageTypes"] = type.Replace(':', '.'),
                ["NServiceBus.ContentType"] = "application/json", ["NServiceBus.TimeSent"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss:ffffff 'Z'")
            };
        else if (state.SelectedFramework == "MassTransit")
        {
            message.Headers = new() { ["Content-Type"] = "application/vnd.masstransit+json", ["MessageId"] = id };
            message.Data = new JsonObject
            {
                ["messageId"] = id, ["conversationId"] = id, ["destinationAddress"] = $"{context.Provider.Address.TrimEnd('/')}/{type}",
                ["messageType"] = new JsonArray($"urn:message:{type}"), ["message"] = JsonNode.Parse(context.Json),
                ["sentTime"] = DateTime.UtcNow, ["headers"] = new JsonObject()
            }.ToJsonString();
        }
        return message;
    }
}
