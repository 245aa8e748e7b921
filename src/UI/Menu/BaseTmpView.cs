/*
 * An empty view that only inherits the shared opening and closing behaviour.
 */
using JetBrains.Annotations;
using UnityEngine;
using UI.Save;

namespace UI.Menu
{
    public class BaseTmpView : BaseView<BaseTmpView>
    {
      
    }
}
