/*
 * Event data that carries a column count and a row count, set once in the constructor and exposed
 * only through read-only properties.
 */
using System;

namespace SellaLor.Manager
{

  public class IndexedEventArgs : EventArgs
  {

    private long columns;
    private long rows;

    public IndexedEventArgs(long columns, long rows)
    {
      this.columns = columns;
      this.rows = rows;
    }

    public long Columns
    {
      get { return columns; }
    }

    public long Rows
    {
      get { return rows; }
    }

  }

}
