// Stand-in for Rssdp (not served): answers SSDP searches for the devices added to it.
using System.Net;
using Rssdp.Infrastructure;

namespace Rssdp.Infrastructure
{
    public interface ISsdpDevicePublisher : IDisposable
    {
        IEnumerable<SsdpRootDevice> Devices { get; }

        void AddDevice(SsdpRootDevice device);
    }
}

namespace Rssdp
{
    public class SsdpDevicePublisher : ISsdpDevicePublisher
    {
        private readonly SsdpCommunicationsServer _communicationsServer;
        private readonly List<SsdpRootDevice> _devices = [];

        public SsdpDevicePublisher(ISsdpCommunicationsServer communicationsServer)
        {
            _communicationsServer = (SsdpCommunicationsServer)communicationsServer;
            _communicationsServer.RequestReceived += OnRequestReceived;
        }

        public IEnumerable<SsdpRootDevice> Devices
        {
            get
            {
                lock (_devices)
                {
                    return _devices.ToArray();
                }
            }
        }

        /// <summary>
        /// Unlike Rssdp, which sends ssdp:alive notifications for an added device and repeats them
        /// on a timer, this stub sends none; the device is found only through M-SEARCH replies,
        /// which also go out at once rather than after a random delay up to MX.
        /// </summary>
        public void AddDevice(SsdpRootDevice device)
        {
            lock (_devices)
            {
                _devices.Add(device);
            }

            _communicationsServer.BeginListeningForBroadcasts();
        }

        private void OnRequestReceived(string text, IPEndPoint sender)
        {
            var message = SsdpMessage.Parse(text);
            if (!message.StartLine.StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase)
                || !string.Equals(message["MAN"], "\"ssdp:discover\"", StringComparison.OrdinalIgnoreCase)
                || message["ST"] is not { } searchTarget)
            {
                return;
            }

            foreach (var device in Devices)
            {
                var notificationType = searchTarget switch
                {
                    "ssdp:all" => device.FullDeviceType,
                    "upnp:rootdevice" => searchTarget,
                    _ when string.Equals(searchTarget, device.FullDeviceType, StringComparison.OrdinalIgnoreCase) => device.FullDeviceType,
                    _ when string.Equals(searchTarget, device.Udn, StringComparison.OrdinalIgnoreCase) => device.Udn,
                    _ => null
                };
                if (notificationType is null)
                {
                    continue;
                }

                var usn = notificationType == device.Udn ? device.Udn : $"{device.Udn}::{notificationType}";
                _ = _communicationsServer.SendMessage(
                    $"HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age = 1800\r\nEXT:\r\nLOCATION: {device.Location}\r\nST: {notificationType}\r\nUSN: {usn}\r\n\r\n",
                    sender);
            }
        }

        public void Dispose()
        {
            _communicationsServer.RequestReceived -= OnRequestReceived;
            _communicationsServer.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
