/*
 * One entry in a castle list. It shows the castle's icon and translated name, plus an indicator
 * tied to whether the castle can build, which is checked again on every physics step. Clicking
 * opens the castle, and focusing moves the view to it in the world, opening it only when the focus
 * call returns false.
 */
using UnityEngine;using System.Collections;using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;using Utils.Extensions;using Game.World.Buildings.Castles;
namespace UI.World.BuildingsViews.CastleViews

{
    public class ViewCastleListItem : MonoBehaviour
    {
        [SerializeField] Image castleImage;
        [SerializeField] TextMeshProUGUI castleName;
        [SerializeField] TextMeshProUGUI level;
        [HideInInspector] public Castle castle;
        [SerializeField] Image canBuild;

        public void Init(Castle castle)
        {
            this.castle = castle;

            // A null castle destroys the entry instead of showing it.
            if (castle == null)
            {
                Destroy(gameObject);
                return;
            }

            castleImage.sprite = castle.buildingData.icon;
            castleName.text = castle.buildingName.Translate();

            SetCanBuild();
        }

        /// <summary>
        /// Polling on each fixed step keeps the indicator in line with building changes without
        /// needing events.
        /// </summary>
        private void FixedUpdate()
        {
            SetCanBuild();
        }

        void SetCanBuild()
        {
            // The indicator hides when building is possible. It shows only when building is not
            // possible and a last built building is recorded; otherwise it keeps its current
            // state.
            if (canBuild != null)
            {
                if (castle.CanBuildBuilding())
                {
                    canBuild.gameObject.SetActive(false);
                }
                else
                {
                    if (castle.lastBuildingBuild != null)
                    {
                        canBuild.gameObject.SetActive(true);
                    }
                }
            }
        }

        public void OpenCastle()
        {
            castle.Open(null);
        }
        public void FocusCastle()
        {
            if (castle.baseWorldObject.Focus() == false)
            {
                OpenCastle();
            }
        }
    }
}
