/*
 * Sends a language change to the ITranslatable components found by ObjectFinder in the active
 * scene, including inactive objects, taking one component per object.
 */
using System.Linq;
using UnityEngine;
using Utils;

namespace UI {
    public class TranslationChange : MonoBehaviour {
        public void OnLanguageChanged() {
            var others = ObjectFinder.FindObjectInSceneImplements<ITranslatable>();
            if (others != null && others.Any()) {
                foreach (ITranslatable translatable in others) {
                    translatable.OnLanguageChanged();
                }
            }
        }
    }
}
