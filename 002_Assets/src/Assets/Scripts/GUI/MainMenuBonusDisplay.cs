/*
 * Shows one wobbling bonus object per bonus of a level. The first unlocked ones get one material
 * and the rest another, and DisableDisplay hides them all.
 */
namespace Assets.Scripts.GUI
{
    using UnityEngine;

    public class MainMenuBonusDisplay : GameBaseBehaviour
    {
        public Material BonusLocked;
        public Material BonusUnlocked;
        public GameObject[] WoblingBonuses;

        public void DisableDisplay()
        {
            for (var i = 0; i < WoblingBonuses.Length; i++)
            {
                WoblingBonuses[i].SetActive(false);
            }
        }

        public void EnableDisplay(LevelBonusesState levelBonusesState)
        {
            for (var i = 0; i < levelBonusesState.Count; i++)
            {
                WoblingBonuses[i].SetActive(true);
                // Entries with an index below Unlocked get BonusUnlocked. With Count 5 and
                // Unlocked 2, entries 0 and 1 are unlocked and 2 to 4 are locked. WoblingBonuses
                // must hold at least Count entries, and entries past Count are left as they were.
                WoblingBonuses[i].GetComponentInChildren<SkinnedMeshRenderer>().material = i < levelBonusesState.Unlocked ? BonusUnlocked : BonusLocked;
            }
        }
    }
}
