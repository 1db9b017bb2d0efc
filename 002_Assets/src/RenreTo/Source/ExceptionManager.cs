/*
 * A lazily created singleton that passes exceptions to subscribers of UnhandledException instead
 * of throwing them.
 */
using System;

namespace RenreTo {
  public class ExceptionManager {
    private ExceptionManager() {}

    private static ExceptionManager instance = null;

    public static ExceptionManager Instance {
      get {
        if(instance == null) {
          instance = new ExceptionManager();
        }
        return instance;
      }
    }

    public event UnhandledExceptionEventHandler UnhandledException;

    public void Throw(Exception ex) {
      Throw(ex, false);
    }

    /// <summary>
    /// With no subscribers the exception is dropped; nothing is rethrown.
    /// </summary>
    public void Throw(Exception ex, bool isTerminating) {
      if(UnhandledException != null) {
        UnhandledException(this, new UnhandledExceptionEventArgs(ex, isTerminating));
      }
    }
  }
}
