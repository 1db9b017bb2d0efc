using UnityEngine;

namespace RenreTo.GUI {
  /// <summary>Sizes that keep the reference layout's proportions on screens of another aspect ratio.</summary>
  public static class AbsoluteLengthSizeController {

    /// <summary>A length of the reference layout, given in vertical units, as a horizontal length that shows the same
    /// number of pixels on this screen.</summary>
    public static float KeepRatio (int length) {
      float horizontal = (float) GUIManager.GetScreenWidth () / GUIManager.RelativeWidth;
      float vertical = (float) GUIManager.GetScreenHeight () / GUIManager.RelativeHeight;
      return length * vertical / horizontal;
    }
  }
}
