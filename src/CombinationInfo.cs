using System.Collections.Generic;

/// <summary>
/// Класс для хранения информации о сгораниях
/// </summary>
public class CombinationInfo {
    /// <summary>
    /// Центр сгорания
    /// </summary>
    public BaseItem Center;
    /// <summary>
    /// Сгорающие частици
    /// </summary>
    public List<BaseItem> Items;
    /// <summary>
    /// Items starts empty so callers can add without a null check; Center stays null until set.
    /// </summary>
    public CombinationInfo() {
        Items = new List<BaseItem> ();
    }
}
