// Stand-in for the LeanTween plug-in: scale and move tweens of a GameObject's transform, stepped each frame in game time.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plug-in's LTDescr has chained setters such as setEase, setDelay and setOnComplete; this one
/// has none, so every tween here runs linearly, with no delay or callback.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal bool scale;
    internal Vector3 from, to;
    internal float time, passed;
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(gameObject, true, gameObject.transform.localScale, to, time);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(gameObject, false, gameObject.transform.position, to, time);

    static LTDescr Add(GameObject target, bool scale, Vector3 from, Vector3 to, float time)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
        var d = new LTDescr { target = target, scale = scale, from = from, to = to, time = time };
        runner.tweens.Add(d);
        return d;
    }

    void Update()
    {
        for (int i = 0; i < tweens.Count; i++)
        {
            LTDescr d = tweens[i];
            if (d.target == null)
            {
                tweens.RemoveAt(i--);
                continue;
            }
            d.passed += Time.deltaTime;
            float t = d.time > 0f ? Mathf.Clamp01(d.passed / d.time) : 1f;
            Vector3 v = Vector3.Lerp(d.from, d.to, t);
            if (d.scale)
                d.target.transform.localScale = v;
            else
                d.target.transform.position = v;
            if (t >= 1f)
                tweens.RemoveAt(i--);
        }
    }
}
