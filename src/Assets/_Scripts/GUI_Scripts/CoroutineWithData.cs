/*
 * Runs an enumerator as a coroutine on owner and keeps the last value it yielded in result, so a
 * caller can yield on coroutine and then read result.
 */
using System.Collections;
using UnityEngine;

public class CoroutineWithData
{
    public Coroutine coroutine;
    public object result;
    private IEnumerator target;

    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            // Each yielded value overwrites result, so after the run it holds the final yield, or
            // null if there was none.
            result = target.Current;
            yield return result;
        }
    }
}
