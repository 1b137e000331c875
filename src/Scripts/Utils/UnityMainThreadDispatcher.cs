/*
 * Lets any thread hand work to Unity's main thread. Enqueue adds a delegate under a lock, and
 * Update drains the queue each frame, starting each item as a coroutine. One instance survives
 * scene loads, and later duplicates destroy themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    /// <summary>
    /// Static, so every caller shares one queue, and all access goes through lock.
    /// </summary>
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();
    private static UnityMainThreadDispatcher current = null;

    public void Update()
    {
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                // Runs inside the lock, which is reentrant, so a main-thread action may enqueue
                // more items, and those run in the same drain.
                _executionQueue.Dequeue().Invoke();
            }
        }
    }

    // Locks the queue and adds the IEnumerator to the queue
    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() => {
                StartCoroutine(action);
            });
        }
    }

    // Locks the queue and adds the Action to the queue
    public void Enqueue(Action action)
    {
        // The Action becomes a coroutine body and runs when Update starts that coroutine.
        Enqueue(ActionWrapper(action));
    }
    IEnumerator ActionWrapper(Action a)
    {
        a();
        yield return null;
    }

    public static UnityMainThreadDispatcher Instance()
    {
        if (current == null)
        {
            // Thrown when no instance has awakened or the last one was destroyed.
            throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
        }
        return current;
    }


    private void Awake()
    {
        if (current == null)
        {
            current = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

}
