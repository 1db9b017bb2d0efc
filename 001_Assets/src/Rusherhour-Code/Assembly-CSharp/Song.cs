/*
 * One song entry from the JSON list; file names its bundle.
 */
using System;

[ Serializable ]
public class Song
{
  public string name;
  public string author;
  public string year;
  public string file;
}
