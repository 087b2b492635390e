using System.Threading;

/// <summary>
/// Handle of a download started by GameTools.DownloadFileFromWeb; Abort stops it.
/// </summary>
public class RequestState
{
    private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

    public bool WasAborted { get; private set; }

    public CancellationToken Token
    {
        get { return _cancellation.Token; }
    }

    public void Abort()
    {
        WasAborted = true;
        _cancellation.Cancel();
    }
}
