/// <summary>
/// Lock state of the game's store packs: a pack is unlocked only when its product, or the
/// "UnlockAll" product, has been bought in the store.
/// </summary>
public static class NorleRiaLockableItem
{
    public static bool IsPackUnlocked(string packId)
    {
        return (!string.IsNullOrEmpty(packId) && InAppStore.Instance.IsProductUnlocked(packId))
            || InAppStore.Instance.IsProductUnlocked(GameConstants.UNLOCK_ALL);
    }
}
