/*
 * Drives one clickable castle-building button. Init finds the building of the configured type at
 * any level, subscribes to its level-up event, and keeps the button visible only while that
 * building's level is above zero. Awake gives the button its own copy of the image material, so
 * hover outline changes stay on this button, and OnDestroy destroys that copy. A left click opens
 * the matching building view through CastleBuildingsViewsManager, a right click shows a tooltip,
 * and a level-up swaps the icon, plays the build clip and fades the image in.
 */
using System;
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using MEC;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public class CastleBuildingButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private CastleBuilding _castleBuilding;
        public AudioClip buildClip;
        public CastleBuildingType castleBuildingType;
        public Color hoverColor = Color.yellow;

        public float startAlpha = 0.1f;
        public float alphaChange = 0.1f;

        /// <summary>
        /// The shader property ID is computed once and shared by every button, so hovering does not
        /// repeat a string lookup.
        /// </summary>
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
        private Material _material;

        private void Awake()
        {
            var image = GetComponent<Image>();
            // A material set on a UI image can be shared by other images, so this copy keeps
            // keyword and color changes on this button only. Every pointer handler uses _material,
            // so Awake must run before any of them.
            _material = new Material(image.material);
            image.material = _material;
        }

        private void OnDestroy()
        {
            // The material was created in Awake and belongs to this component, so it is destroyed
            // with it.
            if (_material != null)
            {
                Destroy(_material);
            }
        }

        public void Init(Castle castle)
        {
            if (castle == null)
            {
                Debug.LogWarning("Castle is null in CastleBuildingButton Init");
                return;
            }

            // The handler is removed from the previous building first, so calling Init again for
            // another castle leaves no old subscription firing.
            if (_castleBuilding != null)
            {
                _castleBuilding.OnLevelUp -= CastleBuildingOnOnLevelUp;
            }

            // Level is ignored so an unbuilt building is still found and the button can react when
            // it is first built. If no building is found, the button has no subscription and every
            // handler that checks for null does nothing.
            _castleBuilding = castle.GetBuildingByBuildingTypeIgnoreLevel<CastleBuilding>(castleBuildingType);
            if (_castleBuilding == null)
            {
                return;
            }

            _castleBuilding.OnLevelUp += CastleBuildingOnOnLevelUp;
            Refresh();
        }

        public void Open()
        {
            if (_castleBuilding == null)
            {
                return;
            }

            // A level of 0 means the building is not built, so a left click does nothing.
            if (_castleBuilding.GetLevel() > 0)
            {
                CastleBuildingsViewsManager.Instace.Open(castleBuildingType);
            }
        }

        private void CastleBuildingOnOnLevelUp(CastleBuilding castlebuilding)
        {
            if (_castleBuilding == null)
            {
                return;
            }

            var image = GetComponent<Image>();
            image.sprite = _castleBuilding.GetLevelData().buttonIcon;
            // The button shows only once the building has a level above 0, and the sound and fade
            // below follow the same rule.
            gameObject.SetActive(_castleBuilding.GetLevel() > 0);
            if (_castleBuilding.GetLevel() > 0)
            {
                var audioSource = GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.PlayOneShot(buildClip);
                }

                Timing.RunCoroutine(FadeIn(image));
            }
        }

        /// <summary>
        /// Alpha rises from startAlpha by alphaChange per second. With 0.1 and 0.1, alpha reaches 1
        /// after about 9 seconds (0.1 + 0.1 × 9). The loop breaks before writing a value above 1,
        /// and the last line then sets full opacity exactly.
        /// </summary>
        private IEnumerator<float> FadeIn(Image image)
        {
            var alpha = startAlpha;
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            while (Math.Abs(image.color.a - 1) > float.Epsilon)
            {
                alpha += alphaChange * Time.deltaTime;
                if (alpha > 1)
                {
                    break;
                }

                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
                yield return Timing.WaitForOneFrame;
            }

            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        }

        private void Refresh()
        {
            if (_castleBuilding == null)
            {
                return;
            }

            var image = GetComponent<Image>();
            image.sprite = _castleBuilding.GetLevelData().buttonIcon;
            gameObject.SetActive(_castleBuilding.GetLevel() > 0);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Open();
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                // A right click shows the building tooltip at the button's world position.
                ToolTipManager.Instance.ShowBuildingInCastle(transform.position, _castleBuilding);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // This changes only this button's material copy. The color is set on every hover, so a
            // changed hoverColor takes effect on the next hover.
            _material.EnableKeyword("OUTBASE_ON");
            _material.SetColor(OutlineColor, hoverColor);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _material.DisableKeyword("OUTBASE_ON");
            // Leaving the button also hides any tooltip that a right click opened.
            ToolTipManager.Instance.Hide(true);
        }
    }
}
