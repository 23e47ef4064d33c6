/*
 * Collects the combinations found on the board, grouped by shape into separate lists of
 * CombinationInfo, along with the items that fell because of them. The constructor creates every
 * list, so callers can add to or count any group without null checks. ToString turns six of the
 * groups into text. IsHasCombos, BootsLength and NoBootsLength count entries in the same lists.
 * The counting methods count whole combinations, not the items inside them.
 */
using System.Collections.Generic;

/// <summary>
/// класс для хранения информации о сгорании
/// </summary>
public class ComboInfoContainer {
    /// простая. Три в ряд
    public List<CombinationInfo> Simple;
    /// крест
    public List<CombinationInfo> Crosses;
    /// 6 звезд горизонтальный
    public List<CombinationInfo> SixStarsHorizontal;
    /// 6 звезд вертикальный
    public List<CombinationInfo> SixStarsVertical;
    /// 8 звезд
    public List<CombinationInfo> EightStars;
    /// центры горизонтальных
    public List<CombinationInfo> LongHorizontal;
    /// центры вертикальных
    public List<CombinationInfo> LongVertical;
    /// длинные горизонтальные и длинные вертикальные 
    public List<CombinationInfo> SuperLong;
    /// <summary>
    /// 3 в ряд из одинаковых цветов
    /// </summary>
    public List<CombinationInfo> SameColor;
    /// блоки, которые упали от полученных сгораний
    public List<BaseItem> DownItems;
    /// <summary>
    /// All ten lists are created here. The counting methods read Count on each list, so any list
    /// left null would make them throw.
    /// </summary>
    public ComboInfoContainer()  {
        Simple = new List<CombinationInfo>();
        Crosses = new List<CombinationInfo>();
        LongHorizontal = new List<CombinationInfo>();
        LongVertical = new List<CombinationInfo>();
        SuperLong = new List<CombinationInfo>();
        DownItems = new List<BaseItem>();
        SameColor = new List<CombinationInfo>();
        SixStarsHorizontal = new List<CombinationInfo>();
        SixStarsVertical = new List<CombinationInfo>();
        EightStars = new List<CombinationInfo>();
    }
    /// <summary>
    /// Builds the string by concatenation, one section per non-empty group. Each section has a
    /// header line, then for each combination a "center:" line when Center is set, then an "items:"
    /// line with the items' Coords joined with no separator. Example: a Simple group holding one
    /// combination with a center and two items gives three lines: the header, the center line and
    /// the items line.
    /// </summary>
    public override string ToString() {
        string str = string.Empty;
        if (Simple.Count > 0) {
            str += "simple: \n";
            foreach (CombinationInfo item in Simple) {
                // Center may be null, and then only the items line is written for that
                // combination.
                if (item.Center != null)
                    str += "center: " + item.Center.Coords + "\n";
                
                // If a combination has no items and no center, it adds no text at all.
                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items) {
                        str += baseItem.Coords;
                    }
                    str += "\n";
                }
            }
        }
        if (Crosses.Count > 0) {
            str += "crosses: \n";
            foreach (CombinationInfo item in Crosses) {
                if (item.Center != null)
                    str += "center: " + item.Center.Coords + "\n";
                
                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items) {
                        str += baseItem.Coords;
                    }
                    str += "\n";
                }
            }
        }
        // Uses the same layout as the sections above, with the short headers LongH and LongV.
        if (LongHorizontal.Count > 0) {
            str += "LongH: \n";
            foreach (CombinationInfo item in LongHorizontal) {
                if (item.Center != null)
                    str += "center: " + item.Center.Coords + "\n";

                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items)
                        str += baseItem.Coords;

                    str += "\n";
                }
            }
        }
        if (LongVertical.Count > 0) {
            str += "LongV: \n";
            foreach (CombinationInfo item in LongVertical) {
                if (item.Center != null) str += "center: " + item.Center.Coords + "\n";

                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items)
                        str += baseItem.Coords;

                    str += "\n";
                }
            }
        }
        if (SuperLong.Count > 0) {
            str += "SuperLong: \n";
            foreach (CombinationInfo item in SuperLong) {
                if (item.Center != null)
                    str += "center: " + item.Center.Coords + "\n";

                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items)
                        str += baseItem.Coords;

                    str += "\n";
                }
            }
        }
        if (SameColor.Count > 0) {
            str += "SameColor: \n";
            foreach (CombinationInfo item in SameColor) {
                if (item.Center != null)
                    str += "center: " + item.Center.Coords + "\n";

                if (item.Items.Count > 0) {
                    str += "items: ";
                    foreach (BaseItem baseItem in item.Items)
                        str += baseItem.Coords;

                    str += "\n";
                }
            }
        }
        // Returns an empty string when all six printed groups are empty. Entries in
        // SixStarsHorizontal, SixStarsVertical, EightStars and DownItems never appear in this
        // text.
        return str;
    }
    /// <summary>
    /// проверяет, есть ли сгорания или упавшие частицы
    /// </summary>
    /// <returns><c>true</c>, if has combos, <c>false</c> otherwise.</returns>
    public bool IsHasCombos() {
        // Adds up the sizes of all ten lists. A container holding only fallen items, with no
        // combinations, still returns true.
        return (Simple.Count) 
            + (Crosses.Count) 
            + (LongHorizontal.Count) 
            + (LongVertical.Count) 
            + (SuperLong.Count) 
            + (DownItems.Count)
            + (SameColor.Count)
            + (SixStarsHorizontal.Count)
            + (SixStarsVertical.Count)
            + (EightStars.Count) > 0;
    }
    /// <summary>
    /// Колличество упавших частиц 
    /// </summary>
    public int BootsLength() {
        // Counts fallen items directly, because DownItems holds BaseItem entries rather than
        // CombinationInfo.
        return DownItems.Count;
    }

    /// <summary>
    /// Колличество сгорающих частиц 
    /// </summary>
    public int NoBootsLength() {
        // Adds up the nine combination groups and leaves out DownItems. The result counts
        // combinations, not items, so a combination holding five items adds one.
        return (Simple.Count) 
            + (Crosses.Count) 
            + (LongHorizontal.Count) 
            + (LongVertical.Count)
            + (SuperLong.Count)
            + (SameColor.Count)
            + (SixStarsHorizontal.Count)
            + (SixStarsVertical.Count)
            + (EightStars.Count);
    }
}
