/*
 * Attaches a timed effect to a battle unit. Init parents the buff object to the unit, adds its
 * optional statistics and modifier to the unit, and subscribes to the battle manager's round-end
 * and battle-end events. Each round end counts RoundsLeft down, and reaching zero or the battle
 * ending runs Cleanse, which removes what Init added, unsubscribes and destroys the object.
 */
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.GameObjectStatistics;
using UnityEngine;

namespace Testowe.Spele;

public class Buff : MonoBehaviour
{
    [SerializeField] private int roundToLive;
    [SerializeField] public bool isPositive;
    [SerializeField] private Statistics extraStatistics;
    [SerializeField] private BattleUnitModifier battleUnitModifier;
    private BattleUnit _unit;
    
    public Sprite icon;
    private void Awake()
    {
        // Set on instantiation, before Init runs; with roundToLive 3 the buff is cleansed on the
        // third round end.
        RoundsLeft = roundToLive;
    }

    public int RoundsLeft { get; private set; }

    public void Init(BattleUnit unit)
    {
        _unit = unit;
        transform.parent = unit.transform;
        MonoBehaviourSingleton<BattleManager>.Instance.OnRoundEnd += new BattleManager.RoundEndDelegate(BattleManagerTurnEnd);
        MonoBehaviourSingleton<BattleManager>.Instance.OnEndBattle += new BattleManager.OnEndBattleDelegate(OnEndBattle);
        if (extraStatistics != null)
        {
            _unit.statistics.Add(extraStatistics);
        }
        if (battleUnitModifier != null)
        {
            _unit.battleUnitModifiers.Add(battleUnitModifier);
        }
    }

    private void OnEndBattle()
    {
        Cleanse();
    }

    private void BattleManagerTurnEnd(int round)
    {
        RoundsLeft--;
        if (RoundsLeft == 0)
        {
            Cleanse();
        }
    }

    public void Cleanse()
    {
        if (extraStatistics != null)
        {
            _unit.statistics.Remove(extraStatistics);
        }
        if (battleUnitModifier != null)
        {
            _unit.battleUnitModifiers.Remove(battleUnitModifier);
        }
        // A new delegate instance still unsubscribes, because delegates compare equal by target
        // and method.
        MonoBehaviourSingleton<BattleManager>.Instance.OnRoundEnd -= new BattleManager.RoundEndDelegate(BattleManagerTurnEnd);
        MonoBehaviourSingleton<BattleManager>.Instance.OnEndBattle -= new BattleManager.OnEndBattleDelegate(OnEndBattle);
        Destroy(gameObject);
    }
}
