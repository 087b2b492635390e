/*
 * Reads a whole file from disk into LoadedBytes through the ThreadedJob hooks. ThreadFunction
 * reads PathToImage, and OnFinished then runs every non-null action in FinishActions in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Load image from disk in thread. Can contain callbacks on load finish.
/// </summary>
public class LoadTextureJob : ThreadedJob
{
    public byte[] LoadedBytes { get; private set; }

    public string TextureName;
    public string PathToImage;
    public readonly List<Action> FinishActions;

    public LoadTextureJob()
    {
        FinishActions = new List<Action>();
    }

    protected override void ThreadFunction()
    {
        LoadedBytes = File.ReadAllBytes(PathToImage);
    }

    protected override void OnFinished()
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
