/*
 * Links a player to an item, with an optional loan deadline. The record-based constructor loads
 * both objects by id through new DAO instances. The other constructors take objects that are
 * already built.
 */
using UnityEngine;
using System;

public class PlayerItem {

    #region attributes

    private Item item;
    private Player player;
    private DateTime? loanDeadline;

    #endregion

    #region constructors

    public PlayerItem(DBPlayerItem dBPlayerItem) {
        PlayerDAO playerDAO = new PlayerDAO();
        ItemDAO itemDAO = new ItemDAO();

        this.item = itemDAO.GetItem(dBPlayerItem.ItemId);
        this.player = playerDAO.GetPlayer(dBPlayerItem.PlayerId);

        // A null or empty deadline string leaves loanDeadline null, meaning no deadline. Any other
        // string goes to DateTime.Parse, which throws if it cannot read it.
        if(!String.IsNullOrEmpty(dBPlayerItem.LoanDeadline)) {
            this.loanDeadline = DateTime.Parse(dBPlayerItem.LoanDeadline);
        }
    }

    public PlayerItem(Player player, Item item) : this(player, item, null) { }

    public PlayerItem(Player player, Item item, DateTime? loanDeadline) {
        this.item = item;
        this.player = player;
        this.loanDeadline = loanDeadline;
    }

    #endregion

    #region mutators

    /// <summary>
    /// These properties have only getters, so the player, item and deadline stay fixed once the
    /// object is constructed.
    /// </summary>
    public Item Item {
        get { return this.item; }
    }

    public Player Player {
        get { return this.player; }
    }

    public DateTime? LoanDeadline {
        get { return this.loanDeadline; }
    }

    #endregion
}
