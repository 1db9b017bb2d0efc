/*
 * Holds a table of strings as a list of rows, optionally with a header row whose names map to
 * column positions. Content comes from a string split on end-of-line characters, from a .csv file
 * read line by line, or from Set, Add and Insert calls. In tag mode every parsed row is cut or
 * padded with nulls to the header width. Cells are then read by number or by header name, and rows
 * and columns can be fetched, appended or deleted.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace RenreTo {
  public class CSV {
    /// <summary>
    /// Maps each header name to its column position; it is created only in tag mode and stays null
    /// otherwise.
    /// </summary>
    private Dictionary<string, int> stringIndex;
    private List<List<string>> data;
    private bool useTag;

    public CSV(bool useTag) {
      if(useTag){
        stringIndex = new Dictionary<string, int>();
      }
      data = new List<List<string>>();

      this.useTag = useTag;
    }

    /// <summary>
    /// Tag mode uses the same flag as parseFirstRowAsTitles, so the first row becomes the header
    /// exactly when tags are on. Each char in eol ends a row, and separator splits cells with no
    /// quote handling.
    /// </summary>
    public CSV(string strContent, bool parseFirstRowAsTitles, char separator, params char[] eol) : this(parseFirstRowAsTitles) {
      // Splits by row.
      string[] splitContent = strContent.Split(eol);
      List<string[]> list = new List<string[]>();

      foreach(string line in splitContent) {
        list.Add(line.Split(separator));
      }

      if(list.Count > 0) {
        int i = 0;
        // checks if is to use first content row as titles and create index for each one
        if(parseFirstRowAsTitles) {
          for(int j = 0; j < list[i].Length; j++) {
            // A repeated header name makes Dictionary.Add throw, so header names must be unique.
            stringIndex.Add(list[i][j], j);
          }
          i++;
        }
        
        // Rows are normalised to the header width: with 3 headers, a 5-cell row drops its last 2
        // cells and a 2-cell row gets 1 null appended.
        int size = useTag ? stringIndex.Count : 0;
        for(;i<list.Count;i++){
          List<string> row = new List<string>(list[i]);
          if(useTag) {
            if(stringIndex.Count < list[i].Length) {
              row.RemoveRange(size, list[i].Length - stringIndex.Count);
            }
            if(stringIndex.Count > list[i].Length) {
              row.AddRange(new string[stringIndex.Count - list[i].Length]);
            }
          }
          data.Add(row);
        }
      }
    }

    public CSV(string file, bool parseFirstRowAsTitles, char separator) : this(parseFirstRowAsTitles) {
      Load(file, parseFirstRowAsTitles, separator);
    }

    private void Load(string file, bool parseFirstRowAsTitles, char separator) {
      // A missing file throws FileNotFoundException and another extension throws
      // FileLoadException. Read errors are only logged, so lines read before the failure are still
      // parsed with the same rules as the string constructor.
      if(File.Exists(file)) {
        if(Path.GetExtension(file).ToLower().Equals(".csv")) {
          List<string[]> list = new List<string[]>();
          try{
            using(StreamReader sr = new StreamReader(file)) {
              string line;
              while((line = sr.ReadLine()) != null) {
                list.Add(line.Split(separator));
              }
            }
          } catch(Exception e) {
            UnityEngine.Debug.LogError (e.Message);
          }
          if(list.Count > 0) {
            int i = 0;
            // checks if is to use first content row as titles and create index for each one
            if(parseFirstRowAsTitles) {
              for(int j = 0; j < list[i].Length; j++) {
                stringIndex.Add(list[i][j], j);
              }
              i++;
            }
            
            int size = useTag ? stringIndex.Count : 0;
            for(;i<list.Count;i++){
              List<string> row = new List<string>(list[i]);
              if(useTag) {
                if(stringIndex.Count < list[i].Length) {
                  row.RemoveRange(size, list[i].Length - stringIndex.Count);
                }
                if(stringIndex.Count > list[i].Length) {
                  row.AddRange(new string[stringIndex.Count - list[i].Length]);
                }
              }
              data.Add(row);
            }
          }
        } else {
          throw new FileLoadException("The file extension is not csv");
        }
      } else {
        throw new FileNotFoundException("File Not Fount", file);
      }
    }

    /// <summary>
    /// Returns null rather than throwing when the row or column lies past the stored data.
    /// </summary>
    public string Get(int col, int row) {
      if(data != null && data.Count > row && data[row].Count > col) {
        return data[row][col];
      }
      return null;
    }

    public string Get (string col, int row) {
      if(stringIndex.ContainsKey (col) && data.Count > row) {
        return data[row][stringIndex[col]];
      }
      return null;
    }

    /// <summary>
    /// In tag mode a column can't go past the header count; otherwise the table is grown first so
    /// the cell exists.
    /// </summary>
    public void Set(string content, int col, int row) {
      if(useTag && col >= stringIndex.Count) {
        throw new ArgumentOutOfRangeException("col", col, "Can't add content out side actual column range when using tag index");
      }
      Expand(col, row);
      data[row][col] = content;
    }

    /// <summary>
    /// Grows the table into a rectangle holding (col,row). Every row ends up with size cells, where
    /// size is the larger of col+1 and the first row's width. Example: with 2 rows of 3 cells, col
    /// 5 and row 1 give size 6, and each row gains 3 nulls; col 1 and row 3 keep size 3 and append
    /// rows 2 and 3 of 3 nulls.
    /// </summary>
    private void Expand(int col, int row) {
      // expand data
      if(data.Count <= row || (data.Count > 0 && data[0].Count <= col)) {
        int size = col;
        if(data.Count == 0) {
          size = col;
        }else if(data[0].Count > col) {
          size = data[0].Count - 1;
        }
        size += 1;
        
        for(int i=data.Count;i <= row; i++) {
          data.Add(new List<string>(new string[size]));
        }
        
        for(int i=0; i< data.Count; i++) {
          data[i].AddRange(new List<string>(new string[size-data[i].Count]));
        }
      }
    }

    public void Set(string content, string col, int row) {
      if(useTag) {
        Expand(stringIndex[col], row);
        data[row][stringIndex[col]] = content;
      } else {
        throw new NotSupportedException("Can't add content because this instance not support tag system indexing");
      }
    }

    /// <summary>
    /// Appends only when the width matches the first row, or the header count in tag mode, or when
    /// the table is untagged and empty; any other row is dropped silently.
    /// </summary>
    public void Add(List<string> row) {
      if((data.Count > 0 && data[0].Count == row.Count) || (useTag && stringIndex.Count == row.Count) || (!useTag && data.Count == 0)) {
        data.Add(row);
      }
    }

    public void Add(string[] row) { 
      if((data.Count > 0 && data[0].Count == row.Length) || (useTag && stringIndex.Count == row.Length) || (!useTag && data.Count == 0)) {
        data.Add(new List<string>(row));
      }
    }

    /// <summary>
    /// Inserts only before an existing index and with a matching width; on an empty table the index
    /// is ignored and Add's rules apply.
    /// </summary>
    public void Insert(int index, List<string> row) {
      if(data.Count > 0 && data.Count > index && data[0].Count == row.Count) {
        data.Insert(index, row);
      } else if(data.Count == 0) {
        Add(row);
      }
    }

    public void Insert(int index, string[] row) {
      if(data.Count > 0 && data.Count > index && data[0].Count == row.Length) {
        data.Insert(index, new List<string>(row));
      } else if(data.Count == 0) {
        Add(row);
      }
    }

    public void Clear() {
      data.Clear();
      if(useTag) {
        stringIndex.Clear();
      }
    }

    public int RowCount() {
      return data.Count;
    }

    /// <summary>
    /// Tag mode reports the header count even with no rows; otherwise this is the first row's
    /// width.
    /// </summary>
    public int ColCount() {
      if(useTag) {
        return stringIndex.Count;
      } else if(data.Count > 0) {
        return data[0].Count;
      }
      return 0;
    }

    public string[] Tags() {
      if(stringIndex != null && useTag) {
        return new List<string>(stringIndex.Keys).ToArray();
      }
      return null;
    }

    /// <summary>
    /// Puts the header at the next position and widens existing rows to match. With no rows, Expand
    /// gets row -1 and adds nothing. A repeated name makes Dictionary.Add throw.
    /// </summary>
    public void AddTag(string tag) {
      if(useTag) {
        stringIndex.Add(tag, stringIndex.Count);
        Expand(stringIndex.Count-1, data.Count-1);
      }
    }

    public string[] GetRow(int index) {
      if(data.Count > 0 && index >= 0 && data.Count > index) {
        return data[index].ToArray();
      }
      return null;
    }

    /// <summary>
    /// Reads one cell from each row. With no data or an index past the first row, tag mode gives an
    /// empty array and untagged mode gives null.
    /// </summary>
    public string[] GetCol(int index) {
      if(data.Count > 0 && data[0].Count > index) {
        List<string> result = new List<string>(data[0].Count);
        for(int i=0;i<data.Count;i++){
          result.Add(data[i][index]);
        }
        return result.ToArray();
      } else if(useTag) {
        return new string[0];
      }
      return null;
    }

    /// <summary>
    /// An unknown name makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public string[] GetCol(string index) {
      if(useTag) {
        return GetCol(stringIndex[index]);
      }
      return null;
    }

    public void DeleteColumn(int index) {
      if(data.Count > 0 && data[0].Count > index) {
        foreach(List<string> d in data) {
          d.RemoveAt(index);
        }
      }
    }

    // Delete row by index
    public void DeleteRow(int index) {
      if(data.Count > index) {
        data.RemoveAt(index);
      }
    }
  }
}
