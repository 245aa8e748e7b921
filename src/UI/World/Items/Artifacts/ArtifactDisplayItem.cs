/*
 * Shows an artifact by copying the icon sprite from its data into this item's image.
 */
using Game.World.Items.Artifacts;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.Items.Artifacts
{
    public class ArtifactDisplayItem : MonoBehaviour
    {
        [SerializeField]
        private Image icon;

        public void Init(ArtifactData artifactData)
        {
            icon.sprite = artifactData.icon;
        }
    }
}
