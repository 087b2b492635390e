/*
 * Wraps one asynchronous Resources load of type T and polls it for completion. Start issues the
 * request, and each Update call reports whether it has finished. When it finishes, the asset is
 * copied into LoadedAsset and every non-null action in FinishActions runs in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Load file from resources in thread. Can contain callbacks on load finish.
/// </summary>
public class LoadFromResourcesJob<T> where T : UnityEngine.Object 
{
    public readonly List<Action> FinishActions;
    private ResourceRequest _resourceRequest;
    private string _pathToImage;

    public LoadFromResourcesJob(string pathToImage)
    {
        FinishActions = new List<Action>();
        _pathToImage = pathToImage;
    }

    public string pathToImage
    {
        get {  return _pathToImage; }
    }

    public UnityEngine.Object LoadedAsset { get; private set; }

    public void Start() 
    {
        _resourceRequest = Resources.LoadAsync<T>(_pathToImage);
    }

    /// <summary>
    /// Returns false before Start and while loading. Every call made after the request finishes
    /// sets the asset again and runs all callbacks again.
    /// </summary>
    public bool Update() 
    {
        if (_resourceRequest == null)
        {
            return false;
        }

        if (_resourceRequest.isDone)
        {
            LoadedAsset = _resourceRequest.asset;  
            OnFinished();
            return true;
        }

        return false;
    }

    private void OnFinished()
    {
        foreach (var action in FinishActions)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
