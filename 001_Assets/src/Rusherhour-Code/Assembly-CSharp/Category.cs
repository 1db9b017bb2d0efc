/*
 * A content category built from a DBCategory record. It carries a nullable publishing date, used
 * to tell whether it counts as new, and an icon path loaded from Resources.
 */
using System;
using UnityEngine;

public class Category
{
  private int id;
  private string name;
  private string icon;
  private DateTime? publishingDate;

  public Category()
  {
    this.id = 0;
    this.name = null;
    this.icon = null;
    this.publishingDate = null;
  }

  public Category(DBCategory dbCategory)
  {
    this.id = dbCategory.Id;
    this.name = dbCategory.Name;
    this.icon = dbCategory.Icon;
    this.publishingDate = null;

    DateTime outDate;
    // An unparseable or missing date string leaves PublishingDate null.
    if(DateTime.TryParse(dbCategory.PublishingDate, out outDate))
    {
      this.publishingDate = outDate;
    }
  }

  public int Id
  {
    get { return id; }
    set { id = value; }
  }

  public string Name
  {
    get { return name; }
    set { name = value; }
  }

  public string Icon
  {
    get { return icon; }
    set { icon = value; }
  }

  public DateTime? PublishingDate
  {
    get { return publishingDate; }
    set { publishingDate = value; }
  }

  /// <summary>
  /// New only while the reference date is before publishing: a reference one day earlier gives
  /// true, the same instant or later gives false, and a null date always gives false.
  /// </summary>
  public bool IsNew(DateTime referenceDate)
  {
    if(publishingDate != null && referenceDate < publishingDate.Value)
    {
      return true;
    }
    return false;
  }

  public Texture2D GetIconTexture()
  {
    return (Texture2D)Resources.Load(icon, typeof(Texture2D));
  }
}
