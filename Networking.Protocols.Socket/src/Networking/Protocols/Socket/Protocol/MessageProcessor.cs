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
        var frameLength = data.Count + HeaderSize;
        var frameLengthBytes = BitConverter.GetBytes(frameLength).AsSpan();
        
        var frame = new byte[frameLength];
        frameLengthBytes.CopyTo(frame);
        data.CopyTo(frame, HeaderSize);

        return frame;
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
                var frameLength = BitConverter.ToInt32(data.Slice(index, HeaderSize));

                // A length that does not even cover its own header cannot describe a message
                if (frameLength < HeaderSize)
                    throw new InvalidDataException($"Invalid message length prefix: {frameLength}");

                // If we have enough bytes in the buffer then we need to process the data
                if (data.Length-index >= frameLength)
                {
                    var payload = data.Slice(index+HeaderSize, frameLength-HeaderSize);

                    callback(payload.ToArray());
                    index+=frameLength;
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
