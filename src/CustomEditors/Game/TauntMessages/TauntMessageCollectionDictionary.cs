/*
 * Two dictionaries keyed by string: one maps to lists of TauntMessageCollection, the other to
 * lists of TauntMessage.
 */
using System.Collections.Generic;
using TauntMessages;
using Utils;

namespace CustomEditors.Game.TauntMessages
{
    public class TauntMessageCollectionDictionary: UnitySerializedDictionary<string, List<TauntMessageCollection>>
    {
        
    }
    
    public class TauntMessageDictionary: UnitySerializedDictionary<string, List<TauntMessage>>
    {
        
    }
}
