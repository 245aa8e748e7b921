/*
 * Lays out child elements in a fixed grid of rows and columns with a set cell size and spacing,
 * filling from the top left along rows or along columns depending on the start axis. The layout
 * input methods report a preferred size computed from the grid dimensions. The set-layout calls
 * place each child by its position in the child list. Changing size, spacing, rows or columns
 * through the properties resizes the rect transform itself to fit the grid plus padding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    [AddComponentMenu("Layout/Flex Grid Layout Group", 152)]
    public class FlexGridLayoutGroup : LayoutGroup
    {
        [SerializeField] [HideInInspector] private Vector2 cellSize = new Vector2(100, 100);
        [SerializeField] [HideInInspector] private Vector2 spacing = new Vector2(5, 5);
        /// <summary>
        /// Grid dimensions. cols decides when a row wraps in horizontal filling, and rows decides
        /// when a column wraps in vertical filling.
        /// </summary>
        [SerializeField] private int rows = 0;
        [SerializeField] private int cols = 0;
        [SerializeField] protected RectTransform.Axis startAxis = RectTransform.Axis.Horizontal;
        public Vector2 CellSize { get => cellSize; set { cellSize = value; UpdateSize(); } }
        public Vector2 Spacing { get => spacing; set { spacing = value; UpdateSize(); } }
        public int Cols { get => cols; set { cols = value; UpdateSize(); } }
        public int Rows { get => rows; set { rows = value; UpdateSize(); } }
        private GameObject Prefab { get; set; }

        /// <summary>
        /// Creates rows × cols copies of Prefab and names each by its row-major index, with
        /// "Prefab" removed from the name; with 3 columns, the cell at x 1, y 2 gets index 7.
        /// </summary>
        private void FillWithPrefab()
        {

            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < cols; x++)
                {
                    var go = Instantiate(Prefab, rectTransform);
                    go.name = string.Format("{0} {1}", Prefab.name.Replace("Prefab", string.Empty), x + (y * cols));
                }
            }
        }
        /// <summary>
        /// rectChildren is the base class's list of layout children, which it fills during the
        /// horizontal input pass.
        /// </summary>
        private void Clear()
        {
            foreach (RectTransform child in rectChildren)
            {
                DestroyImmediate(child.gameObject);
            }
        }

        #region Size

        #region Update Size
        private void UpdateSize()
        {
            // Width is the cells, plus the gaps between them, plus the padding; 3 columns of 100
            // with spacing 5 and padding 10 on each side give 300 + 10 + 20 = 330.
            var width = cols * cellSize.x + ((cols - 1) * spacing.x) + (padding.left + padding.right);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            var height = rows * cellSize.y + ((rows - 1) * spacing.y) + (padding.top + padding.bottom);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        #endregion
        #endregion
        #region Layout
        public override void CalculateLayoutInputHorizontal()
        {
            // The base call rebuilds rectChildren, which SetCellsAlongAxis iterates, so it runs
            // before any placement.
            base.CalculateLayoutInputHorizontal();
            // The width formula from UpdateSize in another form: one spacing is added per column
            // and the trailing one is subtracted. Min and preferred width are equal and flexible
            // width is -1.
            float width = padding.horizontal + (cellSize.x + spacing.x) * cols - spacing.x;
            SetLayoutInputForAxis(width, width, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            // The base vertical method is abstract, so there is nothing to call first; the height
            // mirrors the width formula using rows.
            float height = padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            SetLayoutInputForAxis(height, height, -1, 1);
        }

        public override void SetLayoutHorizontal()
        {
            // Each axis pass runs the full placement, setting both x and y for every child.
            SetCellsAlongAxis();
        }

        public override void SetLayoutVertical()
        {
            SetCellsAlongAxis();
        }

        private void SetCellsAlongAxis()
        {
            // Всегда отображается в верхнем левом углу. Расширяется вправо и вниз
            int rowCount = 0;
            int columnCount = 0;

            foreach (RectTransform child in rectChildren)
            {
                // Each child is offset from the top left by its column or row index times cell
                // plus spacing, plus padding; the third column with cell 100 and spacing 5 starts
                // at 210 + padding.left.
                SetChildAlongAxis(child, 0, (columnCount * (spacing.x + cellSize.x)) + padding.left, cellSize[0]);
                SetChildAlongAxis(child, 1, (rowCount * (spacing.y + cellSize.y)) + padding.top, cellSize[1]);

                // In horizontal mode the column index counts up to cols and then wraps to the next
                // row; in vertical mode the row index counts up to rows and then wraps. With cols
                // 3, children 0 to 5 land at column/row (0,0), (1,0), (2,0), (0,1), (1,1), (2,1).
                // A count of 0 makes every child wrap at once, so the children stack in a single
                // column or row.
                if (startAxis == RectTransform.Axis.Horizontal)
                {
                    columnCount++;
                    if (columnCount >= cols)
                    {
                        columnCount = 0;
                        rowCount++;
                    }
                }
                else
                {
                    rowCount++;
                    if (rowCount >= rows)
                    {
                        rowCount = 0;
                        columnCount++;
                    }
                }
            }
        }
        #endregion
    }
}
