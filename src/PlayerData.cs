/*
 * Holds the player's saved currencies, scores, and bit-packed build and pet ownership flags, where
 * index n maps to bit n and pets are spread over two 32-bit words.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerData
{
    public ObscuredInt Coin = 0;
    public ObscuredInt Diamond = 0;
    public ObscuredInt HighScore = 0;

    public ObscuredInt HardModeScore = 0;

    public ObscuredInt BuildData = 0;
    public ObscuredInt[] OwnPetData = new ObscuredInt[2];
    public ObscuredInt SelectedPetID = 0;

    public ObscuredBool NoADPurchased = false;

    public bool IsBuilt(int index)
    {
        return (BuildData & (1 << index)) != 0;
    }

    public void SetPetUsable(int index)
    {
        int word = index / 32;
        int bit = index % 32;
        // Example: index 40 falls in word 1, bit 8; indexes 0 to 63 fit the two words.
        OwnPetData[word] |= (1 << bit);
    }

    public bool IsOwnPet(int index)
    {
        int word = index / 32;
        int bit = index % 32;

        uint testBit = (uint)(OwnPetData[word]) & (uint)(1 << bit);

        return testBit != 0;
    }
}
