/*
 * Collects timed text labels on a single component, which is found in the scene or created on
 * first use. DrawText is compiled only for the editor, so calls to it are removed wherever
 * UNITY_EDITOR is not defined.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class CatLabelDebug : MonoBehaviour
{
    /// <summary>
    /// A label's world position, text and optional colour, plus the Time.time after which it may be
    /// pruned.
    /// </summary>
    public class DebugLabel
    {
        public Vector3 pos;
        public string text;
        public Color? color;
        public float eraseTime;
    }

    private static CatLabelDebug _instance;
    private readonly List<DebugLabel> _labels = new List<DebugLabel>();

    static CatLabelDebug Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CatLabelDebug>();
                if (_instance == null)
                {
                    var go = new GameObject("CatLabelDebug");
                    _instance = go.AddComponent<CatLabelDebug>();
                }
            }

            return _instance;
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void DrawText(Vector3 pos, string text, Color? color = null, float duration = 0f)
    {
        Instance._labels.Add(new DebugLabel {
                text = text,
                color = color,
                pos = pos,
                eraseTime = Time.time + duration
            });

        // Expired labels are pruned only when a new label is drawn; a label with duration 0 stays
        // until a later call.
        var remove = new List<DebugLabel>();
        // Expired entries are gathered first and removed in a second pass, so the list is not
        // changed while it is being indexed.
        for (var i = 0; i < Instance._labels.Count; i++)
        {
            var l = Instance._labels[i];
            if (l.eraseTime < Time.time)
                remove.Add(l);
        }

        for (var i = 0; i < remove.Count; i++)
        {
            var l = remove[i];
            Instance._labels.Remove(l);
        }
    }
}
