namespace Lorronix.Communication.Messages;

/// <summary>An envelope to send: <c>{"Type": ..., "Data": ...}</c>.</summary>
public class Message
{
    public string? Type { get; set; }
}

public class Message<T> : Message
{
    public T? Data { get; set; }
}
