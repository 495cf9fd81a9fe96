// Stands in for the Iris server's message API behind IMessageService: a message sent to an endpoint is kept in
// IrisServer as the broker would hold it (headers and properties as its headers); peek returns the oldest without
// taking them, receive takes them. Dead-letter queues are read where the broker kind's capabilities allow.
// Each send is recorded in the server's history as "Messaging.Sent".
using Iris.Components.Messaging;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Results;

namespace Iris.Stubs;

public class StandInMessageService(IrisServer server) : IMessageService
{
    public Task<string?> GetMessageStructureAsync(string endpointName) => Task.FromResult(Locked(() =>
        server.Messages.Where(m => m.Key.EndsWith("|" + endpointName)).SelectMany(m => m.Value).LastOrDefault()?.Body));

    public Task<Result<IReadOnlyList<ReceivedMessageDto>>> PeekMessagesAsync(string address, string endpointName, int count) =>
        Read(address, endpointName, count, false, c => c.CanPeek ? c.MaxPeekBatchSize : 0, false);

    public Task<Result<IReadOnlyList<ReceivedMessageDto>>> PeekDeadLetterMessagesAsync(string address, string endpointName, int count) =>
        Read(address, endpointName, count, true, c => c.CanPeekDeadLetter ? c.MaxPeekBatchSize : 0, false);

    public Task<Result<IReadOnlyList<ReceivedMessageDto>>> ReceiveMessagesAsync(string address, string endpointName, int count) =>
        Read(address, endpointName, count, false, c => c.CanReceive ? c.MaxReceiveBatchSize : 0, true);

    public Task<Result<IReadOnlyList<ReceivedMessageDto>>> ReceiveDeadLetterMessagesAsync(string address, string endpointName, int count) =>
        Read(address, endpointName, count, true, c => c.CanReceiveDeadLetter ? c.MaxReceiveBatchSize : 0, true);

    public Task<Result<bool>> SendMessageAsync(Message message)
    {
        EndpointDetails? endpoint;
        lock (server)
        {
            if ((endpoint = Find(message.Address, message.MessageType)) is null)
                return Task.FromResult<Result<bool>>(new Failure<bool>($"No endpoint {message.MessageType} at {message.Address}."));
            var headers = new Dictionary<string, string>(message.Properties);
            foreach (var (key, value) in message.Headers) headers[key] = value;
            if (message.GenerateIrisHeaders)
            {
                headers["Iris.SentBy"] = Environment.UserName;
                headers["Iris.SentAt"] = DateTime.UtcNow.ToString("O");
            }
            var id = headers.GetValueOrDefault("NServiceBus.MessageId") ?? headers.GetValueOrDefault("MessageId") ?? Guid.NewGuid().ToString();
            Queue(message.Address, message.MessageType, false).Add(new ReceivedMessageDto
                { MessageId = id, Body = message.Data, SizeInBytes = System.Text.Encoding.UTF8.GetByteCount(message.Data), Headers = headers });
        }
        server.RecordSent(endpoint.Provider, message.Address, message.MessageType, message.Data, message.Headers, message.Properties);
        return Task.FromResult<Result<bool>>(new Success<bool>(true, $"Sent to {message.MessageType}"));
    }

    private Task<Result<IReadOnlyList<ReceivedMessageDto>>> Read(string address, string endpointName, int count, bool deadLetter,
        Func<ReaderCapabilitiesDto, int> maxBatch, bool remove)
    {
        Result<IReadOnlyList<ReceivedMessageDto>> result;
        lock (server)
        {
            var endpoint = Find(address, endpointName);
            var caps = server.Kinds.FirstOrDefault(k => k.Name == endpoint?.Provider)?.Capabilities;
            var max = caps is null ? 0 : maxBatch(caps);
            if (endpoint is null) result = new Failure<IReadOnlyList<ReceivedMessageDto>>($"No endpoint {endpointName} at {address}.");
            else if (max <= 0) result = new Failure<IReadOnlyList<ReceivedMessageDto>>($"{endpoint.Provider} does not allow this read.");
            else
            {
                var queue = Queue(address, endpointName, deadLetter);
                var taken = queue.Take(Math.Min(count, max)).ToList();
                if (remove) queue.RemoveRange(0, taken.Count);
                result = new Success<IReadOnlyList<ReceivedMessageDto>>(taken, $"{taken.Count} message(s)");
            }
        }
        return Task.FromResult(result);
    }

    private EndpointDetails? Find(string address, string name) =>
        server.Endpoints.FirstOrDefault(e => string.Equals(e.Address, address, StringComparison.OrdinalIgnoreCase) && e.Name == name);

    private List<ReceivedMessageDto> Queue(string address, string name, bool deadLetter)
    {
        var key = $"{address}|{name}" + (deadLetter ? "|$DeadLetterQueue" : "");
        return server.Messages.TryGetValue(key, out var queue) ? queue : server.Messages[key] = [];
    }

    private T Locked<T>(Func<T> read) { lock (server) return read(); }
}
