/*
 * A Unity component that fires Timer objects from Update, using Time.realtimeSinceStartup so
 * timing ignores time scale. Timers sit in a list sorted by next fire time, and a dictionary maps
 * each Timer to its entry. A cached earliest time lets frames with nothing due return at once.
 * Timer creates the shared instance through CreateScheduler, and Awake publishes it as
 * SharedInstance.
 */
using UnityEngine;
using System.Collections.Generic;
using RenreTo.Concurrency;

public class Scheduler : MonoBehaviour {
  private class ScheduledTimer {
    private Timer timer;
    private float scheduledTime;
    private float nextFireTime;

    public ScheduledTimer(Timer timer) {
      this.timer = timer;
      this.scheduledTime = Time.realtimeSinceStartup;
      this.nextFireTime = scheduledTime + this.timer.Delay;
    }

    public Timer Timer {
      get { return timer; }
    }

    public float ScheduledTime {
      get { return scheduledTime; }
    }

    public float NextFireTime {
      get { return nextFireTime; }
    }

    /// <summary>
    /// One-shot timers keep their past fire time, which makes ExecuteScheduling stop them. Periodic
    /// timers skip missed periods: with fire time 11, period 0.5 and now 12.1, the time moves to
    /// 12.5, so the timer runs once rather than three times.
    /// </summary>
    public void CalculateNextFireTime() {
      if(timer.Period <= 0f)
        return;

      while(Time.realtimeSinceStartup >= nextFireTime)
        nextFireTime += timer.Period;
    }
  }

  private Dictionary<Timer, ScheduledTimer> mappedTimers = new Dictionary<Timer, ScheduledTimer>();
  private List<ScheduledTimer> timers = new List<ScheduledTimer>();
  private float nextFireTime = float.PositiveInfinity;

  private static readonly string DEFAULT_SCHEDULER_GAMEOBJECT_NAME = "_Scheduler";
  private static readonly string DEFAULT_SCHEDULER_PATH = "/" + DEFAULT_SCHEDULER_GAMEOBJECT_NAME;
  private static Scheduler sharedScheduler = null;

  public static Scheduler SharedInstance { get { return sharedScheduler; } }

  public static void CreateScheduler() {
    if(sharedScheduler != null) return;

    GameObject schedulerGameObject = GameObject.Find(DEFAULT_SCHEDULER_PATH);
    if(schedulerGameObject == null) schedulerGameObject = new GameObject(DEFAULT_SCHEDULER_GAMEOBJECT_NAME);
    Scheduler existingScheduler =  schedulerGameObject.GetComponent<Scheduler>();
    if(existingScheduler == null) schedulerGameObject.AddComponent<Scheduler>();
  }

  void Awake() {
    sharedScheduler = this;
  }

  // Use this for initialization
  void Start () {
  }
	
  // Update is called once per frame
  void Update () {
    ExecuteScheduling();
  }

  /// <summary>
  /// Scheduling a timer that is already in the dictionary makes Dictionary.Add throw, so a
  /// scheduled timer must be stopped first.
  /// </summary>
  public void Schedule(Timer timer) {
    ScheduledTimer scheduledTimer = new ScheduledTimer(timer);
    mappedTimers.Add(timer, scheduledTimer);
    timer.SetScheduler(this);
    Schedule(scheduledTimer);
  }

  private void Schedule(ScheduledTimer scheduledTimer) {
    timers.Remove(scheduledTimer);

    int i = 0;
    // Inserts before entries with an equal fire time, keeping the list sorted so index 0 is the
    // next due.
    while(i < timers.Count && timers[i].NextFireTime < scheduledTimer.NextFireTime)
      i++;

    timers.Insert(i, scheduledTimer);

    if(scheduledTimer.NextFireTime < nextFireTime)
      nextFireTime = scheduledTimer.NextFireTime;
  }

  public void Reschedule(Timer timer) {
    Stop(timer);
    Schedule(timer);
  }

  public void Stop(Timer timer) {
    if(mappedTimers.ContainsKey(timer)) {
      ScheduledTimer scheduledTimer = mappedTimers[timer];
      timers.Remove(scheduledTimer);
      mappedTimers.Remove(timer);
      timer.SetScheduler(null);

      nextFireTime = timers.Count > 0 ? timers[0].NextFireTime : float.PositiveInfinity;
    }
  }

  void ExecuteScheduling() {
    // Checks the cached earliest time before touching the list.
    if(timers.Count > 0 && Time.realtimeSinceStartup >= nextFireTime) {
      ScheduledTimer scheduledTimer = timers[0];

      while(scheduledTimer != null && scheduledTimer.NextFireTime < Time.realtimeSinceStartup) {
        scheduledTimer.Timer.Run();
        ScheduledTimer current;
        // The handler may have stopped or rescheduled its own timer, so the entry is reused only
        // if it is still the one in the dictionary.
        bool stillScheduled = mappedTimers.TryGetValue(scheduledTimer.Timer, out current) && current == scheduledTimer;
        scheduledTimer.CalculateNextFireTime();

        if(stillScheduled && scheduledTimer.NextFireTime > Time.realtimeSinceStartup)
          Schedule(scheduledTimer);
        else if(stillScheduled)
          Stop(scheduledTimer.Timer);

        if(timers.Count > 0) {
          scheduledTimer = timers[0];
          nextFireTime = scheduledTimer.NextFireTime;
        } else {
          scheduledTimer = null;
          nextFireTime = float.PositiveInfinity;
        }
      }
    }
  }
}
