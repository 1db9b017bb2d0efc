using System.Threading;

namespace Fusion.Concurrency {
  /// <summary>
  /// A piece of work that UnityThreading.Schedule runs on a worker thread (it must not touch Unity objects;
  /// it hands results back with UnityThreading.RunInMainThread).
  /// </summary>
  public abstract class Work {
    protected abstract void DoInternalWork();

    protected void Sleep(int milliseconds) {
      Thread.Sleep(milliseconds);
    }

    internal void DoWork() {
      DoInternalWork();
    }
  }
}
