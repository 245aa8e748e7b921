/*
 * Shows a chain of taunt speech bubbles above two battle units. The static ShowMessage checks the
 * player setting and picks an opening line from the source unit's collection, using the prefab's
 * chance. It then spawns a popout that runs the exchange as a coroutine tied to its GameObject.
 * The speakers alternate, each drawing a random reply to the opening message, until a roll or the
 * filter yields nothing; the popout is then destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using MEC;
using TMPro;
using UnityEngine;
using Utils.Extensions;

namespace TauntMessages
{
	public class TauntMessagePopout : MonoBehaviour
	{
		[SerializeField]
		private TextMeshPro textMeshPro;
		[SerializeField]
		private float disappearsAfter;
		[SerializeField]
		private Vector3 offset;
		[SerializeField] 
		private float chance = 0.5f;
        [SerializeField]
        private TauntMessagePopout tauntMessagePopoutPrefab;
		[SerializeField]
		private AudioSource audioSource;
        private TauntMessagePopout _parentMsg;
        
        private void Awake() {
	        if (audioSource == null) {
		        audioSource = GetComponent<AudioSource>();
	        }
        }
        
        /// <summary>
        /// Returns false when taunts are off or no opening line was chosen, and in that case
        /// nothing is instantiated.
        /// </summary>
        public static bool ShowMessage(TauntMessagePopout tauntMessagePopoutPrefab, BattleUnit source, BattleUnit destination, TauntMessageEvent tauntMessageEvent)
        {
	        if (!DradariaSettings.SettingsManager.Settings.showTaunts)
	        {
		        return false;
	        }
	        
	        var nextMsg = GetNextMessage(null, source, tauntMessagePopoutPrefab.chance, tauntMessageEvent);
	        
	        if (nextMsg == null)
	        {
		        return false;
	        }

	        var _parentMsg = Instantiate(tauntMessagePopoutPrefab);

			_parentMsg.Show(nextMsg, source, destination);

			return true;
        }
		
        /// <summary>
        /// With chance 0.5, a roll of 0.7 returns null. Otherwise candidates are filtered by event
        /// and, when tauntMessage is given, by responseToIds containing its id. They are then
        /// shuffled by random keys, so FirstOrDefault picks one or returns null.
        /// </summary>
        private static TauntMessage GetNextMessage(TauntMessage tauntMessage, BattleUnit source, float chance, TauntMessageEvent? tauntMessageEvent = null)
        {
	        if (Random.Range(0f, 1f) > chance)
	        {
		        return null;
	        }
	        
	        if (source.battleUnitData == null || source.battleUnitData.tauntMessageCollection == null)
	        {
		        return null;
	        }
	        
	        var messages = source.battleUnitData.tauntMessageCollection.GetMessages();

	        if (tauntMessageEvent.HasValue)
            {
	            messages = messages.Where(x => x.tauntMessageEvents.Contains(tauntMessageEvent.Value));
            }
	        
	        return messages.Where(x => tauntMessage == null || x.responseToIds.Contains(tauntMessage.id))
		        .OrderBy(x => Random.Range(0, 1000)).FirstOrDefault();
        }

        private void Show(TauntMessage tauntMessage, BattleUnit source, BattleUnit destination)
        {
	        Timing.RunCoroutine(_Show(tauntMessage, source, destination).CancelWith(gameObject));
        }
		
        private IEnumerator<float> _Show(TauntMessage tauntMessage, BattleUnit source, BattleUnit destination)
        {
	        BattleUnit nextSource;
	        yield return Timing.WaitUntilDone(ShowMessage(tauntMessage, source.transform.position).CancelWith(gameObject));

	        nextSource = destination;
	        var nextMsg = GetNextMessage(tauntMessage, nextSource, tauntMessagePopoutPrefab.chance);

	        while (nextMsg != null)
	        {
		        yield return Timing.WaitUntilDone(ShowMessage(nextMsg, nextSource.transform.position).CancelWith(this.gameObject));

		        // Switches the speaker by comparing instance ids: after source speaks destination
		        // is next, and after destination speaks source is next.
		        nextSource = nextSource.gameObject.GetInstanceID() == source.gameObject.GetInstanceID()
			        ? destination
			        : source;
		        nextMsg = GetNextMessage(tauntMessage, nextSource, tauntMessagePopoutPrefab.chance);
	        }

	        // Reached once no reply is chosen, which ends the popout's life.
	        Destroy(this.gameObject);
        }

		/// <summary>
		/// Places the bubble at position plus offset, shows the translated text and plays the
		/// optional audio, waits disappearsAfter seconds, then hides only the text.
		/// </summary>
		private IEnumerator<float> ShowMessage(TauntMessage tauntMessage, Vector3 position)
        {
	        Debug.Log(this.gameObject.GetInstanceID());
			
	        transform.position = position + offset;

			textMeshPro.text = tauntMessage.message.Translate();
			textMeshPro.enabled = true;
			gameObject.SetActive(true);

			if (audioSource != null && tauntMessage.audioClip != null)
			{
				audioSource.PlayOneShot(tauntMessage.audioClip);
			}
			
			yield return Timing.WaitForSeconds(disappearsAfter);

			textMeshPro.enabled = false;
		}
	}
}
