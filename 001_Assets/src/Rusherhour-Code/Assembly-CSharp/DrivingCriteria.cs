/*
 * A plain record linking an AI player to a path and a probability.
 */
using System;


using UnityEngine;

public class DrivingCriteria
{
  private int id;
  private string path;
  private float probability;
  private AIPlayer aiPlayer;

  /// <summary>
  /// A fresh instance has id -1, an empty path, probability 1 and no AI player.
  /// </summary>
  public DrivingCriteria()
  {
    this.id = -1;
    this.path = String.Empty;
    this.probability = 1;
    this.aiPlayer = null;
  }

  public int Id
  {
    get { return id; }
    set { id = value; }
  }

  public string Path
  {
    get { return path; }
    set { path = value; }
  }

  public float Probability
  {
    get { return probability; }
    set { probability = value; }
  }

  public AIPlayer AIPlayer
  {
    get { return aiPlayer; }
    set { aiPlayer = value; }
  }
}
