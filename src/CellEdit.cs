using System;
using UnityEngine;

/// <summary>
/// One clickable editor cell: reports mouse clicks with its grid position and shows its id colour.
/// </summary>
public class CellEdit : MonoBehaviour {

    public event EventHandler<CellClickEventArgs> CellClickedEvent;

    public int Col { get; private set; }
    public int Row { get; private set; }

    public Color color {
        get { return GetComponent<SpriteRenderer>().color; }
        set { GetComponent<SpriteRenderer>().color = value; }
    }

    public void Initialize(int col, int row) {
        Col = col;
        Row = row;
        name = "Cell " + col + "x" + row;
    }

    private void OnMouseOver() {
        for (int button = 0; button < 2; button++) {
            if (Input.GetMouseButton(button) && CellClickedEvent != null)
                CellClickedEvent(this, new CellClickEventArgs { button = button, Col = Col, Row = Row });
        }
    }
}
