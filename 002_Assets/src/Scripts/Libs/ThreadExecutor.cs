/*
 * Runs coroutines and queued actions on a singleton MonoBehaviour. Actions added through Execute
 * are held under a lock and run during the next Update, each receiving the executor as its
 * argument.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ThreadExecutor : MonoBehaviour {
  private static ThreadExecutor instance;
  private List<Action<object>> corrutines = new List<Action<object>>();

  public static void Execute(IEnumerator corrutine) {
    if(instance == null)
      InstantiateThreadExecutor();

    instance.StartCoroutine(corrutine);
  }

  public static void Execute(Action<object> action) {
    if(instance == null)
      InstantiateThreadExecutor();

    lock(instance) {
      instance.corrutines.Add(action);
    }
  }

  private static void InstantiateThreadExecutor() {
    GameObject go = new GameObject("_Threading");
    instance = go.AddComponent<ThreadExecutor>();
  }

  void Awake() {
    instance = this;
  }

  void Update() {
    if(corrutines.Count == 0) return;

    lock(instance) {
      // The queue is copied and cleared before invoking, so actions queued by a running action
      // wait for a later Update.
      List<Action<object>> pending = new List<Action<object>>(corrutines);
      corrutines.Clear();
      foreach(Action<object> corrutine in pending) {
        corrutine.Invoke(this);
      }
    }
  }
}
