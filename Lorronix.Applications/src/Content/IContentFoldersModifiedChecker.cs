/*
 * Contract reporting whether configured content folders differ from the stored settings.
 */
namespace Lorronix.Applications.Content;

public interface IContentFoldersModifiedChecker
{
    bool IsModified();
}
