/*
 * Immutable queue entry: Id, Item, Status and CreatedAt must be set on creation; ProcessedAt,
 * RetryCount and FailureReason may stay unset.
 */
namespace Aldania.Framework.Infrastructure.Queue;

public record QueueEntry<T> where T : class
{
    public required string Id { get; init; }
    public required T Item { get; init; }
    public required QueueEntryStatus Status { get; init; }
    public required DateTime CreatedAt { get; init; }
    public DateTime? ProcessedAt { get; init; }
    public int RetryCount { get; init; }
    public string? FailureReason { get; init; }
} 
