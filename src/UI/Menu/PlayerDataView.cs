/*
 * Binds one player's lobby settings to a row of dropdowns and writes each choice straight into the
 * shared PlayerData. Init must run first: it stores the level's factions and LevelData, seeds
 * every dropdown from the player, wires the change listeners and claims the first color not yet in
 * the level's takenColors list. A faction change resets the hero and castle to the first entries
 * of the newly chosen faction. A color change swaps this player's entry in takenColors, so rows
 * sharing one LevelData refuse a color another row already holds. OnLanguageChanged rebuilds the
 * player-type labels whenever the view is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using GameSelection;
using TMPro;
using UnityEngine;
using Utils.Extensions;

namespace UI.Menu
{
    public class PlayerDataView : MonoBehaviour, ITranslatable
    {
        public PlayerData playerData;
        public List<FactionIcon> factionIcons;

        [SerializeField] private TextMeshProUGUI playerName;
        [SerializeField] private TMP_Dropdown playerTypeDropdown;
        [SerializeField] private TMP_Dropdown colorDropdown;
        [SerializeField] private TMP_Dropdown fractionDropdown;
        [SerializeField] private TMP_Dropdown heroDropdown;
        [SerializeField] private TMP_Dropdown rewardDropdown;
        [SerializeField] private GameObject disabledPlayer;

        private List<FactionData> _factions;

        /// <summary>
        /// Dropdown index i maps to AllowedFractions[i]; the list is rebuilt from _factions on
        /// every read.
        /// </summary>
        private IList<Fraction> AllowedFractions => _factions.Select(x => x.fraction).ToList();

        /// <summary>
        /// Read afresh on each access, so after a faction change it already returns the new
        /// faction's units.
        /// </summary>
        private IList<UnitData> Heroes => _factions.Where(x => x.fraction == playerData.fraction).FirstOrDefault().units;

        private IList<CastleData> Castles => _factions.Where(x => x.fraction == playerData.fraction).FirstOrDefault().castles;

        private GameSelection.LevelData _levelData;

        private void PlayerTypeChange(int type)
        {
            // Refuses to close a seat (type 2) when at most one seat across the level is still
            // open, snapping the dropdown back to Player. The count includes this row, so with two
            // open seats one can be closed and the last one cannot.
            if (_levelData.playerData.Count(x => !x.disabled) <= 1 && type == 2)
            {
                playerTypeDropdown.value = 0;
                playerTypeDropdown.RefreshShownValue();
                return;
            }

            if (type == 0)
            {
                playerData.isAi = false;
            }
            else if (type == 1)
            {
                playerData.isAi = true;
            }

            // Closed is tracked apart from isAi: choosing 2 leaves isAi as it was, and reopening
            // restores that type.
            playerData.disabled = type == 2;

            if (playerData.disabled && disabledPlayer != null)
            {
                disabledPlayer.gameObject.SetActive(true);
            }
            else if (disabledPlayer != null)
            {
                disabledPlayer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Index into _levelData.colors held by this row; -10 marks that no color has been claimed
        /// yet.
        /// </summary>
        private int selectedColor = -10;

        private void FractionChanged(int fraction)
        {
            if (AllowedFractions == null || AllowedFractions.Count == 0)
            {
                return;
            }

            // The dropdown index lines up with AllowedFractions because the multi-faction branch
            // of Init builds the options in that order.
            playerData.fraction = AllowedFractions[fraction];
            UpdateHeroSelection();
            UpdateCastleSelection();
        }

        private void HeroChanged(int heroIndex)
        {
            if (Heroes == null || Heroes.Count == 0)
            {
                return;
            }

            // heroIndex lines up with Heroes because UpdateHeroSelection builds the options from
            // the same list.
            playerData.startingUnit = Heroes[heroIndex];
        }

        public void Init(PlayerData playerData, GameSelection.LevelData levelData)
        {
            _factions = levelData.factions;
            _levelData = levelData;
            this.playerData = playerData;
            if (playerName != null)
            {
                playerName.text = playerData.name.Translate();
            }

            // Seeds the dropdown from the enum value minus one; the branch below overwrites it
            // when the dropdown is shown with the allowed list.
            fractionDropdown.value = (int)playerData.fraction - 1;
            playerTypeDropdown.value = playerData.disabled ? 2 : playerData.isAi ? 1 : 0;
            playerTypeDropdown.RefreshShownValue();


            playerTypeDropdown.onValueChanged.AddListener(PlayerTypeChange);

            // With zero or one allowed faction the dropdown stays hidden; a lone allowed faction
            // replaces the player's own if they differ.
            if (AllowedFractions.Count < 2)
            {
                if (!AllowedFractions.Contains(playerData.fraction) && AllowedFractions.Count > 0)
                {
                    playerData.fraction = AllowedFractions.First();
                    fractionDropdown.value = (int)AllowedFractions.First();
                }

                fractionDropdown.gameObject.SetActive(false);
                fractionDropdown.onValueChanged.AddListener(FractionChanged);
            }
            else
            {
                fractionDropdown.gameObject.SetActive(true);
                fractionDropdown.options = AllowedFractions.Select(x => new TMP_Dropdown.OptionData()
                {
                    image = factionIcons.FirstOrDefault(z => z.fraction == x)?.sprite,
                    text = x.ToString().Translate()
                }).ToList();
                fractionDropdown.value = AllowedFractions.IndexOf(playerData.fraction);

                fractionDropdown.onValueChanged.AddListener(FractionChanged);
            }


            heroDropdown.onValueChanged.AddListener(HeroChanged);

            if (rewardDropdown != null)
            {
                rewardDropdown.onValueChanged.AddListener(RewardChanged);
                // Rolls an initial reward for the dropdown's current value, since the listener
                // only fires on later changes.
                RewardChanged(rewardDropdown.value);
            }


            // Picks the first hero and castle of the player's faction, which also rebuilds the
            // hero options for that faction.
            UpdateHeroSelection();
            UpdateCastleSelection();

            if (colorDropdown != null && levelData.colors != null)
            {
                colorDropdown.options = levelData.colors.Select(x => new TMP_Dropdown.OptionData()
                {
                    image = x.icon,
                    text = x.color.ToString(),
                }).ToList();
            }

            // Claims the first color whose Id is not yet in takenColors and records its index.
            // Example: with colors A, B, C and A already taken, this player gets B and
            // selectedColor becomes 1.
            for (int i = 0; i < _levelData.colors.Count; i++)
            {
                if (_levelData.takenColors == null)
                {
                    _levelData.takenColors = new List<ColorInfo>();
                }

                if (!_levelData.takenColors.Any(x => x.Id == _levelData.colors[i].Id))
                {
                    playerData.tintColor = _levelData.colors[i].color;
                    _levelData.takenColors.Add(_levelData.colors[i]);

                    selectedColor = i;
                    colorDropdown.value = selectedColor;
                    colorDropdown.RefreshShownValue();
                    break;
                }
            }

            if (colorDropdown != null && levelData.colors != null)
            {
                // Added after the value set above, so that programmatic change does not run
                // SetPlayerColor.
                colorDropdown.onValueChanged.AddListener(SetPlayerColor);
            }
        }

        private void SetPlayerColor(int index)
        {
            // Reselecting the color already held does nothing.
            if (selectedColor == index)
            {
                return;
            }

            var newColor = _levelData.colors[index];

            if (_levelData.takenColors == null)
            {
                _levelData.takenColors = new List<ColorInfo>();
            }

            // A color held by another row is refused and the dropdown reverts to the index this
            // row holds.
            if (_levelData.takenColors.Any(x => x.Id == newColor.Id))
            {
                colorDropdown.value = selectedColor;
                colorDropdown.RefreshShownValue();
                return;
            }

            // Releases the previous color before claiming the new one, so each row keeps at most
            // one entry in takenColors.
            _levelData.takenColors.Remove(this._levelData.colors[this.selectedColor]);

            this.selectedColor = index;
            playerData.tintColor = newColor.color;
            _levelData.takenColors.Add(newColor);
        }

        /// <summary>
        /// Choice 0 flips a coin between a random artifact and a random resource, falling back to a
        /// resource when there are no artifacts; 1 forces an artifact and 2 a resource. Both fields
        /// are cleared first, so at most one reward is set. Ordering by fresh Guids shuffles the
        /// list, so FirstOrDefault yields a random element, or null on an empty list.
        /// </summary>
        private void RewardChanged(int choice)
        {
            playerData.randomResource = null;
            playerData.randomArtifact = null;
            if (choice == 0)
            {
                if (UnityEngine.Random.Range(0, 2) == 0 && _levelData.artifacts != null)
                {
                    playerData.randomArtifact = _levelData.artifacts
                        .OrderBy(x => Guid.NewGuid()).FirstOrDefault();
                }
                else
                {
                    if (_levelData.resources != null)
                    {
                        playerData.randomResource = _levelData.resources.OrderBy(x => Guid.NewGuid())
                            .FirstOrDefault();
                    }
                }
            }
            else if (choice == 1 && _levelData.artifacts != null)
            {
                playerData.randomArtifact = _levelData.artifacts.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
            }
            else if (choice == 2 && _levelData.resources != null)
            {
                playerData.randomResource = _levelData.resources.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
            }
        }

        private void UpdateHeroSelection()
        {
            // Resets the hero to the faction's first unit and the dropdown to index 0 so the two
            // agree.
            playerData.startingUnit = Heroes.FirstOrDefault();
            heroDropdown.gameObject.SetActive(true);
            heroDropdown.options = Heroes.Select(x => new TMP_Dropdown.OptionData()
            {
                image = x.hero.icon,
                text = x.hero.heroName
            }).ToList();
            heroDropdown.value = 0;
            heroDropdown.RefreshShownValue();
        }

        private void UpdateCastleSelection()
        {
            // Castles have no dropdown; the faction's first castle is always used.
            playerData.startCastleData = Castles.FirstOrDefault();
        }

        private void OnEnable()
        {
            // Labels are rebuilt on each enable, so they follow the current language.
            OnLanguageChanged();
        }

        public void OnLanguageChanged()
        {
            playerTypeDropdown.options = new List<TMP_Dropdown.OptionData>
            {
                new TMP_Dropdown.OptionData("Player".Translate()),
                new TMP_Dropdown.OptionData("Si".Translate()),
                new TMP_Dropdown.OptionData("Closed".Translate())
            };
            // Skipped while Init has not yet supplied a player.
            if (playerData != null)
            {
                playerTypeDropdown.value = playerData.disabled
                    ? 2
                    : playerData.isAi
                        ? 1
                        : 0;
                playerTypeDropdown.RefreshShownValue();
            }
        }
    }

    /// <summary>
    /// Pairs a faction with the sprite shown beside it in the faction dropdown.
    /// </summary>
    [Serializable]
    public class FactionIcon
    {
        public Fraction fraction;
        public Sprite sprite;
    }

    [Serializable]
    public class HeroIcon
    {
        public int id;
        public Sprite sprite;
    }
}
