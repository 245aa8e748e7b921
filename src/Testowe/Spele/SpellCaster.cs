/*
 * Drives a hero's spell casting in battle. Hero and SpellBook are resolved lazily. spellCasted
 * allows one cast per turn until the hero's start-turn event clears it. Cast fires a spell whose
 * target type is None immediately, then starts CastSpell, which follows the cursor over hexes,
 * highlights range and targets, and casts on left click or cancels on right click or Escape.
 * SiCastSpell casts directly at a given unit's hex. Each cast runs Spell.Cast, OnCast, mana
 * deduction, clearing the grid's spell marks and setting spellCasted.
 */
using MEC;
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Heroes;
using Prefabs.Spells.Scripts;
using Spells;
using UnityEngine;
using SpellBook = Spells.SpellBook;

namespace Testowe.Spele;

public class SpellCaster : MonoBehaviour
{
    private SpellBook _spellBook;
    private Hero _hero;
    public bool spellCasted;
    
    public Hero Hero
    {
        get
        {
            if (_hero == null)
            {
                _hero = GetComponent<Hero>();
            }
            return _hero;
        }
    }

    public SpellBook SpellBook
    {
        get
        {
            if (_spellBook == null)
            {
                // Instantiate copies the hero data's spell book, so this caster works on its own
                // copy rather than the shared asset.
                _spellBook = Instantiate(Hero.heroData.spellBook);
            }
            return _spellBook;
        }
    }

    public BattleUnit BattleUnit => Hero;

    public bool IsCasting { get; private set; }
    public Spell CastingSpell { get; private set; }
    private void Awake()
    {
        Hero.OnStartTurn += HeroOnStartTurn;
    }

    private void HeroOnStartTurn()
    {
        spellCasted = false;
    }

    /// <summary>
    /// With no hero, mana reads 0 and maxMana reads 1, so CanCast fails for any spell with a
    /// positive cost.
    /// </summary>
    public float mana => Hero?.statistics.TryGetValue(StatisticsType.Mana) ?? 0;
    public float maxMana => Hero?.statistics.TryGetValue(StatisticsType.MaxMana) ?? 1;
    private HexGrid HexGrid => MonoBehaviourSingleton<Battlefield>.Instance.hexGrid;

    private HexNode GetCursorTarget(Spell spell)
    {
        // Casts a zero-length ray at the mouse's world point, limited to physics layer 29 (mask 1
        // << 29) within distance 100. It returns the hit collider's HexNode, or null when nothing
        // on that layer is under the cursor.
        var hit = Physics2D.Raycast(MonoBehaviourSingleton<BattleManager>.Instance.battleCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100, 1 << 29);
        if (hit.collider != null)
        {
            return hit.collider.gameObject.GetComponent<HexNode>();
        }
        return null;
    }

    public bool CanCast(Spell spell)
    {
        // Mana must cover the full cost, so 10 mana with a cost of 10 passes, while 9 fails.
        return !spellCasted && mana >= spell.manaCost;
    }
    
    public void Cast(Spell spell, CanCastDelegate canCast)
    {
        if (spell.spellCastTarget == SpellCastTarget.None)
        {
            if (!CanCast(spell) || !canCast.Invoke())
            {
                return;
            }
            spell.Cast(this, null);
            // A fresh cast-on list: the next cast may hit the same units again.
            spell.OnCast();
            Hero.statistics[StatisticsType.Mana].value -= spell.manaCost;
            HexGrid.ClearSpell();
            spellCasted = true;
        }
        Timing.RunCoroutine(CastSpell(spell, canCast));
    }
    
    private List<BattleUnit> MarkTargets(Spell spell, List<BattleUnit> prevTargets, HexNode hexNode)
    {
        // Previous highlights are cleared first so that only the current hover's targets stay lit.
        ClearMarkedTargets(prevTargets);
        var targets = spell.GetTargets(this, hexNode);
        foreach (var target in targets)
        {
            target.Higlight(true);
        }
        return targets;
    }
    
    private void ClearMarkedTargets(List<BattleUnit> prevTargets)
    {
        foreach (var target in prevTargets)
        {
            target.Higlight(false);
        }
    }

    public IEnumerator<float> SiCastSpell(Spell spell, BattleUnit target)
    {
        if (!CanCast(spell) && target.HexNode != null)
        {
            yield break;
        }
        IsCasting = true;
        CastingSpell = spell;
        spell.Cast(this, target.HexNode);
        spell.OnCast();
        Hero.statistics[StatisticsType.Mana].value -= spell.manaCost;
        HexGrid.ClearSpell();
        spellCasted = true;
        
        yield return Timing.WaitForSeconds(1.0f);
        IsCasting = false;
    }

    public IEnumerator<float> CastSpell(Spell spell, CanCastDelegate canCast)
    {
        if (!CanCast(spell) || !canCast.Invoke())
        {
            yield break;
        }
        IsCasting = true;
        CastingSpell = spell;

        HexNode target = null;
        HexNode lastCursorTarget = null;
        List<BattleUnit> prevTargets = new List<BattleUnit>();
        // Polls once per frame until a target is chosen. Both checks are repeated each frame, so a
        // cast that becomes invalid mid-aim ends with highlights and range marks cleared.
        while (target == null)
        {
            if (!CanCast(spell) || !canCast.Invoke())
            {
                ClearMarkedTargets(prevTargets);
                HexGrid.ClearSpell();
                IsCasting = false;
                yield break;
            }
            var cursorTarget = GetCursorTarget(spell);
            // Range and target marks are recomputed only when the cursor reaches a different hex.
            if (cursorTarget != lastCursorTarget && cursorTarget != null)
            {
                HexGrid.MarkSpellRange(cursorTarget.hexCoordinates, spell.tilesRange);
                prevTargets = MarkTargets(spell, prevTargets, cursorTarget);
            }
            if (Input.GetMouseButtonDown(0) && spell.CanCastOn(this, cursorTarget))
            {
                target = cursorTarget;
                ClearMarkedTargets(prevTargets);
                spell.Cast(this, target);
                spell.OnCast();
                Hero.statistics[StatisticsType.Mana].value -= spell.manaCost;
                HexGrid.ClearSpell();
                spellCasted = true;

                // IsCasting stays true for one second after the cast. Since target is now set, the
                // loop then exits and the final ClearMarkedTargets runs.
                yield return Timing.WaitForSeconds(1.0f);
                IsCasting = false;
            }

            lastCursorTarget = cursorTarget;
            // Cancelling clears the range marks at once but keeps IsCasting and the target
            // highlights for one more second.
            if (Input.GetMouseButtonUp(1) || Input.GetKeyDown(KeyCode.Escape))
            {
                HexGrid.ClearSpell();
                yield return Timing.WaitForSeconds(1.0f);
                IsCasting = false;
                ClearMarkedTargets(prevTargets);
                yield break;
            }
            yield return Timing.WaitForOneFrame;
        }
        ClearMarkedTargets(prevTargets);
    }
}
