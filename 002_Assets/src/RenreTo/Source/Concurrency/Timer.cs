/*
 * Wraps a callback that the shared Scheduler fires after Delay seconds, then every Period seconds
 * when Period is positive. The constructor makes sure the scheduler exists. Schedule and Stop go
 * through Scheduler.SharedInstance, which marks the timer as scheduled through SetScheduler.
 */
using System;

namespace RenreTo.Concurrency {
  public class Timer {
    public delegate void Handler(Timer timer);
    public Handler handler;

    private Scheduler scheduler;
    private bool running;
    private float delay;
    private float period;

    public Timer(Handler handler) : this(handler, 0f, 0f) { }
    public Timer(Handler handler, float delay) : this(handler, delay, 0f) { }

    public Timer(Handler handler, float delay, float period) {
      Scheduler.CreateScheduler();

      scheduler = null;
      this.handler = handler;
      running = false;
      this.delay = delay;
      this.period = period;
    }

    public float Delay {
      get {
        return delay;
      }
      set {
        // The scheduler reads Delay only at the moment the timer is scheduled, so Delay is fixed
        // while scheduled.
        if(IsScheduled())
          throw new InvalidOperationException("Scheduled Timers cannot set 'Delay' property!");
        
        delay = value;
      }
    }

    public float Period {
      get {
        return period;
      }
      set {
        period = value;

        // Rescheduling stops the timer and adds it again, so Delay is counted again from now.
        if(IsScheduled())
          scheduler.Reschedule(this);
      }
    }

    internal void SetScheduler(Scheduler scheduler) {
      this.scheduler = scheduler;
    }

    public bool IsScheduled() {
      return scheduler != null;
    }

    public bool IsRunning() {
      return running;
    }

    public void Schedule() {
      Scheduler sch = Scheduler.SharedInstance;
      sch.Schedule(this);
    }

    public void Stop() {
      Scheduler sch = Scheduler.SharedInstance;
      sch.Stop(this);
    }

    internal void Run() {
      running = true;
      // Handler exceptions are logged and swallowed, so the scheduler's loop goes on to other
      // timers.
      try {
        handler(this);
      } catch (Exception e) {
        UnityEngine.Debug.LogError(e.Message);
        UnityEngine.Debug.LogError(e.StackTrace);
      }

      running = false;
    }
  }
}
