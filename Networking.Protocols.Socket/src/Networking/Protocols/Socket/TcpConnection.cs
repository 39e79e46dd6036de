/*
 * Wraps a TCP socket as an INetworkConnection using the Begin/End asynchronous socket pattern.
 * MessageProcessor frames each outgoing payload with a four-byte length prefix. Incoming bytes are
 * buffered until ExtractMessages yields whole frames, which go first to CustomMessageProcessor and
 * otherwise out as OnMessageReceived. SendEvent marshals every event through the Dispatcher
 * delegate, and SocketStatus gates sending, receiving and closing. A KeepAliveService created in
 * the constructor sends periodic queries and closes the connection when replies stop.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Connection.Events;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;

namespace Networking.Protocols.Socket;

public class TcpConnection : INetworkConnection
{
    /// <summary>
    /// Receive chunk size; a frame larger than this arrives over several ReadCallback calls and is
    /// reassembled in _byteList.
    /// </summary>
    private const int BufferSize = 1024;
    private readonly byte[] _buffer = new byte[BufferSize];
    /// <summary>
    /// Holds received bytes that do not yet form a complete frame, carried from one ReadCallback to
    /// the next.
    /// </summary>
    private readonly List<byte> _byteList = [];
    private readonly KeepAliveService _keepAliveService;
    private readonly ILogger _logger;
    private System.Net.Sockets.Socket? _socket;
    private bool _isReceiving;
    /// <summary>
    /// Sees each complete payload before OnMessageReceived; returning true marks it handled, so no
    /// event is raised.
    /// </summary>
    public Func<TcpConnection, byte[], bool>? CustomMessageProcessor { get; set; }
    /// <summary>
    /// Runs event callbacks; while this is null, SendEvent logs an error and drops the event.
    /// </summary>
    public Action<Action>? Dispatcher { get; set; }

    public enum SocketStatusTypes
    {
        Unknown,
        Opened,
        Closed,
        Opening,
        Closing
    }

    /// <summary>
    /// Starts both keep-alive timers at once; their callbacks do nothing until Connected is true.
    /// </summary>
    public TcpConnection(
        KeepAliveServiceFactory keepAliveServiceFactory,
        ILogger<TcpConnection> logger
    ) {
        _logger = logger;
        _keepAliveService = keepAliveServiceFactory.Create(this);
        _keepAliveService.ResetDeadTimer();
        _keepAliveService.ResetKeepAliveTimer();
    }

    /// <summary>
    /// For an already accepted socket, receiving starts immediately inside the constructor.
    /// </summary>
    public TcpConnection(
        KeepAliveServiceFactory keepAliveServiceFactory,
        System.Net.Sockets.Socket socket,
        ILogger<TcpConnection> logger
    ) : this(keepAliveServiceFactory, logger) => SetSocket(socket);

    private void SetSocket(System.Net.Sockets.Socket socket)
    {
        _socket = socket;
        SocketStatus = socket.Connected ? SocketStatusTypes.Opened : SocketStatusTypes.Closed;
        Endpoint = _socket.RemoteEndPoint?.ToString();

        try
        {
            if (Connected)
            {
                _socket.BeginReceive(_buffer, 0, BufferSize, SocketFlags.None, ReadCallback, this);
            }
            else
            {
                _logger.LogWarning("Socket disconnected, before sending any data");
                Close();
            }
        }
        catch (System.Net.Sockets.SocketException ex)
        {
            _logger.LogError(ex, "Error receiving Data");
            SendEvent(() => RaiseError(ex));
            Close();
        }
        catch (ObjectDisposedException ex)
        {
            _logger.LogWarning(ex, "Socket was closed, something to receive was pending");
            Close();
        }
        catch (Exception ex)
        {
            LogUnhandledError(ex);
            SendEvent(() => RaiseError(ex));
            Close();
        }
    }

    public event EventHandler<MessageReceivedEventArgs> OnMessageReceived = delegate { };
    public event EventHandler<ConnectionErrorEventArgs> OnError = delegate { };
    public event EventHandler OnConnected = delegate { };
    public event EventHandler OnDisconnected = delegate { };
    public event EventHandler OnReconnecting = delegate { };
    public event EventHandler OnReconnected = delegate { };

    public void Connect(Uri uri)
    {
        // An open socket makes the call a no-op; otherwise any previous socket is disposed and
        // replaced.
        if (_socket?.Connected ?? false)
            return;

        // Only the first address DNS returns for the host is tried.
        var ipAddress = Dns.GetHostEntry(uri.Host).AddressList[0];
        var endpoint = new IPEndPoint(ipAddress, uri.Port);

        _socket?.Dispose();
        _socket = new System.Net.Sockets.Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

        // Turning off IPv6Only makes the IPv6 socket dual-mode, so it can also reach IPv4-mapped
        // addresses.
        if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
            _socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);

        try
        {
            _logger.LogInformation("Socket connecting to: {Endpoint}", endpoint);
            SocketStatus = SocketStatusTypes.Opening;
            // The socket is passed as state so ConnectCallback ends the connect on the socket that
            // began it.
            _socket.BeginConnect(endpoint, ConnectCallback, _socket);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error connecting client [begin]");
            SendEvent(() => RaiseError(ex));
        }
    }

    public SocketStatusTypes SocketStatus { get; set; }
    public string? Endpoint { get; private set; }
    /// <summary>
    /// False once Close has begun, even while the socket still reports connected. Sends then fail
    /// and the receive loop stops re-arming.
    /// </summary>
    public bool Connected => (_socket?.Connected ?? false) && SocketStatus != SocketStatusTypes.Closing && SocketStatus != SocketStatusTypes.Closed;

    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            var socket = (System.Net.Sockets.Socket)ar.AsyncState!;
            socket.EndConnect(ar);

            SocketStatus = SocketStatusTypes.Opened;
            Endpoint = socket.RemoteEndPoint?.ToString();

            _logger.LogInformation("Socket connected to: {Endpoint}", Endpoint);

            SendEvent(() => OnConnected(this, EventArgs.Empty));

            // Starts the receive loop that ReadCallback keeps re-posting.
            Receive();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error connecting client [end]");
            SendEvent(() => RaiseError(ex));
        }
    }

    public void Send(ArraySegment<byte> data)
    {
        try
        {
            if (Connected)
            {
                // Each payload is framed separately: a 10-byte payload becomes a 14-byte frame
                // whose first four bytes hold 14 in BitConverter's byte order.
                var message = MessageProcessor.GenerateMessage(data);
                // Send data asynchronously
                _socket!.BeginSend(
                    message, 0, message.Length, SocketFlags.None, SendCallback, _socket
                );
            }
            else
            {
                // Sending while not connected is reported as an error event instead of throwing.
                _logger.LogError("Invalid connection when sending data to {Endpoint}", Endpoint);
                SendEvent(() => RaiseError(new InvalidOperationException("Invalid connection when sending data to {Endpoint}")));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error Sending data [begin] to {Endpoint}", Endpoint);
            SendEvent(() => RaiseError(ex));
        }
    }

    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            var socket = (System.Net.Sockets.Socket)ar.AsyncState!;
            // A socket that has dropped skips EndSend, so its completion is not observed.
            if (!socket.Connected)
                return;

            socket.EndSend(ar);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending Data [end]");
            SendEvent(() => RaiseError(ex));
        }
    }


    private void Receive()
    {
        try
        {
            if (_socket!.Connected)
                _socket.BeginReceive(_buffer, 0, BufferSize, SocketFlags.None, ReadCallback, this);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error receiving Data [begin]");
            SendEvent(() => RaiseError(ex));
            Close();
        }
    }

    /// <summary>
    /// Each completion appends the received bytes to _byteList and extracts every whole frame. It
    /// keeps the unconsumed tail, then posts the next receive while still connected.
    /// </summary>
    private void ReadCallback(IAsyncResult ar)
    {
        try
        {
            // Read the number of received bytes
            var bytesRead = 0;
            if (!_isReceiving)
            {
                _isReceiving = true;                
            }
            // Zero bytes means the peer closed its side, and a socket that is no longer connected
            // also yields zero; both lead to Close.
            bytesRead = _socket?.Connected != true ? 0 : _socket.EndReceive(ar);

                if (bytesRead <= 0)
                {
                    _logger.LogInformation("Client graceful disconnection detected (0 bytes read on ReadCallback)");
                    Close();
                    return;
                }

                _byteList.AddRange(_buffer.AsSpan().Slice(0, bytesRead).ToArray());
                var byteArray = _byteList.ToArray().AsSpan();
                // Example: _byteList holds 10 bytes starting with length 6. ExtractMessages hands
                // a 2-byte payload to the callback, stops because the remaining 4 bytes are not
                // more than a header, and returns 4.
                var leftBytes = MessageProcessor.ExtractMessages(byteArray, messageContent => {
                    if (OnMessageReceived is null)
                        return;

                    // Messages the custom processor claims, such as keep-alives, stop here;
                    // everything else is raised on the dispatcher.
                    if (CustomMessageProcessor?.Invoke(this, messageContent) != true)
                    {
                        SendEvent(() =>
                            OnMessageReceived(this, new MessageReceivedEventArgs(messageContent))
                        );
                    }
                });

                _byteList.Clear();
                // Keeps only the unconsumed tail; with leftBytes 0 the range is empty and the list
                // ends up empty.
                _byteList.AddRange(byteArray[^leftBytes..].ToArray());

            if (Connected)
                _socket.BeginReceive(_buffer, 0, BufferSize, SocketFlags.None, ReadCallback, this);
        }
        catch (System.Net.Sockets.SocketException ex)
        {
            _logger.LogError(ex, "Error receiving Data");
            SendEvent(() => RaiseError(ex));
            Close();
        }
        catch (ObjectDisposedException ex)
        {
            // A receive still pending when Close disposed the socket ends here, so only a warning
            // is logged.
            _logger.LogWarning(ex, "Socket was closed, something to receive was pending");
        }
        catch (InvalidDataException ex)
        {
            // A length prefix below four bytes means the stream can no longer be framed, so the
            // connection is closed.
            _logger.LogError(ex, "Invalid data received from {Endpoint}", Endpoint);
            SendEvent(() => RaiseError(ex));
            Close();
        }
        catch (Exception ex)
        {
            LogUnhandledError(ex);
            SendEvent(() => RaiseError(ex));
        }
    }

    public void OnDeadConnection() => Close();

    /// <summary>
    /// The peer's query is answered with a reply. A reply to our query shows the peer is alive and
    /// restarts the dead timer.
    /// </summary>
    public void OnKeepAlive(KeepAliveMessage keepAliveMessage)
    {
        if (keepAliveMessage.IsQuery)
        {
            _keepAliveService.SendKeepAlive(false);
        }
        else
        {
            _keepAliveService.ResetDeadTimer();
        }
    }

    public void Close()
    {
        // The status check makes repeated calls no-ops, whether they come from the dead timer, a
        // zero-byte read or the caller.
        if (SocketStatus is SocketStatusTypes.Closing or SocketStatusTypes.Closed)
        {
            _logger.LogDebug("Multiple calls on Close detected when Closing {Endpoint}", Endpoint);
            return;
        }

        if (_socket == null)
        {
            _logger.LogDebug("Close called when the inner socket was null");
            return;
        }

        // Setting Closing first makes Connected false, which stops further sends and receive
        // re-arming during shutdown.
        SocketStatus = SocketStatusTypes.Closing;

        _logger.LogInformation("Closing {Endpoint}", Endpoint);

        // Stops both timers so no keep-alive query or dead-connection close fires after this.
        _keepAliveService.DisposeTimers();

        try
        {
            // OnDisconnected is raised before the socket is disconnected or disposed.
            SendEvent(() => {
                OnDisconnected?.Invoke(this, EventArgs.Empty);
            });
        }
        catch (Exception ex)
        {
            LogUnhandledError(ex);
            SendEvent(() => RaiseError(ex));
        }
        finally
        {
            // Check if the socket is still connected before trying to disconnect
            if (Connected)
            {
                // Begin disconnect
                _socket.BeginDisconnect(false, DisconnectCallback, _socket);
            }
            else
            {
                SocketStatus = SocketStatusTypes.Closed;
                // Directly dispose of the socket object if it is not connected
                _socket.Dispose();
                _socket = null;
            }
        }
    }

    /// <summary>
    /// Completes the asynchronous disconnect, then disposes the socket and marks the connection
    /// Closed.
    /// </summary>
    private void DisconnectCallback(IAsyncResult ar)
    {
        // Perform the actual EndDisconnect to complete the asynchronous disconnect
        var socket = (System.Net.Sockets.Socket)ar.AsyncState!;
        socket.EndDisconnect(ar);

        // Dispose of the socket after the disconnect completes
        _socket?.Dispose();
        _socket = null;

        SocketStatus = SocketStatusTypes.Closed;
    }

    /// <summary>
    /// Every event leaves the connection through here. Exceptions from the dispatcher are logged
    /// and not passed back to the socket callback.
    /// </summary>
    private void SendEvent(Action callback)
    {
        try {
            if (Dispatcher != null) {
                Dispatcher.Invoke(callback);
            } else {
                _logger.LogError("Dispatcher not assigned");
            }
        } catch (Exception ex) {
            LogUnhandledError(ex);
        }
    }

    private void RaiseError(Exception e)
    {
        // With OnError unset, ExceptionDispatchInfo rethrows the exception with its original stack
        // trace.
        if (OnError is not null) {
            OnError(this, new ConnectionErrorEventArgs(e));
            return;
        }
        // If nobody is listening to the OnError in the user space.
        // Rethrow the exception to see the error and help debugging
        ExceptionDispatchInfo.Capture(e).Throw();
    }

    private void LogUnhandledError(Exception e) => _logger.LogError(e, "Unhandled error");
}
