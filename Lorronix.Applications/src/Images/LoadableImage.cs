/*
 * Downloads an image into memory on demand and tracks its state as not loaded, loading or loaded,
 * raising events as it moves between states. Load cancels any running load, links a fresh
 * cancellation source to the caller's token, downloads into a memory stream and keeps the bytes on
 * success. Update swaps the URI and, when the ETag changes, cancels a running load and drops
 * loaded bytes so that the next Load fetches again. A handler added while a load is running or
 * after it has finished is called at once, so late subscribers still see the start or the
 * completion.
 */
using Lorronix.Library.File.Files;

namespace Lorronix.Applications.Images;

internal sealed class LoadableImage : ILoadableImage
{
    /// <summary>
    /// Source of the newest load. Load replaces it, and the catch block compares it by reference to
    /// tell whether a cancellation belongs to the newest load or to one it superseded.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;

    private readonly IFileDownloader _fileDownloader;

    public string Identifier { get; }
    public string? ETag { get; set; }
    public Uri? Uri { get; set; }
    public LoadableImageState State { get; set; }
    public byte[]? Bytes { get; private set; }

    private event EventHandler<LoadableImageEventArgs>? onLoadStarted;
    public event EventHandler<LoadableImageEventArgs>? OnLoadStarted
    {
        add
        {
            // Only the handler being added is invoked here, not the ones already registered, and
            // it is then registered for later loads as well.
            if (State == LoadableImageState.Loading)
            {
                value(this, new LoadableImageEventArgs(this));
            }

            onLoadStarted += value;
        }
        remove => onLoadStarted -= value;
    }

    private event EventHandler<LoadableImageEventArgs>? onLoadCompleted;
    public event EventHandler<LoadableImageEventArgs>? OnLoadCompleted
    {
        add
        {
            // A subscriber that arrives after loading finished gets the completed callback
            // straight away, so it can read Bytes without waiting for another load.
            if (State == LoadableImageState.Loaded)
            {
                value(this, new LoadableImageEventArgs(this));
            }

            onLoadCompleted += value;
        }
        remove => onLoadCompleted -= value;
    }

    public event EventHandler<LoadableImageEventArgs>? OnLoadFailed;
    public event EventHandler<LoadableImageEventArgs>? OnLoadCanceled;

    public LoadableImage(IFileDownloader fileDownloader, string identifier, Uri uri, string etag)
    {
        _fileDownloader = fileDownloader;
        Identifier = identifier;
        Uri = uri;
        ETag = etag;
        State = LoadableImageState.NotLoaded;
    }

    public void Update(Uri uri, string etag)
    {
        Uri = uri;

        // A stored ETag that is non-empty and matches ordinally means the content is unchanged, so
        // only the URI is replaced. For example, with stored ETag "x", Update(newUri, "x") returns
        // here and keeps Bytes, while Update(newUri, "y") goes on. An empty stored ETag never
        // matches, so it always goes on.
        if(!string.IsNullOrEmpty(ETag) && ETag.Equals(etag, StringComparison.Ordinal))
        {
            return;
        }

        ETag = etag;

        TryCancelLoad();

        // Only a finished image is reset here. A load that was running is reset by its own catch
        // block after TryCancelLoad cancels it.
        if (State is LoadableImageState.Loaded)
        {
            Bytes = null;
            State = LoadableImageState.NotLoaded;
        }
    }

    public void TryCancelLoad()
    {
        if (State is LoadableImageState.Loading)
        {
            CancelLoad();
        }
    }

    private void CancelLoad()
    {
        _cancellationTokenSource?.Cancel();
    }

    public async Task Load(CancellationToken cancellationToken)
    {
        CancellationTokenSource? cancellationTokenSource = null;
        try
        {
            // Runs before the field is overwritten, so the source that gets canceled is the
            // previous load's.
            TryCancelLoad();
            // The local copy survives a newer Load replacing the field, and the catch block
            // compares the two.
            cancellationTokenSource = _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            State = LoadableImageState.Loading;
            Bytes = null;
            onLoadStarted?.Invoke(this, new LoadableImageEventArgs(this));

            await using MemoryStream imageStream = new();

            // A failed download comes back as a result, not as an exception, and leads to the
            // failed branch below. Uri is assumed non-null here.
            FluentResults.ResultBase result = await _fileDownloader.Start(Uri!, imageStream,
                null, _cancellationTokenSource.Token);

            if (result.IsSuccess)
            {
                Bytes = imageStream.ToArray();

                State = LoadableImageState.Loaded;
                onLoadCompleted?.Invoke(this, new LoadableImageEventArgs(this));
            }
            else
            {
                State = LoadableImageState.NotLoaded;
                OnLoadFailed?.Invoke(this, new LoadableImageEventArgs(this));
            }

            // Cleared only when the download finished without an exception. Once it is null, a
            // later TryCancelLoad has nothing to cancel.
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
        }
        catch (OperationCanceledException)
        {
            // A newer load has replaced this one; leave its state untouched.
            if (!ReferenceEquals(cancellationTokenSource, _cancellationTokenSource))
            {
                return;
            }

            // Reached only by the newest load, so a superseded load never resets the state or
            // raises OnLoadCanceled.
            Bytes = null;
            State = LoadableImageState.NotLoaded;
            OnLoadCanceled?.Invoke(this, new LoadableImageEventArgs(this));
            return;
        }
    }
}
