/*
 * Covers the battle scene with an opaque image when enabled. After a two-second hold it fades the
 * image out linearly over BattleManager's fightLoadTime, then deactivates itself.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Battle.UI
{
    public class LoadScreen : MonoBehaviour
    {
        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
        }

        private void OnEnable()
        {
            if (!gameObject.activeInHierarchy) return;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
            Timing.RunCoroutine(_LoadScreen());
        }

        private IEnumerator<float> _LoadScreen()
        {
            // With no BattleManager, the image stays opaque and the object stays active.
            if (BattleManager.Instance == null) yield break;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
            yield return Timing.WaitForSeconds(2);
            var time = BattleManager.Instance.fightLoadTime;
            var endLoad = Time.time + time;
            while (Time.time < endLoad)
            {
                // Alpha is the remaining time divided by the total time; for example, a 1 second
                // load with 0.25 seconds left gives an alpha of 0.25.
                var f = endLoad - Time.time;
                if (System.Math.Abs(f) < Mathf.Epsilon) break;
                var a = f / BattleManager.Instance.fightLoadTime;
                image.color = new Color(image.color.r, image.color.g, image.color.b, a);
                yield return Timing.WaitForOneFrame;
            }
            gameObject.SetActive(false);
        }
    }
}
