/*
 * Runs an AI player's turn. It subscribes to the turn manager's player-change event. When the new
 * current player is this object's own AI player, it starts a coroutine that waits for the game to
 * load and applies scripted resource grants for this turn. The coroutine then lets each living,
 * active unit's hero logic act in turn, runs building and creature purchases for every castle, may
 * buy and run one new unit, and ends the turn. Awake fetches or adds the three purchase helpers
 * that this coroutine uses.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using SI.SIScriptedActions;
using UnityEngine;

namespace SI
{
    public class PlayerSi : MonoBehaviour
    {
        private Player _player;
        /// <summary>
        /// Resolved lazily so the event handler and coroutine still find the Player component if
        /// they run before Awake has cached it.
        /// </summary>
        public Player Player
        {
            get
            {
                if (_player == null)
                {
                    _player = GetComponent<Player>();
                }

                return _player;
            }
        }
        private BuyBuildingSi _buyBuildingSi;
        private BuyCreaturesSi _buyCreaturesSi;
        private BuyUnitsSi _buyUnitsSi;

        /// <summary>
        /// Each purchase helper is reused if present on the object and added otherwise, so RunSi
        /// normally has all three.
        /// </summary>
        private void Awake()
        {
            _player = GetComponent<Player>();
            _buyBuildingSi = GetComponent<BuyBuildingSi>();
            _buyCreaturesSi = GetComponent<BuyCreaturesSi>();
            _buyUnitsSi = GetComponent<BuyUnitsSi>();

            if(_buyBuildingSi == null){_buyBuildingSi = gameObject.AddComponent<BuyBuildingSi>();}
            if(_buyCreaturesSi == null){_buyCreaturesSi = gameObject.AddComponent<BuyCreaturesSi>();}
            if(_buyUnitsSi == null){_buyUnitsSi = gameObject.AddComponent<BuyUnitsSi>();}
        }

        /// <summary>
        /// Stops OnEnable from subscribing twice; OnDisable clears it so the next enable subscribes
        /// again.
        /// </summary>
        public bool addedToTurnManager = false;
        private void OnEnable()
        {
            if (addedToTurnManager) return;
            
            TurnManager.Instance.OnPlayerChanged += InstanceOnOnPlayerChanged;
            addedToTurnManager = true;
        }

        private void OnDisable()
        {
            // The turn manager may already be gone, for example at shutdown, so unsubscribing is
            // skipped then.
            if(TurnManager.Instance == null) {return;}
            TurnManager.Instance.OnPlayerChanged -= InstanceOnOnPlayerChanged;
            addedToTurnManager = false;
        }

        private void InstanceOnOnPlayerChanged(Player player)
        {
            if(this.gameObject == null || gameObject.activeSelf == false) {return;}
            if(player == null || Player == null) {return;}
            var playerGameObject = player.gameObject;
            // Every PlayerSi receives every change, so each one compares instance IDs and acts
            // only for its own AI player.
            if(Player.playerData.isAi && playerGameObject.GetInstanceID() == Player.gameObject.GetInstanceID())
            {
                // CancelWith stops the turn coroutine if the player's game object is destroyed
                // partway through.
                Timing.RunCoroutine(RunSi().CancelWith(Player.gameObject));
            }
        }

        private IEnumerator<float> RunSi()
        {
            // Waits for loading to finish and then one more frame before acting.
            yield return Timing.WaitUntilTrue(() => GameManager.Instance.IsLoaded);
  
            yield return Timing.WaitForOneFrame;
            
            // The current player is checked again after the waits, and the turn is abandoned if it
            // has moved to someone else.
            var currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if(Player != null)
            {
                if(currentPlayer == null) {yield break;}

                if(currentPlayer.gameObject.GetInstanceID() != Player.gameObject.GetInstanceID()) {yield break;}
            }
            
            // Add resources
            if(SiSharedData.Instance != null && SiSharedData.Instance.siAddResources != null)
            {
                // Only grants whose turn equals the current turn number are applied, so each grant
                // fires on exactly one turn.
                foreach (var siAddResource in SiSharedData.Instance.siAddResources.Where(x => x != null && x.turn == TurnManager.Instance.turn))
                {
                    Player.ResourceInventory.Add(siAddResource.resourceInventory);
                }
            }
            
            // Process Units
            var units = Player.GetUnits(true).ToList();
            // Null, dead or inactive units are skipped; a unit without hero logic is skipped
            // below.
            foreach (var aiUnit in units.Where(x =>
                     {
                         if (x == null) return false;
                         var gmObject = x.gameObject;

                         return x.isAlive && gmObject.activeInHierarchy && gmObject.activeSelf; }))
            {
                if (aiUnit == null || aiUnit.HeroUnitSi == null) {continue;}
                
                aiUnit.Select();

                // Units act one at a time, because each unit's coroutine must finish before the
                // next unit is selected.
                yield return Timing.WaitUntilDone(aiUnit.HeroUnitSi.RunSi().CancelWith(aiUnit.gameObject));
            }
            
            // Process Castle building
            if(_buyBuildingSi != null)
            {
                // Castles are handled highest level first, so purchases for stronger castles come
                // first.
                var castles = Player.castles.Where(x => x != null).OrderByDescending(x => x.Level);
                foreach (var castle in castles)
                {
                    _buyBuildingSi.RunSi(castle);
                }
            }
            
            // Process Castles
            if(_buyCreaturesSi != null)
            {
                var castles = Player.castles.Where(x => x != null).OrderByDescending(x => x.Level);
                foreach (var castle in castles)
                {
                    _buyCreaturesSi.RunSi(castle);
                }
            }
            
            // Buy Units
            if(_buyUnitsSi != null)
            {
                // The unit is bought at the highest-level castle, or with a null castle if the
                // player has none.
                var castle = Player.castles.Where(x => x != null).OrderByDescending(x => x.Level).FirstOrDefault();
                var newUnit = _buyUnitsSi.RunSi(Player, castle);
                if(newUnit != null)
                {
                    newUnit.Select();
                    yield return Timing.WaitUntilDone(newUnit.HeroUnitSi.RunSi().CancelWith(newUnit.gameObject));
                }
            }
            
            // The turn ends only after every unit and purchase step above has finished.
            TurnManager.Instance.EndTurn();
        }
    }
}
