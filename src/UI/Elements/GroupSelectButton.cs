/*
 * One button in a single-choice group. It keeps its own selected flag, swaps its background
 * between the selected and unselected sprites, and reports a selection to its group so the group
 * can unselect the previous button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
	public class GroupSelectButton : MonoBehaviour
	{
		[SerializeField] public ButtonGroupView buttonGroupView;
		
		[SerializeField] public Image bgImage;
		[SerializeField] public Sprite selectedBg;
		[SerializeField] public Sprite notSelectedBg;

		[SerializeField] public bool selected;
		
		
		[SerializeField] private Button button;
		public Button Button
		{
			get
			{
				// Falls back to the Button on the same object when none is assigned in the
				// inspector, and caches it.
				if (button == null) button = GetComponent<Button>();
				return button;
			}
		}

		public void SelectButton()
		{
			selected = true;
			
			// Without a background image the method stops here, so the group is not told about the
			// selection either.
			if (bgImage == null) return;
			bgImage.sprite = selectedBg;
			if(buttonGroupView != null) buttonGroupView.Select(this);
		}

		public void Unselect()
		{
			selected = false;
			
			
			if (bgImage == null) return;
			bgImage.sprite = notSelectedBg;
		}
	}
}
