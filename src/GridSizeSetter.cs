/*
 * Sizes a GridLayoutGroup once, from its own width. Spacing is width / spacingValue, and the cells
 * fill colsNumber columns at 1.3 times their width in height. For example, width 1000,
 * spacingValue 50 and 3 columns give spacing 20 and cells of 320 by 416.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	public class GridSizeSetter : MonoBehaviour
	{
		[SerializeField]
		private float spacingValue;
		[SerializeField]
		private float colsNumber;

		private void Start()
		{
			RectTransform parentRect = transform as RectTransform;
			GridLayoutGroup layout = GetComponent<GridLayoutGroup>();
			float spacing = parentRect.rect.width / spacingValue;
			layout.spacing = new Vector2(spacing, spacing);
			float width = (parentRect.rect.width - (layout.spacing.x * (colsNumber - 1f))) / colsNumber;
			layout.cellSize = new Vector2(width, width * 1.3f);
		}
	}
}
