/*
 * Keeps cut-scene flags in one JSON object string. Each read or write parses the whole string, and
 * each write serializes it back.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class CutScenesProgress {
    public string CutScenes { get; private set; }

    public CutScenesProgress() {
        // Starts as an empty JSON object, so the first Parse has an object to index.
        CutScenes = "{}";
    }

    public void SetBool(string key, bool value) {
        JSONNode cutScenes = SimpleJSON.JSON.Parse(CutScenes);

        cutScenes[key].AsBool = value;

        CutScenes = cutScenes.ToString();
    }

    public bool GetBool(string key, bool defaultValue = false) {
        JSONNode cutScenes = SimpleJSON.JSON.Parse(CutScenes);
        if (cutScenes[key] != null) {
            return cutScenes[key].AsBool;
        }

        return defaultValue;
    }

    public void ResetAll() {
        CutScenes = "{}";
    }
}
