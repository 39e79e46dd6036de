namespace Lorronix.Communication.Messages;

/// <summary>A received envelope: the message type and its data left as raw JSON text.</summary>
public record MessageDefinition(string? Type, string? Data);
