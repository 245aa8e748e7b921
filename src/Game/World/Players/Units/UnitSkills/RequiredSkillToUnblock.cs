/*
 * Names a required skill by id and the lowest level it must have reached.
 */
using System;

namespace Game.World.Players.Units.UnitSkills
{
    [Serializable]
    public class RequiredSkillToUnblock
    {
        public int id;
        public int level;
    }
}
