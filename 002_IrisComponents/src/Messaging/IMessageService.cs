using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Results;

namespace Iris.Components.Messaging;

/// <summary>The Iris server's message API: send to an endpoint, and peek or receive (remove) what it holds.</summary>
public interface IMessageService
{
    Task<string?> GetMessageStructureAsync(string endpointName);
    Task<Result<IReadOnlyList<ReceivedMessageDto>>> PeekMessagesAsync(string address, string endpointName, int count);
    Task<Result<IReadOnlyList<ReceivedMessageDto>>> PeekDeadLetterMessagesAsync(string address, string endpointName, int count);
    Task<Result<IReadOnlyList<ReceivedMessageDto>>> ReceiveMessagesAsync(string address, string endpointName, int count);
    Task<Result<IReadOnlyList<ReceivedMessageDto>>> ReceiveDeadLetterMessagesAsync(string address, string endpointName, int count);
    Task<Result<bool>> SendMessageAsync(Message message);
}
