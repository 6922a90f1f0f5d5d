using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved game state and the rules around it. Every saved value is read from PlayerPrefs on each
/// get and written on each set, so nothing goes stale when the prefs are cleared.
/// </summary>
public class Global
{
    private static Global instance;

    public static Global Instance()
    {
        if (instance == null)
        {
            instance = new Global();
        }
        return instance;
    }

    // Tower ids run from 1 to 40 ("Prefabs/BuiltTower1" .. "Prefabs/BuiltTower40").
    public const int MaxTowerID = 40;
    // A battle deck holds at most five towers.
    public const int MaxSelectedTowers = 5;

    // Items: 0 ice (freezes every enemy for 6 s), 1 missile (1000 magic damage to every enemy),
    // 2 heart (+5 lives).
    private static readonly string[] itemNames = { "Ice", "Missile", "Heart" };
    private static readonly string[] itemDes =
    {
        "Freezes all enemies on the field for 6 seconds.",
        "A missile strikes after 1 second, dealing 1000 magic damage to all enemies.",
        "Adds 5 lives."
    };
    private static readonly int[] itemPrices = { 50, 80, 60 };
    // An item unlocks once the player has reached this level.
    private static readonly int[] itemUnlockLevels = { 2, 4, 6 };

    /// <summary>
    /// Session flag: the battle deck was opened from the ready-fight panel, so the map reopens it.
    /// </summary>
    public bool BattleDeckComeFromReadyFight { get; set; }

    #region currency and progress
    public int Gems
    {
        get { return PlayerPrefs.GetInt("GlobalGems", 0); }
        set { PlayerPrefs.SetInt("GlobalGems", value); }
    }

    public int Dusts
    {
        get { return PlayerPrefs.GetInt("GlobalDusts", 0); }
        set { PlayerPrefs.SetInt("GlobalDusts", value); }
    }

    /// <summary>
    /// The highest level the player may play; 1 until level 1 is cleared.
    /// </summary>
    public int UnlockLevelNum
    {
        get { return PlayerPrefs.GetInt("GlobalUnlockLevelNum", 1); }
        set { PlayerPrefs.SetInt("GlobalUnlockLevelNum", value); }
    }

    /// <summary>
    /// The level chosen on the map (the one the battle loads).
    /// </summary>
    public int CurrLevelNumber
    {
        get { return PlayerPrefs.GetInt("GlobalCurrLevelNumber", 1); }
        set { PlayerPrefs.SetInt("GlobalCurrLevelNumber", value); }
    }

    public int GetLevelStar(int level)
    {
        return PlayerPrefs.GetInt("GlobalLevelStar" + level, 0);
    }

    public void SetLevelStar(int level, int stars)
    {
        PlayerPrefs.SetInt("GlobalLevelStar" + level, stars);
    }
    #endregion

    #region towers
    /// <summary>
    /// How many cards of a tower the player holds. A fresh save holds one of each gray tower.
    /// </summary>
    public int GetTowerLeftNum(int id)
    {
        // int.MinValue marks a count never saved, since a saved count may be 0.
        int num = PlayerPrefs.GetInt("GlobalTowerNum" + id, int.MinValue);
        if (num != int.MinValue)
        {
            return num;
        }
        GameObject tower = MyUtility.GetTowerByID(id);
        if (tower != null && tower.GetComponent<TurretControl>().quality == TowerQuality.Gray)
        {
            return 1;
        }
        return 0;
    }

    public void SetTowerLeftNum(int id, int num)
    {
        PlayerPrefs.SetInt("GlobalTowerNum" + id, num);
        // A tower no longer owned leaves the battle deck.
        if (num <= 0)
        {
            List<int> ids = selectedTowerIDs;
            if (ids.Remove(id))
            {
                SaveSelectedTowers(ids);
            }
        }
    }

    public bool IsTowerUnlock(int id)
    {
        return GetTowerLeftNum(id) > 0;
    }

    /// <summary>
    /// Ids of the towers held at least once, in id order.
    /// </summary>
    public List<int> ownedTowerIDs
    {
        get
        {
            List<int> ids = new List<int>();
            for (int id = 1; id <= MaxTowerID; id++)
            {
                if (GetTowerLeftNum(id) > 0)
                {
                    ids.Add(id);
                }
            }
            return ids;
        }
    }

    public bool IsTowerUnlockTipShow(int id)
    {
        return PlayerPrefs.GetInt("GlobalTowerUnlockTip" + id, 0) > 0;
    }

    public void SetTowerUnlockTipShow(int id)
    {
        PlayerPrefs.SetInt("GlobalTowerUnlockTip" + id, 1);
    }

    /// <summary>
    /// The battle deck in slot order. A new list each time; change it through the methods below.
    /// </summary>
    public List<int> selectedTowerIDs
    {
        get
        {
            List<int> ids = new List<int>();
            string saved = PlayerPrefs.GetString("GlobalSelectedTowers", "");
            foreach (string s in saved.Split(','))
            {
                int id;
                if (int.TryParse(s, out id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }
    }

    private void SaveSelectedTowers(List<int> ids)
    {
        PlayerPrefs.SetString("GlobalSelectedTowers", string.Join(",", ids));
    }

    /// <summary>
    /// Adds a tower at the end of the deck; a tower already in the deck is not added twice.
    /// </summary>
    public void AddSelectedTower(int id)
    {
        List<int> ids = selectedTowerIDs;
        if (ids.Contains(id))
        {
            return;
        }
        ids.Add(id);
        SaveSelectedTowers(ids);
    }

    public void RemoveSelectTower(int id)
    {
        List<int> ids = selectedTowerIDs;
        if (ids.Remove(id))
        {
            SaveSelectedTowers(ids);
        }
    }

    /// <summary>
    /// Removes the tower in one slot; the later towers move down a slot.
    /// </summary>
    public void RemoveSelectTowerAtIndex(int index)
    {
        List<int> ids = selectedTowerIDs;
        if (index < 0 || index >= ids.Count)
        {
            return;
        }
        ids.RemoveAt(index);
        SaveSelectedTowers(ids);
    }

    // Tower ids by quality, worked out from the tower prefabs; ids without a prefab are skipped.
    public int[] grayTowerID { get { return TowerIDsOfQuality(TowerQuality.Gray); } }
    public int[] greenTowerID { get { return TowerIDsOfQuality(TowerQuality.Green); } }
    public int[] blueTowerID { get { return TowerIDsOfQuality(TowerQuality.Blue); } }
    public int[] orangeTowerID { get { return TowerIDsOfQuality(TowerQuality.Orange); } }

    private int[] TowerIDsOfQuality(TowerQuality quality)
    {
        List<int> ids = new List<int>();
        for (int id = 1; id <= MaxTowerID; id++)
        {
            GameObject tower = MyUtility.GetTowerByID(id);
            if (tower != null && tower.GetComponent<TurretControl>().quality == quality)
            {
                ids.Add(id);
            }
        }
        return ids.ToArray();
    }
    #endregion

    #region items
    private bool IsItemIndex(int index)
    {
        return index >= 0 && index < itemNames.Length;
    }

    /// <summary>
    /// An item is unlocked once the player has reached its unlock level; other indexes are locked.
    /// </summary>
    public bool IsItemUnlock(int index)
    {
        return IsItemIndex(index) && UnlockLevelNum >= itemUnlockLevels[index];
    }

    /// <summary>
    /// True when the chosen level is at or past the item's unlock level.
    /// </summary>
    public bool IsCanItemUnlockLevel(int index)
    {
        return IsItemIndex(index) && CurrLevelNumber >= itemUnlockLevels[index];
    }

    public bool HasShowItemUnlockTip(int index)
    {
        return IsItemIndex(index) && PlayerPrefs.GetInt("GlobalItemUnlockTip" + index, 0) > 0;
    }

    public void SetItemUnlockTipHasShow(int index)
    {
        if (IsItemIndex(index))
        {
            PlayerPrefs.SetInt("GlobalItemUnlockTip" + index, 1);
        }
    }

    public int GetItemNum(int index)
    {
        return IsItemIndex(index) ? PlayerPrefs.GetInt("GlobalItemNum" + index, 0) : 0;
    }

    /// <summary>
    /// A negative value changes the count by that much (never below 0); otherwise it is the new count.
    /// </summary>
    public void SetItemNum(int index, int value)
    {
        if (!IsItemIndex(index))
        {
            return;
        }
        int num = value < 0 ? Mathf.Max(0, GetItemNum(index) + value) : value;
        PlayerPrefs.SetInt("GlobalItemNum" + index, num);
    }

    public string GetItemName(int index)
    {
        return IsItemIndex(index) ? itemNames[index] : "";
    }

    public string GetItemDes(int index)
    {
        return IsItemIndex(index) ? itemDes[index] : "";
    }

    /// <summary>
    /// Base price in gems.
    /// </summary>
    public int GetItemPrice(int index)
    {
        return IsItemIndex(index) ? itemPrices[index] : 0;
    }
    #endregion

    #region free draw
    /// <summary>
    /// The store's free draw can be taken once per save.
    /// </summary>
    public bool CanFreeLuckDraw()
    {
        return PlayerPrefs.GetInt("GlobalFreeDrawUsed", 0) == 0;
    }

    public void SetHasFreeDraw()
    {
        PlayerPrefs.SetInt("GlobalFreeDrawUsed", 1);
    }
    #endregion
}
