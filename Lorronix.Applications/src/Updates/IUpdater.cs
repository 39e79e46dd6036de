/*
 * Update contracts: whether to update, whether the download fits, a download that reports progress
 * and returns the file path, its install, and a file's certificate check.
 */
namespace Lorronix.Applications.Updates;

public interface IUpdater
{
    Task<bool> HasToUpdate(CancellationToken cancellationToken);
    Task<bool> HasFreeSpaceToDownload(CancellationToken cancellationToken);
    Task<string> Download(IProgress<float> progress, CancellationToken cancellationToken);
    bool Install(string filePath);
}

public interface ICertificateValidator
{
    bool Validate(string filePath);
}
