// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate and AsyncOperation (Unity 4 API shape).
using System.Collections;

namespace UnityEngine {

    public class YieldInstruction {
    }

    // What StartCoroutine returns; yielding it waits for that coroutine to finish.
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done = true;
        internal Coroutine() { }
    }

    // Waits that many seconds of game time (scaled by Time.timeScale).
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Resumes after this frame's OnGUI.
    public sealed class WaitForEndOfFrame : YieldInstruction {
    }

    // Resumes after the next FixedUpdate.
    public sealed class WaitForFixedUpdate : YieldInstruction {
    }

    // A level load (Application.LoadLevelAsync) or an unload (Resources.UnloadUnusedAssets); yielding it waits until isDone.
    public class AsyncOperation : YieldInstruction {
        internal bool done;
        internal AsyncOperation() { done = true; }
        internal AsyncOperation(bool isDone) { done = isDone; }

        public bool isDone { get { return done; } }
        public int priority { get; set; }
    }
}
