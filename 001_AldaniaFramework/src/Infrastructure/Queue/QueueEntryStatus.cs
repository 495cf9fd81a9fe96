/*
 * The four states a queue entry can be in.
 */
namespace Aldania.Framework.Infrastructure.Queue;

public enum QueueEntryStatus { Pending, Processing, Completed, Failed }
