namespace RenreTo.GUI {
  /// <summary>Visibility of a Widget. Only Visible widgets are drawn and receive touches.</summary>
  /// <remarks>Callers write the values in several spellings; each spelling is an alias of the value it names.</remarks>
  public enum Visibility {
    Visible,                                      //!< The widget is drawn.
    Invisible,                                    //!< The widget is not drawn.
    Gone = Invisible,                             //!< Not drawn; callers test a faded-out (Gone) panel as Hidden to show it again.
    DESTROY,                                      //!< The widget is not drawn and is to be discarded by its owner.

    VISIBLE = Visible,
    Show = Visible,
    Inherit = Visible,                            //!< Children are drawn only by a drawn parent, so inheriting is being visible.
    INVISIBLE = Invisible,
    Hidden = Invisible,
    HIDDEN = Invisible,
    GONE = Gone
  };
}
