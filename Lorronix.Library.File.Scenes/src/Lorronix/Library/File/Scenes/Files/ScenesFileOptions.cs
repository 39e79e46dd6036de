/*
 * Holds the scenes folder path; it must be non-empty, and its placeholder default is expanded at
 * startup.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.File.Scenes.Files;

public class ScenesFileOptions
{
	[Required] 
	public string ScenesPath { get; set; } = "%ApplicationDataPath%/scenes";
}
