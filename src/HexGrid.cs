/*
 * Places hex cell instances under this object in staggered rows and records each one in a flat
 * cells array, sized width times height in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class HexGrid : MonoBehaviour
{
    public HexCell cellPrefab;
    public HexCell[] cells;
    public Text cellLabelPrefab;
    Canvas gridCanvas;
    public int width = 10;
    public int height = 10;
    public int size = 10;
    

    void Awake()
    {
        gridCanvas = GetComponentInChildren<Canvas>();
        cells = new HexCell[height * width];
    }

    public void CreateCell(int x, int z, int i, HexCell Cell)
    {
        Vector3 position;
        // Odd rows shift by half a cell: for z = 3, 3*0.5 - 3/2 = 0.5, while even rows shift by 0.
        position.x = (x + z * 0.5f - z / 2) * HexMetrics.innerRadius * 2f;
        position.y = 0f;
        position.z = z * (HexMetrics.outerRadius * 1.5f);

        HexCell newCell = cells[i] = Instantiate(Cell);
        newCell.transform.SetParent(transform, false);
        newCell.transform.localPosition = position;
        newCell.coordinates = HexCoordinates.FromCoordinates(x, z);
    }
}
