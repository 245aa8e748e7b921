/*
 * Yes/no prompt shown before a skill is leveled up: Show remembers which skill cell asked and
 * shows the panel, Cancel hides it, and Accept hides it and then levels up the remembered skill.
 */
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.SkillTrees
{
    public class SkillTreeConfirmationView : MonoBehaviourSingleton<SkillTreeConfirmationView>
    {
        private UnitSkillView unitSkillView;

        protected override void Awake()
        {
            base.Awake();

        }

        public void Show(UnitSkillView unitSkillView)
        {
            this.unitSkillView = unitSkillView;
            gameObject.SetActive(true);
        }

        public void Cancel()
        {
            
            gameObject.SetActive(false);
        }

        public void Accept()
        {
            gameObject.SetActive(false);
            unitSkillView.LevelUp();
        }
    }
}
