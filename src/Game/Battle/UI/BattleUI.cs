/*
 * Shows the child LoadScreen each time this battle UI is enabled while active in the hierarchy.
 */
using Utils;

namespace Game.Battle.UI
{
    public class BattleUI : MonoBehaviourSingleton<BattleUI>
    {
        private UnityEngine.GameObject loadScreen;

        private void Awake()
        {
            // Expects a direct child named "LoadScreen".
            loadScreen = transform.Find("LoadScreen").gameObject;
        }

        private void OnEnable()
        {
            if (!gameObject.activeInHierarchy) return;
            loadScreen.gameObject.SetActive(true);
        }
    }
}
