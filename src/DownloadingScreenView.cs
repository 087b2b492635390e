/*
 * Shows asset download progress by reading DownloadAssetsController every frame into a bar, a
 * percent label, a package counter and a status label. The view destroys itself once the download
 * reports completion.
 */
using System;
using UnityEngine;

public class DownloadingScreenView : MonoBehaviour
{
    #region Inspector variables

    [SerializeField]
    private UIProgressBar _progressBar;

    [SerializeField]
    private UILabel _percentProgressLabel;

    [SerializeField]
    private UILabel _remainingPackagesLabel;

    [SerializeField]
    private UILabel _statusLabel;

    #endregion

    #region Unity lifecycle

    private void Start()
    {
        _progressBar.value = 0;
        _percentProgressLabel.text = 0.ToString();
    }

    private void Update()
    {
        var currentDownloadingPackageNumber =  DownloadAssetsController.Instance.CurrentDownloadingPackage;
        var totalPackagesCount = DownloadAssetsController.Instance.RemainingPackagesCount;

        _progressBar.value = DownloadAssetsController.Instance.DownloadProgress;
        // Math.Round rounds halves to even by default, so 0.456 shows 46% and 0.125 shows 12%.
        _percentProgressLabel.text = string.Format("{0}%", Math.Round(_progressBar.value * 100, 0));
        _statusLabel.text = DownloadAssetsController.Instance.DownloadState;
        _remainingPackagesLabel.text = string.Format("{0}/{1}", currentDownloadingPackageNumber, totalPackagesCount);

        // The screen closes only when the current package number equals the remaining count and
        // the state string is exactly "Complete".
        if (currentDownloadingPackageNumber == totalPackagesCount && DownloadAssetsController.Instance.DownloadState.Equals("Complete"))
        {
            Hide();
        }
    }

    #endregion

    #region DownloadingScreenView implementation

    public static DownloadingScreenView Create()
    {
        // Instantiates the DownloadingScreen prefab with a null parent.
        return UIHelper.Instance.CreatePrefab<DownloadingScreenView>(PrefabName.DownloadingScreen, null);
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    #endregion
}
