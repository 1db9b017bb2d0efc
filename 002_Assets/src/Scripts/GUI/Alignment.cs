namespace RenreTo.GUI {
  /// <summary>Alignment of a Widget inside its area.</summary>
  public enum Alignment {
    MiddleCenter
  };
}
