using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Fusion.Concurrency {
  /// <summary>
  /// Runs Works and actions on worker threads, and hands actions and coroutines to the main thread.
  /// The main thread side is a MonoBehaviour on the GameObject "__UnityThreading" (kept across scenes)
  /// that runs the queued actions in its Update.
  /// </summary>
  public class UnityThreading : MonoBehaviour {
    private const string GAMEOBJECT_NAME = "__UnityThreading";

    private static UnityThreading instance;
    private static readonly List<Action> mainThreadActions = new List<Action>();

    [ThreadStatic]
    private static bool isWorkerThread;

    /// <summary>Runs the work on a worker thread.</summary>
    public static void Schedule(Work work) {
      Schedule(new Action(work.DoWork));
    }

    /// <summary>Runs the action on a worker thread of its own, started at once.</summary>
    public static void Schedule(Action action) {
      CreateInstance();
      Thread thread = new Thread(delegate() {
        isWorkerThread = true;
        try {
          action();
        } catch (Exception e) {
          Debug.LogError("UnityThreading: " + e);
        }
      });
      thread.IsBackground = true;
      thread.Start();
    }

    /// <summary>Runs the coroutine on the main thread.</summary>
    public static void Schedule(IEnumerator coroutine) {
      CreateInstance();
      instance.StartCoroutine(coroutine);
    }

    /// <summary>Runs the action on the main thread, in the next Update.</summary>
    public static void RunInMainThread(Action action) {
      lock (mainThreadActions) {
        mainThreadActions.Add(action);
      }
      CreateInstance();
    }

    /// <summary>Blocks the calling thread for the given seconds.</summary>
    public static void Wait(float seconds) {
      Thread.Sleep(TimeSpan.FromSeconds(seconds));
    }

    private static void CreateInstance() {
      if (isWorkerThread || instance != null) {
        return;
      }
      GameObject go = new GameObject(GAMEOBJECT_NAME);
      DontDestroyOnLoad(go);
      instance = go.AddComponent<UnityThreading>();
    }

    void Update() {
      Action[] actions;
      lock (mainThreadActions) {
        actions = mainThreadActions.ToArray();
        mainThreadActions.Clear();
      }
      foreach (Action action in actions) {
        action();
      }
    }

    void OnDestroy() {
      lock (mainThreadActions) {
        mainThreadActions.Clear();
      }
    }
  }
}
