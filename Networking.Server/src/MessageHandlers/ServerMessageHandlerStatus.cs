/*
 * Handler result status; None is 0 and NotInSession is 2.
 */
namespace Networking.Server.MessageHandlers;

public enum ServerMessageHandlerStatus
{
   None,
   NotInSession = 2
}
