/*
 * Works out which board items a match destroys and tracks when all their damage reports have come
 * back. StartDestroyAnimation, or PrepareDestroySequence followed by DamageItemInSequence calls,
 * fills damage, center and near lists through AddToDamageList, which expands special fish into
 * lines or blocks and recurses into newly reached fish. Each entry added raises _tilesToDestoy.
 * Each OnSingleTileDamaged call counts one report and may clear the item's cell, and once the
 * reports match the total, queued fish return to the pool and the callback runs. The field arrays
 * are the caller's own instances, so cleared cells are visible there too.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TilesDestroyer {

    /// <summary>
    /// Same array instance the constructor received, so a cell set to null here is null for every
    /// holder of the array.
    /// </summary>
    private BaseItem[,] _mainField;
    /// <summary>
    /// Second layer at the same coordinates as the main field. AddBackField queues its items for
    /// damage, and OnSingleTileDamaged clears Jar and Jar2 cells.
    /// </summary>
    private BaseItem[,] _backField;

    private TilePoolController _poolController;
    private FieldController _fieldController;

    /// <summary>
    /// Number of reports expected: one per entry added to the damage, center or near lists,
    /// back-field items included.
    /// </summary>
    private int _tilesToDestoy;
    /// <summary>
    /// Reports received so far through OnSingleTileDamaged or PureDestroy. Reaching _tilesToDestoy
    /// triggers completion.
    /// </summary>
    private int _destroyedTiles;

    private Action _callback;

    /// <summary>
    /// Set when a destroy starts. It is cleared at the last report, or only by EndDamageSequence in
    /// sequence mode.
    /// </summary>
    private bool _isAnimated;

    /// <summary>
    /// Fish and RunFish already cleared from the field. They are held until every report is in and
    /// then returned to the pool; duplicates are skipped.
    /// </summary>
    private List<BaseItem> itemToRelease;


    /// SEQUENCE:
    private bool _sequenceMode;
    /// <summary>
    /// One entry per item passed to PrepareDestroySequence, holding the tiles that item claims.
    /// </summary>
    private List<ItemSequenceData> _sequenceDataList;


    /// <summary>
    /// PoolController is read once here, so a pool assigned to fieldController later is not picked
    /// up.
    /// </summary>
    public TilesDestroyer(FieldController fieldController, BaseItem[,] mainField, BaseItem[,] backField) {
        _mainField = mainField;
        _backField = backField;

        _poolController = fieldController.PoolController;
        _fieldController = fieldController;
    }

    /// <summary>
    /// Runs the same expansion as StartDestroyAnimation but damages nothing yet. For each item it
    /// notes the lengths of the three shared lists, expands the item, and copies only the entries
    /// added since then. Because the lists are shared, a tile reached by an earlier item is skipped
    /// for later ones, so each tile belongs to the first item that reaches it. Every call here
    /// passes asCenter and getNear as false, so only DamageList receives entries.
    /// </summary>
    public void PrepareDestroySequence(List<BaseItem> itemsList, Action onDestroyAnimationEnds) {
        _isAnimated = true;
        _callback = onDestroyAnimationEnds;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _sequenceDataList = new List<ItemSequenceData>();
        itemToRelease = new List<BaseItem>();

        _sequenceMode = true;

        var centers = new List<BaseItem>();
        var damageList = new List<BaseItem>();
        var nearList = new List<BaseItem>();

        foreach (var item in itemsList) {
            var cenetersTemp = centers.Count;
            var damageListTemp = damageList.Count;
            var nearListTemp = nearList.Count;

            // _tilesToDestoy keeps growing across this loop, so completion waits for the tiles of
            // every item, not only the first one fired.
            AddToDamageList(item, damageList, centers, nearList, false, false);

            var seqData = new ItemSequenceData();
            seqData.MainItem = item;
            seqData.DamageList = new List<BaseItem>();
            seqData.CenterList = new List<BaseItem>();
            seqData.NearList = new List<BaseItem>();

            for (var i = damageListTemp; i < damageList.Count; i++) {
                seqData.DamageList.Add(damageList[i]);
            }

            for (int i = cenetersTemp; i < centers.Count; i++) {
                seqData.CenterList.Add(centers[i]);
            }

            for (var i = nearListTemp; i < nearList.Count; i++) {
                seqData.NearList.Add(nearList[i]);
            }
            _sequenceDataList.Add(seqData);
        }
    }

    /// <summary>
    /// Fires each entry whose MainItem equals itemInSequence, in damage, center, near order. An
    /// item not in the sequence does nothing, and a main item listed twice fires both entries.
    /// </summary>
    public void DamageItemInSequence(BaseItem itemInSequence) {
        foreach (var data in _sequenceDataList) {
            if (itemInSequence == data.MainItem) {
                foreach (var item in data.DamageList) {
                    item.Damage(this);
                }

                foreach (var item in data.CenterList) {
                    item.DamageAsCenter(this);
                }

                foreach (var item in data.NearList) {
                    item.DamageAsNearItem(this);
                }
            }
        }
    }

    /// <summary>
    /// Only this clears _isAnimated for a sequence, because OnSingleTileDamaged leaves it set while
    /// sequence mode is on.
    /// </summary>
    public void EndDamageSequence() {
        _isAnimated = false;
        _sequenceMode = false;
    }

    /// <summary>
    /// Removes items at once without damage calls. Each item is counted, cleared from the main
    /// field, pooled or deactivated, and marked with bubbles, and the callback runs after the last
    /// one. An empty list runs the callback immediately, and _isAnimated is not changed.
    /// </summary>
    public void PureDestroyItems(List<BaseItem> items, Action onDestroyAnimationEnds) {
        _callback = onDestroyAnimationEnds;
        _tilesToDestoy = items.Count;
        _destroyedTiles = 0;
        if (items.Count == 0) {
            if (_callback != null) {
                _callback();
            }
        }
        foreach (var item in items) {
            PureDestroy(item);
        }
    }

    /// <summary>
    /// Gathers every tile the combo destroys, then damages them in three passes: the damage list,
    /// then the centers, then the near items. SameColor groups collect no neighbours, while every
    /// other group also collects the four orthogonal neighbours of each fish.
    /// </summary>
    public void StartDestroyAnimation(ComboInfoContainer comboInfoContainer, Action onDestoyAnimationEnds) {
        _isAnimated = true;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _callback = onDestoyAnimationEnds;
        var centers = new List<BaseItem>();
        var damageList = new List<BaseItem>();
        var nearList = new List<BaseItem>();
        // A fresh list per run, so fish queued by an earlier destroy are not released again by
        // this one.
        itemToRelease = new List<BaseItem>();
        foreach (var item in comboInfoContainer.SameColor) {
            AddToDamageList(item.Center, damageList, centers, nearList, false, false);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, false);
            }
        }

        foreach (var item in comboInfoContainer.Simple) {
            AddToDamageList(item.Center, damageList, centers, nearList, false, true);

            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.LongHorizontal) {
            // The center expands with the super type it has now and only afterwards gets its new
            // type, so the new shape does not fire in this pass.
            AddToDamageList(item.Center, damageList, centers, nearList, true, true);
            (item.Center as Fish).ChangeSuperType(FigureType.LongHorizontal);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.LongVertical) {
            // As a center the item is appended even if it is already listed, because asCenter
            // skips the Contains checks.
            AddToDamageList(item.Center, damageList, centers, nearList, true, true);
            (item.Center as Fish).ChangeSuperType(FigureType.LongVertical);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.SuperLong) {
            AddToDamageList(item.Center, damageList, centers, nearList, true, true);
            (item.Center as Fish).ChangeSuperType(FigureType.SuperLong);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.Crosses) {
            AddToDamageList(item.Center, damageList, centers, nearList, true, true);
            (item.Center as Fish).ChangeSuperType(FigureType.Cross);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        // Six- and eight-star centers are added as ordinary damage entries and get no new super
        // type here.
        foreach (var item in comboInfoContainer.SixStarsHorizontal) {
            AddToDamageList(item.Center, damageList, centers, nearList, false, true);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.SixStarsVertical) {
            AddToDamageList(item.Center, damageList, centers, nearList, false, true);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.EightStars) {
            AddToDamageList(item.Center, damageList, centers, nearList, false, true);
            foreach (var secondItem in item.Items) {
                AddToDamageList(secondItem, damageList, centers, nearList, false, true);
            }
        }

        foreach (var item in comboInfoContainer.DownItems) {
            AddToDamageList(item, damageList, centers, nearList, false, true);
        }

        // All lists and _tilesToDestoy are final before the first Damage call, so any report made
        // during these loops is measured against the full total.
        foreach (var item in damageList) {
            item.Damage(this);
        }

        foreach (var item in centers) {
            item.DamageAsCenter(this);
        }

        // nearList is not de-duplicated. A neighbour of two matched fish is listed, counted and
        // damaged twice, which keeps the number of calls equal to the expected count.
        foreach (var item in nearList) {
            item.DamageAsNearItem(this);
        }
    }

    public int GetVerticalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true) {
        var result = 0;

        for (var j = centerCoords.J; j < Constants.FIELD_SIZE; j++) {
            if (isCoralCalc && _mainField[centerCoords.I, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[centerCoords.I, j])) {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                if (_mainField[centerCoords.I, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
        }
        for (var j = centerCoords.J - 1; j >= 0; j--) {
            if (isCoralCalc && _mainField[centerCoords.I, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[centerCoords.I, j])) {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                if (_mainField[centerCoords.I, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// The 3x3 block around c, including c itself.
    /// </summary>
    public int GetAroundAndRun(ItemCoords c, List<BaseItem> listToAdd) {
        int result = 0;

        // Out-of-range cells are skipped, so a corner center at (0,0) checks only 4 cells. Unlike
        // the line scans, Coral blocks nothing here.
        List<ItemCoords> coordsList = new List<ItemCoords> {
            new ItemCoords(c.I - 1, c.J),
            new ItemCoords(c.I - 1, c.J - 1),
            new ItemCoords(c.I, c.J - 1),
            new ItemCoords(c.I + 1, c.J - 1),
            new ItemCoords(c.I + 1, c.J),
            new ItemCoords(c.I + 1, c.J + 1),
            new ItemCoords(c.I, c.J + 1),
            new ItemCoords(c.I - 1, c.J + 1),
            new ItemCoords(c.I, c.J),
        };

        foreach (var coords in coordsList) {
            if (coords.I >= 0 && coords.J >= 0 && coords.I < Constants.FIELD_SIZE
                && coords.J < Constants.FIELD_SIZE
                && IsCanTakeInLine(_mainField[coords.I, coords.J])) {
                listToAdd.Add(_mainField[coords.I, coords.J]);
                if (_mainField[coords.I, coords.J].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
        }

        return result;
    }

    public int GetHorizontalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true) {
        var result = 0;

        for (var i = centerCoords.I; i < Constants.FIELD_SIZE; i++) {
            if (isCoralCalc && _mainField[i, centerCoords.J].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, centerCoords.J])) {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
        }
        for (var i = centerCoords.I - 1; i >= 0; i--) {
            if (isCoralCalc && _mainField[i, centerCoords.J].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, centerCoords.J])) {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks four diagonal rays out from the center in the order (+,+), (-,-), (+,-), (-,+). Each
    /// ray ends at the field edge or at an earlier Coral break, and each while condition assigns i
    /// and j before the body reads them.
    /// </summary>
    public int GetDiagonalsAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true) {
        int result = 0;
        int i = centerCoords.I;
        int j = centerCoords.J;

        int delta = 0;

        while ((i = centerCoords.I + delta) < Constants.FIELD_SIZE &&
            (j = centerCoords.J + delta) < Constants.FIELD_SIZE) {
            if (isCoralCalc && _mainField[i, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, j])) {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
            delta++;
        }

        i = centerCoords.I;
        j = centerCoords.J;

        int delta2 = 0;
        while ((i = centerCoords.I - delta2) >= 0 && (j = centerCoords.J - delta2) >= 0) {
            if (isCoralCalc && _mainField[i, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, j])) {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
            delta2++;
        }

        i = centerCoords.I;
        j = centerCoords.J;

        int delta3 = 0;
        while ((i = centerCoords.I + delta3) < Constants.FIELD_SIZE &&
            (j = centerCoords.J - delta3) >= 0) {
            if (isCoralCalc && _mainField[i, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, j])) {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
            delta3++;
        }

        i = centerCoords.I;
        j = centerCoords.J;

        int delta4 = 0;
        while ((i = centerCoords.I - delta4) >= 0 && (j = centerCoords.J + delta4) < Constants.FIELD_SIZE) {
            if (_mainField[i, j].Type == ItemType.Coral) break;
            if (IsCanTakeInLine(_mainField[i, j])) {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish) {
                    result += _fieldController.GetRandomColorItems(listToAdd);
                }
                result++;
            }
            delta4++;
        }

        return result;
    }

    /// <summary>
    /// Collects the four orthogonal neighbours that are plain fish colours or Turtle, skipping
    /// RunFish and cells off the field. AddToDamageList adds the returned count to _tilesToDestoy.
    /// At (0,0) only (1,0) and (0,1) are tested.
    /// </summary>
    public int GetLittleCross(ItemCoords centerCoords, List<BaseItem> listToAdd) {
        int result = 0;
        result += GetItemWithDelta(centerCoords, 1, 0, listToAdd);
        result += GetItemWithDelta(centerCoords, -1, 0, listToAdd);
        result += GetItemWithDelta(centerCoords, 0, 1, listToAdd);
        result += GetItemWithDelta(centerCoords, 0, -1, listToAdd);

        return result;
    }

    /// <summary>
    /// Checks the same four neighbours, but keeps any Fish instance whatever its Type, and returns
    /// no count.
    /// </summary>
    public void GetLittleCrossFish(ItemCoords centerCoords, List<Fish> listToAdd) {
        GetItemWithDeltaFish(centerCoords, 1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, -1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, 1, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, -1, listToAdd);
    }

    private int GetItemWithDelta(ItemCoords center, int iDelta, int jDelta, List<BaseItem> listToAdd) {
        int i = center.I + iDelta;
        int j = center.J + jDelta;
        int result = 0;
        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE) {
            if (_mainField[i, j] != null
                && (IsFish(_mainField[i, j].Type)
                    || IsTurtle(_mainField[i, j].Type))) {
                listToAdd.Add(_mainField[i, j]);
                result++;
            }
        }
        return result;
    }

    private void GetItemWithDeltaFish(ItemCoords center, int iDelta, int jDelta, List<Fish> listToAdd) {
        int i = center.I + iDelta;
        int j = center.J + jDelta;
        if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE) {
            if (_mainField[i, j] != null && _mainField[i, j] is Fish) {
                listToAdd.Add(_mainField[i, j] as Fish);
            }
        }
    }

    public bool IsCanTakeInLine(BaseItem item) {
        return item != null &&
            (IsFish(item.Type) || item.Type == ItemType.RunFish || item.Type == ItemType.Turtle);
    }

    /// <summary>
    /// Relies on the fish colors lying next to each other in the ItemType enum, from FishRed to
    /// FishWhite.
    /// </summary>
    private bool IsFish(ItemType type) {
        if (type >= ItemType.FishRed && type <= ItemType.FishWhite) {
            return true;
        }

        return false;
    }

    private bool IsTurtle(ItemType type) {
        return type == ItemType.Turtle;
    }

    /// <summary>
    /// Uses the same enum range as IsFish, plus RunFish. OnSingleTileDamaged uses it to choose
    /// which damaged items return to the pool.
    /// </summary>
    private bool IsFishOrRun(ItemType type) {
        if ((type >= ItemType.FishRed && type <= ItemType.FishWhite) || type == ItemType.RunFish) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A non-center item is skipped if it is already in centers or the damage list, while a center
    /// is appended unconditionally; each addition raises _tilesToDestoy by one. For a Fish, the
    /// cells of its shape are gathered, and each one not yet listed is added recursively with
    /// getNear false, so a special fish hit by another's line fires its own shape in turn. The
    /// recursion ends because each item is listed before it expands.
    /// </summary>
    private void AddToDamageList(BaseItem item, List<BaseItem> listToDamage, 
        List<BaseItem> centers, List<BaseItem> nearItems, bool asCenter = false, bool getNear = true) {
        var addedToBackField = false;
        if (!asCenter) {
            if (!centers.Contains(item) && !listToDamage.Contains(item)) {
                _tilesToDestoy++;
                listToDamage.Add(item);
                addedToBackField = true;
            }
        } else {
            addedToBackField = true;
            centers.Add(item);
            _tilesToDestoy++;
        }

        if (item is Fish) {
            var resultHorizontal = new List<BaseItem>();
            var resultVertical = new List<BaseItem>();
            var resultAround = new List<BaseItem>();
            var resultDiag = new List<BaseItem>();
            // Super types without a case add no extra cells.
            switch ((item as Fish).GetSuperType()) {
                case FigureType.LongHorizontal:
                    GetHorizontalAndRun(item.Coords, resultHorizontal);
                    foreach (var itemInHorizontal in resultHorizontal) {
                        if (!listToDamage.Contains(itemInHorizontal) && !centers.Contains(itemInHorizontal)) {
                            AddToDamageList(itemInHorizontal, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.LongVertical:
                    GetVerticalAndRun(item.Coords, resultVertical);
                    foreach (var itemInVertical in resultVertical) {
                        if (!listToDamage.Contains(itemInVertical) && !centers.Contains(itemInVertical)) {
                            AddToDamageList(itemInVertical, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.Cross:
                    GetAroundAndRun(item.Coords, resultAround);
                    foreach (var itemInAround in resultAround) {
                        if (!listToDamage.Contains(itemInAround) && !centers.Contains(itemInAround)) {
                            AddToDamageList(itemInAround, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.SixStarHorizontal:
                    GetHorizontalAndRun(item.Coords, resultHorizontal);
                    if (item.Coords.J - 1 >= 0) {
                        GetHorizontalAndRun(new ItemCoords(item.Coords.I, item.Coords.J - 1), resultHorizontal);
                    }
                    if (item.Coords.J + 1 <= Constants.FIELD_SIZE - 1) {
                        GetHorizontalAndRun(new ItemCoords(item.Coords.I, item.Coords.J + 1), resultHorizontal);
                    }
                    foreach (var itemInHorizontal in resultHorizontal) {
                        if (!listToDamage.Contains(itemInHorizontal) && !centers.Contains(itemInHorizontal)) {
                            AddToDamageList(itemInHorizontal, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.SixStarVertical:
                    GetVerticalAndRun(item.Coords, resultVertical);
                    if (item.Coords.I - 1 >= 0) {
                        GetVerticalAndRun(new ItemCoords(item.Coords.I - 1, item.Coords.J), resultVertical);
                    }
                    if (item.Coords.I + 1 <= Constants.FIELD_SIZE - 1) {
                        GetVerticalAndRun(new ItemCoords(item.Coords.I + 1, item.Coords.J), resultVertical);
                    }
                    foreach (var itemInVertical in resultVertical) {
                        if (!listToDamage.Contains(itemInVertical) && !centers.Contains(itemInVertical)) {
                            AddToDamageList(itemInVertical, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                // Scans a full column and a full row through the fish. The center appears in both
                // but is already listed, so it is skipped.
                case FigureType.EigthStar:
                    GetVerticalAndRun(item.Coords, resultVertical);
                    foreach (var itemInVertical in resultVertical) {
                        if (!listToDamage.Contains(itemInVertical) && !centers.Contains(itemInVertical)) {
                            AddToDamageList(itemInVertical, listToDamage, centers, nearItems, false, false);
                        }
                    }

                    GetHorizontalAndRun(item.Coords, resultHorizontal);
                    foreach (var itemInHorizontal in resultHorizontal) {
                        if (!listToDamage.Contains(itemInHorizontal) && !centers.Contains(itemInHorizontal)) {
                            AddToDamageList(itemInHorizontal, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
            }

            if (getNear) {
                _tilesToDestoy += (GetLittleCross(item.Coords, nearItems));
            }

            // The back-field cell is queued only when this call listed the item, which is always
            // the case for a center.
            if (addedToBackField) {
                AddBackField(listToDamage, item.Coords);
            }
        }
    }

    /// <summary>
    /// Queues the back-field item at the same coordinates if the main-field item there allows it,
    /// adding one expected report. It reads the main cell, so it runs while that cell is still
    /// filled.
    /// </summary>
    private void AddBackField(List<BaseItem> listToAdd, ItemCoords coords) {
        if (_backField[coords.I, coords.J] != null && _mainField[coords.I, coords.J].IsCanDamageBackField()) {
            _tilesToDestoy++;
            listToAdd.Add(_backField[coords.I, coords.J]);
        }
    }

    /// <summary>
    /// Counts itself as one report. Fish go back to the pool, and any other item is cast to
    /// MovingItem and parked under the field controller's transform. The callback check sits here,
    /// so it fires with the last item.
    /// </summary>
    private void PureDestroy(BaseItem item) {

        _destroyedTiles++;

        ClearMainField(item.Coords);
        if (item is Fish) {
            _poolController.ReleaseItem(item as MovingItem);
        } else {
            (item as MovingItem).Deactivate(_fieldController.transform);
        }
        _fieldController.ParticlesController.EmmitBuubles(item.Coords);
        if (_callback != null && _tilesToDestoy == _destroyedTiles) {
            _callback();
        }
    }

    /// <summary>
    /// Every call counts one report, even with destroyTile false, so an item that survives its
    /// damage still counts towards completion. Fish and RunFish are cleared and queued for the
    /// pool, Jar and Jar2 clear their back-field cell, and bottom items and Turtle clear their main
    /// cell. Example: with _tilesToDestoy at 5, the fifth call releases the queue and runs the
    /// callback.
    /// </summary>
    public void OnSingleTileDamaged(BaseItem item, bool destroyTile = true) {
        _destroyedTiles++;
        if (destroyTile) {
            if (IsFishOrRun(item.Type)) {
                ClearMainField(item.Coords);

                if (!itemToRelease.Contains(item)) {
                    itemToRelease.Add(item);
                }
            } else {
                switch (item.Type) {
                     case ItemType.Jar:
                     case ItemType.Jar2:
                         _backField[item.Coords.I, item.Coords.J] = null;
                         break;
                }

                if (_fieldController.IsBottomItem(item.Type) || item.Type == ItemType.Turtle) {
                    ClearMainField(item.Coords);
                }
            }
        }
        // Equality is tested with ==, so a report beyond the total does not trigger completion a
        // second time.
        if (_destroyedTiles == _tilesToDestoy) {
            foreach (var releasedItem in itemToRelease) {
                _poolController.ReleaseItem(releasedItem as MovingItem);
            }

            if (!_sequenceMode) {
                _isAnimated = false;
            }

            if (_callback != null) {
                _callback();
            }
        }
    }

    private void ClearMainField(ItemCoords coords) {
        _mainField[coords.I, coords.J] = null;
    }

    /// <summary>
    /// PureDestroyItems never sets this flag.
    /// </summary>
    public bool IsAnimated() {
        return _isAnimated;
    }
}

/// <summary>
/// Holds the per-item result of PrepareDestroySequence, which replaces all three lists with its
/// own.
/// </summary>
public class ItemSequenceData {
    public BaseItem MainItem;
    public List<BaseItem> DamageList;
    public List<BaseItem> CenterList;
    public List<BaseItem> NearList;

    public ItemSequenceData() {
        CenterList = new List<BaseItem>();
        CenterList = new List<BaseItem>();
        NearList = new List<BaseItem>();
    }
}
