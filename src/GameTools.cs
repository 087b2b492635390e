using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Helpers shared by the game: log printouts of lists, shuffling and random picks through
/// GameRandom, NGUI widget depths, identifiers, file downloads and sprite sheet frames.
/// </summary>
public static class GameTools
{
    /// <summary>
    /// Base depth of a card view that is not being moved: cards on the board sit at it, and cards
    /// in the hand go 5 lower per position from it.
    /// </summary>
    private const int DefaultDepth = 100;

    private const int FramesPerStep = 10;

    private const int DownloadBufferSize = 16 * 1024;

    #region Printouts

    /// <summary>
    /// For example "[Card A, Card B]"; "null" for no list.
    /// </summary>
    public static string ToPrintString<T>(this IEnumerable<T> items)
    {
        return items == null ? "null" : "[" + GetStringForList(items) + "]";
    }

    /// <summary>
    /// The items' own texts joined by ", ", for example "Card A, Card B".
    /// </summary>
    public static string GetStringForList<T>(IEnumerable<T> items)
    {
        if (items == null)
        {
            return "null";
        }

        var result = new StringBuilder();
        foreach (var item in items)
        {
            if (result.Length > 0)
            {
                result.Append(", ");
            }

            result.Append(item == null ? "null" : item.ToString());
        }

        return result.ToString();
    }

    #endregion

    #region Random

    /// <summary>
    /// Shuffles the list in place, passes times over. The method picks which of GameRandom's two
    /// shuffle generators is used, so both multiplayer sides shuffle the same cards alike whatever
    /// order they set them up in.
    /// </summary>
    public static void Shuffle<T>(IList<T> list, int passes, bool firstOrSecondMethod)
    {
        for (int pass = 0; pass < passes; pass++)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = GameRandom.NextShuffleValue(firstOrSecondMethod, 0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }

    /// <summary>
    /// One entry picked by GameRandom; the list must not be empty.
    /// </summary>
    public static T RandomEntry<T>(IList<T> list)
    {
        return list[GameRandom.NextValue(0, list.Count)];
    }

    #endregion

    #region Depth

    /// <summary>
    /// Moves every widget of the object and its children by depth (negative moves down).
    /// </summary>
    public static void AdjustDepth(GameObject go, int depth)
    {
        foreach (var widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            widget.depth += depth;
        }
    }

    /// <summary>
    /// Puts the object's lowest widget at depth, its other widgets keeping their places above it,
    /// so any earlier AdjustDepth is undone.
    /// </summary>
    public static void ResetDepth(GameObject go, int depth = DefaultDepth)
    {
        var widgets = go.GetComponentsInChildren<UIWidget>(true);
        if (widgets.Length == 0)
        {
            return;
        }

        AdjustDepth(go, depth - LowestDepth(widgets));
    }

    /// <summary>
    /// Lays the grid's cards out again and stacks their depths in child order from the lowest
    /// depth among them, each card above the one before, so no two cards share a depth.
    /// </summary>
    public static void RepositionDeckGridWithDepth(UIGrid grid)
    {
        List<Transform> children = grid.GetChildList();
        var childWidgets = new List<UIWidget[]>();
        int depth = int.MaxValue;

        foreach (var child in children)
        {
            var widgets = child.GetComponentsInChildren<UIWidget>(true);
            childWidgets.Add(widgets);
            if (widgets.Length > 0)
            {
                depth = Math.Min(depth, LowestDepth(widgets));
            }
        }

        for (int i = 0; i < children.Count; i++)
        {
            var widgets = childWidgets[i];
            if (widgets.Length == 0)
            {
                continue;
            }

            ResetDepth(children[i].gameObject, depth);
            depth = HighestDepth(widgets) + 1;
        }

        grid.Reposition();
    }

    private static int LowestDepth(UIWidget[] widgets)
    {
        int lowest = int.MaxValue;
        foreach (var widget in widgets)
        {
            lowest = Math.Min(lowest, widget.depth);
        }

        return lowest;
    }

    private static int HighestDepth(UIWidget[] widgets)
    {
        int highest = int.MinValue;
        foreach (var widget in widgets)
        {
            highest = Math.Max(highest, widget.depth);
        }

        return highest;
    }

    #endregion

    /// <summary>
    /// A new identifier, unique to this player: 32 hex digits.
    /// </summary>
    public static string GenerateId()
    {
        return Guid.NewGuid().ToString("N");
    }

    #region Download

    /// <summary>
    /// Downloads uri into the file pathToSave in the background. Progress goes from 0 to 1 when
    /// the size is known; finishCallback runs once the file is complete. A failed or aborted
    /// download is only logged, and the caller's stall check starts it again.
    /// </summary>
    public static RequestState DownloadFileFromWeb(string uri, string pathToSave, Action<float> progressCallback,
        Action finishCallback)
    {
        var requestState = new RequestState();
        Task.Run(() => Download(uri, pathToSave, progressCallback, finishCallback, requestState));
        return requestState;
    }

    private static async Task Download(string uri, string pathToSave, Action<float> progressCallback,
        Action finishCallback, RequestState requestState)
    {
        try
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, requestState.Token))
            {
                response.EnsureSuccessStatusCode();
                long length = response.Content.Headers.ContentLength ?? -1;
                long received = 0;
                var buffer = new byte[DownloadBufferSize];

                using (var input = await response.Content.ReadAsStreamAsync(requestState.Token))
                using (var output = File.Create(pathToSave))
                {
                    int count;
                    while ((count = await input.ReadAsync(buffer, 0, buffer.Length, requestState.Token)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        received += count;
                        if (length > 0 && progressCallback != null)
                        {
                            progressCallback((float)received / length);
                        }
                    }
                }
            }

            if (finishCallback != null)
            {
                finishCallback();
            }
        }
        catch (Exception e)
        {
            GameLogger.LogWarning(string.Format("Download of {0} stopped: {1}", uri, e.Message));
        }
    }

    #endregion

    /// <summary>
    /// Cuts a sprite sheet into its frames as the config (a TexturePacker plist) lists them under
    /// "frames", each with "frame" = "{{x,y},{w,h}}" counted from the top left. A few frames are
    /// cut per engine frame; onComplete gets them all in the config's order.
    /// </summary>
    public static IEnumerator SplitSpriteSheetToFrames(Texture2D texture, Dictionary<string, object> config,
        Action<Sprite[]> onComplete)
    {
        var frames = (Dictionary<string, object>)config["frames"];
        var sprites = new List<Sprite>();

        foreach (var pair in frames)
        {
            var frame = (Dictionary<string, object>)pair.Value;
            string[] values = ((string)frame["frame"]).Split(',');
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i].Trim('{', '}', ' ');
            }

            float x = float.Parse(values[0], CultureInfo.InvariantCulture);
            float y = float.Parse(values[1], CultureInfo.InvariantCulture);
            float width = float.Parse(values[2], CultureInfo.InvariantCulture);
            float height = float.Parse(values[3], CultureInfo.InvariantCulture);

            // Sprite rects count y from the bottom of the texture.
            var rect = new Rect(x, texture.height - y - height, width, height);
            var sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            sprite.name = pair.Key;
            sprites.Add(sprite);

            if (sprites.Count % FramesPerStep == 0)
            {
                yield return null;
            }
        }

        if (onComplete != null)
        {
            onComplete(sprites.ToArray());
        }
    }
}
