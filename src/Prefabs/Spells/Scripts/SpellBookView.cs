/*
 * Battle spell book panel that lists the current caster's spells as two facing pages. Open picks a
 * human-side caster, builds the views and sets the page buttons. Filter, ShowAll and the page
 * buttons clear the views and rebuild them from the current page and type filter. Each spell view
 * gets a delegate that reports whether that caster is the unit now acting. FixedUpdate keeps the
 * mana bar and text in step with the caster.
 */
using System;
using System.Linq;
using Game.Battle;
using Game.World.Players.Units.BattleUnits.Heroes;
using TMPro;
using UI.Menu;
using UnityEngine;
using UnityEngine.UI;
using Spells;
using Testowe.Spele;
using Object = UnityEngine.Object;

namespace Prefabs.Spells.Scripts
{
    public class SpellBookView : BaseView<SpellBookView>
    {
        [SerializeField] private SpellView spellViewPrefab;
        [SerializeField] private RectTransform spellLeftView;
        [SerializeField] private RectTransform spellRightView;
        [SerializeField] private Image manaImage;
        [SerializeField] private TextMeshProUGUI manaText;
        public int spellsPerPage;
        public int page;
        private SpellCaster _spellCaster;
        private SpellType? _spellType;
        public Button prevPageBtn;
        public Button nextPageBtn;


        private void FixedUpdate()
        {
            // With no caster, the bar shows full and the text reads "0/0".
            if (_spellCaster == null)
            {
                manaImage.fillAmount = 1f;
                manaText.text = "0/0";
                return;
            }
            // Fill is the mana-to-maxMana ratio, while the text shows only current mana.
            manaImage.fillAmount = _spellCaster.mana / _spellCaster.maxMana;
            manaText.text = string.Format("{0}", _spellCaster.mana);
        }

        public override void Open()
        {
            // The page resets even when the panel is already open, though the views are not
            // rebuilt in that case.
            page = 0;
            if (gameObject.activeSelf)
            {
                return;
            }

            _spellCaster = GetSpellCaster();
            // With no caster or spell book, the panel stays closed.
            if (_spellCaster == null || _spellCaster.SpellBook == null)
            {
                return;
            }

            CreateSpellsViews();
            base.Open();
            prevPageBtn.interactable = HasPrevPage();
            nextPageBtn.interactable = HasNextPage();
        }

        public void ShowAll()
        {
            // Clears the type filter but keeps the current page.
            _spellType = null;
            Clear();
            CreateSpellsViews();
        }

        public void Filter(string spellTypeName)
        {
            // Matching is case-insensitive, and unknown names leave the view unchanged.
            if (!Enum.TryParse<SpellType>(spellTypeName, true, out var spellType))
            {
                return;
            }

            page = 0;
            _spellType = spellType;
            Clear();
            CreateSpellsViews();
        }

        /// <summary>
        /// Prefers the current hero if it is human, then the hero of the current unit's human side,
        /// then the attacker's, else the defender's hero.
        /// </summary>
        private SpellCaster GetSpellCaster()
        {
            var hero = MonoBehaviourSingleton<BattleManager>.Instance.current as Hero;
            if (hero != null && !hero.Player.playerData.isAi && !hero.Player.playerData.isNeutral)
            {
                return hero.SpellCaster;
            }

            // Falls back to the attacker's hero unless later checks choose the defender's.
            var second = MonoBehaviourSingleton<BattleManager>.Instance.attacker.hero;
            var player = MonoBehaviourSingleton<BattleManager>.Instance.current.Player;
            // If the acting side is AI or neutral, the attacker is used when human. Otherwise the
            // defender's hero is used, whatever its controller.
            if (player.playerData.isAi || player.playerData.isNeutral)
            {
                player = MonoBehaviourSingleton<BattleManager>.Instance.attacker.Player;
                if (player.playerData.isAi || player.playerData.isNeutral)
                {
                    second = MonoBehaviourSingleton<BattleManager>.Instance.defender.hero;
                }
            }
            else if (player != MonoBehaviourSingleton<BattleManager>.Instance.attacker.Player)
            {
                second = MonoBehaviourSingleton<BattleManager>.Instance.defender.hero;
            }

            return second != null ? second.SpellCaster : null;
        }

        private void CreateSpellsViews()
        {
            Clear();
            var index = 0;
            // Null entries are dropped, the type filter applied and spells sorted by id. One
            // spread holds spellsPerPage × 2 spells. For spellsPerPage 4 and page 1, eight are
            // skipped and the next eight taken.
            foreach (var spell in _spellCaster.SpellBook.spells.Where(x => x != null && (_spellType == null || x.spellType == _spellType))
                         .OrderBy(x => x.id).Skip(page * spellsPerPage * 2).Take(spellsPerPage * 2))
            {
                var spellView = Instantiate(spellViewPrefab,
                    (index >= spellsPerPage) ? spellRightView : spellLeftView);
                spellView.Init(spell, _spellCaster, this, CanCastSpell);
                index++;
            }
        }

        /// <summary>
        /// Casting is allowed only while the caster's hero is the battle's current unit.
        /// </summary>
        private bool CanCastSpell()
        {
            return _spellCaster.Hero.gameObject.GetInstanceID() ==
                   BattleManager.Instance.current.gameObject.GetInstanceID();
        }

        private void Clear()
        {
            foreach (var spellView in spellLeftView.GetComponentsInChildren<SpellView>())
            {
                Destroy(spellView.gameObject);
            }

            foreach (var spellView in spellRightView.GetComponentsInChildren<SpellView>())
            {
                Destroy(spellView.gameObject);
            }
        }

        public override void Close()
        {
            _spellType = null;
            Clear();
            base.Close();
        }

        public void PrevPage()
        {
            // Clamped to [0, Pages()], so the page never goes below zero.
            page = Mathf.Clamp(page - 1, 0, Pages());
            prevPageBtn.interactable = HasPrevPage();
            nextPageBtn.interactable = HasNextPage();
            CreateSpellsViews();
        }

        public void NextPage()
        {
            page = Mathf.Clamp(page + 1, 0, Pages());
            prevPageBtn.interactable = HasPrevPage();
            nextPageBtn.interactable = HasNextPage();
            CreateSpellsViews();
        }

        public bool HasPrevPage()
        {
            return page > 0;
        }

        public bool HasNextPage()
        {
            // For example, with 2 pages, only page 0 has a next page.
            return page + 1 < Pages();
        }

        public int Pages()
        {
            // Counts every entry in the book, regardless of filter or nulls. Nine spells with
            // spellsPerPage 4 give ceil(9 / 8) = 2 spreads.
            return Mathf.CeilToInt((float)_spellCaster.SpellBook.spells.Count / (spellsPerPage * 2));
        }
    }
}
