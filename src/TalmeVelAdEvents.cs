/// <summary>
/// Ad event callbacks: a start with status text, plus reward confirmation, unavailable, closed,
/// ready and shown events, each for a zone.
/// </summary>
public interface TalmeVelAdEvents
{
    void OnStarted(string statusText);
    void OnAdRewardConfirmation(string zone);
    void OnAdUnavailable(string zone);
    void OnAdClosed(string zone);
    void OnAdReady(string zone);
    void OnAdShown(string zone);
}
