/*
 * Tracks which skin list is current and records unlocks and selections in PlayerPrefs. SetArray
 * must run before UnlockSkin, because the key prefix comes from CurrentType. Awake starts with
 * Boats.
 */
using UnityEngine;

public class SkinsHandler : MonoBehaviour
{
    public static SkinsHandler Instance;

    public Skin[] Skins;
    public Skin[] RaceBoats;
    public Skin[] Characters;
    public Skin[] CoasterCart;

    public Skin[] CurrentArray;
    public ArrayTypes CurrentType;

    public enum ArrayTypes
    {
        Boats,
        RaceBoats,
        Characters,
    }

    // Indexed by ArrayTypes.
    static readonly string[] UnlockedKeys = { "BoatUnlocked_", "RaceBoatUnlocked_", "CharacterUnlocked_" };
    static readonly string[] SelectedKeys = { "SelectedBoat", "SelectedRaceBoat", "SelectedCharacter" };

    void Awake()
    {
        Instance = this;
        SetArray(ArrayTypes.Boats);
    }

    public void SetArray(ArrayTypes Type)
    {
        CurrentType = Type;

        // Any type other than Boats or RaceBoats falls through to Characters.
        if (Type == ArrayTypes.Boats)
        {
            CurrentArray = Skins;
        }
        else if (Type == ArrayTypes.RaceBoats)
        {
            CurrentArray = RaceBoats;
        }
        else
        {
            CurrentArray = Characters;
        }
    }

    /// <summary>
    /// Stores the entry of the current array as unlocked, and as the selected one when Select is set.
    /// </summary>
    public void UnlockSkin(int Index, bool Select)
    {
        // Each key joins the prefix and the index, so Boats with index 1 writes BoatUnlocked_1 =
        // 1.
        PlayerPrefs.SetInt(UnlockedKeys[(int)CurrentType] + Index, 1);

        if (Select)
        {
            // The selected key holds one index per type, so a new selection replaces the old one.
            PlayerPrefs.SetInt(SelectedKeys[(int)CurrentType], Index);
        }
    }
}
