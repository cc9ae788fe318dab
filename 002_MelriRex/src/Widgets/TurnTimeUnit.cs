/*
 * Pairs a display line with a turn-time day count, and orders, compares and hashes by both, so
 * units sort by days and stay distinct by text.
 */
namespace MelriRex.Widgets
{
  #region Namespace Imports
  using System;
  #endregion

  public class TurnTimeUnit : IComparable<TurnTimeUnit>, IEquatable<TurnTimeUnit>
  {
    #region Private Members
    private int _number;
    private readonly string _line;
    #endregion

    #region Constructors
    public TurnTimeUnit(string line, int turnTimeDays)
    {
      this.Number = turnTimeDays;
      _line = line;
    }
    #endregion

    #region Public Properties
    public int Number
    {
      get { return _number; }
      set { _number = value; }
    }

    public string Item
    {
      get { return string.Format("{0} days", _number); }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Days decide first, so 3 comes before 5 whatever the text; equal days fall back to a
    /// culture-sensitive comparison of the lines. other must be non-null.
    /// </summary>
    public int CompareTo(TurnTimeUnit other)
    {
      int result = _number.CompareTo(other._number);
      if (result != 0)
        return result;
      return _line.CompareTo(other._line);
    }

    public bool Equals(TurnTimeUnit other)
    {
      if (_number == other._number && _line == other._line)
        return true;
      return false;
    }

    public override int GetHashCode()
    {
      // Combining both hashes with XOR matches Equals, which also uses the day count and the line.
      int hashNumber = _number.GetHashCode();
      int hashString = _line == null ? 0 : _line.GetHashCode();
      return hashNumber ^ hashString;
    }

    public override string ToString()
    {
      return _line;
    }
    #endregion
  }
}
