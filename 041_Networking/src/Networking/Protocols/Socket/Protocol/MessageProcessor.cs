namespace Networking.Protocols.Socket.Protocol;

internal static class MessageProcessor
{
    private const int HeaderSize = sizeof(int);

    /// <summary>
    /// Encodes data passed in using the standard encoding into a byte array which is a valid and complete message to pass to the ExtractMessages(...) method below
    /// </summary>
    /// <param name="data">The data to send</param>
    /// <returns>A byte array that can be passed to the ExtractMessages(...) method below as a single valid and complete message</returns>
    public static byte[] GenerateMessage(ArraySegment<byte> data)
    {
        var digestLength = data.Count + HeaderSize;
        var digestLengthBytes = BitConverter.GetBytes(digestLength).AsSpan();
        
        var digest = new byte[digestLength];
        digestLengthBytes.CopyTo(digest);
        data.CopyTo(digest, HeaderSize);

        return digest;
    }

    /// <summary>
    /// Splits the input buffer into all the messages that it can find by examining the first four bytes to determine the length of each message.
    /// </summary>
    /// <param name="data">An array of bytes that we need to find length prefixed messages in</param>
    /// <param name="callback">The callback to execute in the calling output for each message.</param>
    /// <returns>The number of bytes of the data buffer that were left over</returns>
    public static int ExtractMessages(ReadOnlySpan<byte> data, Action<byte[]> callback)
    {
        var found = true;
        var index = 0;

        do
        {
            if (data.Length-index > HeaderSize)
            {
                // Read how big the incoming message is supposed to be
                var digestLength = BitConverter.ToInt32(data.Slice(index, HeaderSize));

                // A length that does not even cover its own header cannot describe a message
                if (digestLength < HeaderSize)
                    throw new InvalidDataException($"Invalid message length prefix: {digestLength}");

                // If we have enough bytes in the buffer then we need to process the data
                if (data.Length-index >= digestLength)
                {
                    var digest = data.Slice(index+HeaderSize, digestLength-HeaderSize);

                    callback(digest.ToArray());
                    index+=digestLength;
                }
                else
                    // There are not enough bytes to process a complete message in the buffer, so we need to let the user know how many bytes were
                    // left over at the end
                    found = false;
            }
            else
            {
                // Not enough bytes left for another message, the remaining bytes are the left overs
                found = false;
            }
        } while (found);

        return (data.Length - index);
    }
}
