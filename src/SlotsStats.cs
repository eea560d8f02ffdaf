/*
 * Holds unsigned counters for slot coins, spins, free spins and each kind of win; every counter
 * starts at zero.
 */
using I2.Loc;

public class SlotsStats
{
    public ulong m_Coins;
    public ulong m_Spins;
    public ulong m_FreeSpins;
    public ulong m_WinGold;
    public ulong m_WinGem;
    public ulong m_WinConsumablePerfect;
    public ulong m_WinConsumableBooster;
    public ulong m_WinConsumableNitro;
    public ulong m_WinUpgrade;
    public ulong m_WinMechanic;
    public ulong m_WinBike;

    public SlotsStats()
    {
        m_Coins = 0;
        m_Spins = 0;
        m_FreeSpins = 0;
        m_WinGold = 0;
        m_WinGem = 0;
        m_WinConsumablePerfect = 0;
        m_WinConsumableBooster = 0;
        m_WinConsumableNitro = 0;
        m_WinMechanic = 0;
        m_WinBike = 0;
    }
}
