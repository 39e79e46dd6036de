/*
 * SignalR tuning values: client and handshake timeouts as floats, plus a required nullable maximum
 * receive message size.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

public class SignalRConfiguration
{
    public float ClientTimeoutInterval { get; set; }
    public float HandshakeTimeout { get; set; }
    [Required]
    public long? MaximumReceiveMessageSize { get; set; }
}
