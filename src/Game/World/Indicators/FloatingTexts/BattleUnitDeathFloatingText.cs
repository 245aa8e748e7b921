/*
 * Pops the number of killed units with a fixed icon through the base FloatingText, shifted by
 * offset.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.World.Indicators.FloatingTexts
{
    public class BattleUnitDeathFloatingText : FloatingText
    {
        [SerializeField] private Sprite sprite;
        [SerializeField] private Vector3 offset;
        
        public void Pop(Vector3 position, int killedUnits)
        {
            Pop(position + offset, killedUnits.ToString(), sprite);
        }
    }
}
