/*
 * Defines the player's command-line options type, adding nothing to CommandLineOptions.
 */
using Lorronix.Applications.CommandLine;

namespace Lorronix.Player.Library.CommandLine;

public class PlayerCommandLineOptions : CommandLineOptions { }
