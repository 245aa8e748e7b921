// Stand-in for CreativeSpore.SuperTilemapEditor.ParameterContainer (Super Tilemap Editor): named tile parameters.
using System;
using System.Collections.Generic;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>
    /// Named values of a tile. The host fills it with <see cref="SetParam"/>; a missing name reads
    /// as the default value.
    /// </summary>
    [Serializable]
    public class ParameterContainer
    {
        private readonly Dictionary<string, object> _params = new Dictionary<string, object>();

        public void SetParam(string name, object value)
        {
            _params[name] = value;
        }

        public bool GetBoolParam(string name, bool defaultValue = false)
        {
            return GetParam(name, defaultValue);
        }

        public float GetFloatParam(string name, float defaultValue = 0f)
        {
            return GetParam(name, defaultValue);
        }

        internal T GetParam<T>(string name, T defaultValue)
        {
            if (!_params.TryGetValue(name, out object value) || value == null)
            {
                return defaultValue;
            }

            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
