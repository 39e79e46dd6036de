// Stand-in for Rssdp (not served): the UDP sockets of SSDP (multicast group 239.255.255.250, port 1900).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rssdp.Infrastructure;

public interface ISocketFactory
{
    UdpClient CreateMulticastListener();

    UdpClient CreateUnicastClient();
}

/// <summary>Creates the sockets on the interface of <paramref name="ipAddress" />, or on any interface when it is null.</summary>
public class SocketFactory(string? ipAddress) : ISocketFactory
{
    internal const int MulticastPort = 1900;
    internal static readonly IPAddress MulticastAddress = IPAddress.Parse("239.255.255.250");

    private IPAddress LocalAddress => string.IsNullOrEmpty(ipAddress) ? IPAddress.Any : IPAddress.Parse(ipAddress);

    public UdpClient CreateMulticastListener()
    {
        UdpClient client = new(AddressFamily.InterNetwork);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        client.Client.Bind(new IPEndPoint(IPAddress.Any, MulticastPort));
        client.JoinMulticastGroup(MulticastAddress, LocalAddress);
        return client;
    }

    public UdpClient CreateUnicastClient()
    {
        UdpClient client = new(new IPEndPoint(LocalAddress, 0));
        if (!LocalAddress.Equals(IPAddress.Any))
        {
            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, LocalAddress.GetAddressBytes());
        }

        return client;
    }
}

public interface ISsdpCommunicationsServer : IDisposable
{
}

/// <summary>Listens for SSDP requests sent to the multicast group and answers them by unicast.</summary>
public class SsdpCommunicationsServer(ISocketFactory socketFactory) : ISsdpCommunicationsServer
{
    private readonly CancellationTokenSource _cancellation = new();
    private UdpClient? _listener;

    internal event Action<string, IPEndPoint>? RequestReceived;

    internal ISocketFactory SocketFactory { get; } = socketFactory;

    internal void BeginListeningForBroadcasts()
    {
        if (_listener is not null)
        {
            return;
        }

        _listener = SocketFactory.CreateMulticastListener();
        _ = Listen(_listener, _cancellation.Token);
    }

    internal Task SendMessage(string message, IPEndPoint destination)
    {
        var data = Encoding.UTF8.GetBytes(message);
        return _listener!.SendAsync(data, data.Length, destination);
    }

    private async Task Listen(UdpClient listener, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var result = await listener.ReceiveAsync(cancellationToken);
                RequestReceived?.Invoke(Encoding.UTF8.GetString(result.Buffer), result.RemoteEndPoint);
            }
            catch (Exception exception) when (exception is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
        }
    }

    public void Dispose()
    {
        _cancellation.Cancel();
        _listener?.Dispose();
        GC.SuppressFinalize(this);
    }
}
